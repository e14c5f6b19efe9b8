namespace VaultExplorer.Datalayer.Services.ItemsSearch
{
    /// <summary>
    /// What a search service event reports: the request, whether items were received from the
    /// vault, and an error message.
    /// </summary>
    public class SearchActionInfo
    {
        public SearchActionInfo(VaultSearchRequest request, bool dataReceived, string message)
        {
            Request = request;
            DataReceived = dataReceived;
            Message = message;
        }

        public VaultSearchRequest Request { get; }

        public bool DataReceived { get; }

        public string Message { get; }
    }
}
