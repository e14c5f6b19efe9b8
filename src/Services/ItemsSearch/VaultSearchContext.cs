using System.Threading;
using System.Threading.Tasks;
using VaultExplorer.Common.Managers;
using VaultExplorer.Datalayer.Entities;
using VaultExplorer.Datalayer.Services.ItemsCache;

namespace VaultExplorer.Datalayer.Services.ItemsSearch
{
    /// <summary>
    /// The state of one cached search: a clone of its last request, how far it has loaded, and the
    /// condition and options of the vault's raw search.
    /// </summary>
    public class VaultSearchContext
    {
        private readonly DXP.TEDM_SearchCondition condition = new DXP.TEDM_SearchCondition();
        private readonly DXP.TEDM_SearchOptions options = new DXP.TEDM_SearchOptions();

        public VaultSearchContext(VaultSearchRequest request)
        {
            Request = request.Clone();
        }

        public VaultSearchRequest Request { get; }

        /// <summary>
        /// How many items are loaded, where the next page starts.
        /// </summary>
        public int Offset { get; set; }

        public int TotalAmount { get; set; }

        public int PageNumber
        {
            get { return Request.PageOptions.Number; }
        }

        public bool IsRetrievingData { get; set; }

        public bool LastRequestCancelled { get; set; }

        public static CacheToken ExtractKey(DXP.IEDM_AsyncRawSearchResult searchResult)
        {
            return searchResult?.GetKey() as CacheToken;
        }

        /// <summary>
        /// The number of pages that the loaded items fill.
        /// </summary>
        public static int CalculatePageNumber(VaultSearchRequest request, int offset)
        {
            var size = request.PageOptions.Size;
            return size > 0 ? (offset + size - 1) / size : 0;
        }

        public Task RebuildSearchCondition()
        {
            condition.FolderGUID = Request.FolderGUID;
            condition.ItemGUIDs = Request.FilterItemGUIDs.ToArray();
            return Task.CompletedTask;
        }

        public void UpdateOptions()
        {
            options.Size = Request.PageOptions.Size;
            options.IncludeHidden = Request.ShowOptions.HiddenItems;
            options.LatestRevisionsOnly = Request.ShowOptions.LatestRevisionsOnly;
        }

        /// <summary>
        /// Searches the page that starts at the current offset, with the cache token as the key.
        /// </summary>
        public Task<DXP.IEDM_AsyncRawSearchResult> DoRawSearch()
        {
            options.Offset = Offset;
            return Request.Vault.RawSearchAsync(condition, options, Request.CacheToken, Request.Cancellation.Token);
        }

        /// <summary>
        /// Cancels the search under way; a later search of this context runs under a new
        /// cancellation.
        /// </summary>
        public void Cancel()
        {
            var cancellation = Request.Cancellation;
            Request.Cancellation = new CancellationTokenSource();
            cancellation.Cancel();
        }

        public FolderSearchManager NewFolderSearchManager()
        {
            return new FolderSearchManager(Request.Vault);
        }

        public ComponentWrapper NewComponent(FolderSearchManager folderSearchManager)
        {
            return new ComponentWrapper(Request.Vault, folderSearchManager);
        }
    }
}
