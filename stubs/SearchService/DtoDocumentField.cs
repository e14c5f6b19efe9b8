// Stand-in for the search-service contracts (the DTOs a search-service answer is read into): not
// to be had, so these are plain data classes with the members the data layer reads.

using Altium.Sdk.DxpAppServer.Contracts.SearchService.DTO.Search.Enums;

namespace Altium.Sdk.DxpAppServer.Contracts.SearchService.DTO.Search.Response
{
    public class DtoDocumentField
    {
        public string Name { get; set; }

        public string Value { get; set; }

        public DtoFieldType FieldType { get; set; }
    }
}
