// Stand-in for the search-service contracts (the DTOs a search-service answer is read into): not
// to be had, so these are plain data classes with the members the data layer reads.

namespace Altium.Sdk.DxpAppServer.Contracts.SearchService.DTO.Search.Response
{
    public class DtoScoredDocument
    {
        public DtoDocumentField[] Fields { get; set; }
    }
}
