// Stand-in for the search-service contracts (the DTOs a search-service answer is read into): not
// to be had, so these are plain data classes with the members the data layer reads.

namespace Altium.Sdk.DxpAppServer.Contracts.SearchService.DTO.Search.Enums
{
    public enum DtoFieldType
    {
        String,
        Guid
    }
}
