/*
 * Declares a vault search that loads results page by page, caches them under each request's cache
 * token and reports progress through four events. A caller subscribes to the events, awaits
 * loading, then reads items, totals, page number and search state by passing the same request.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VaultExplorer.Datalayer.Entities;

namespace VaultExplorer.Datalayer.Services.ItemsSearch
{
    /// <summary>
    /// Searches a vault page by page and caches the results per request's cache token.
    /// </summary>
    public interface ISearchService
    {
        event Action<SearchActionInfo> StartLoading;
        event Action<SearchActionInfo> PageLoaded;
        event Action<SearchActionInfo> FinishLoading;
        event Action<SearchActionInfo> LoadingError;

        string Token { get; }

        void ReInitializeServices();

        void ClearCache(VaultSearchRequest request);

        void ClearAllCache();

        Task LoadDataAsync(VaultSearchRequest searchRequest);

        Task LoadData(VaultSearchRequest newRequest);

        void Cancel(VaultSearchRequest request);

        IEnumerable<ItemBase> GetItems(VaultSearchRequest request);

        IDictionary<string, string> GetCachedParameterTypes(VaultSearchRequest request);

        int GetTotalAmount(VaultSearchRequest request);

        int GetLoadedCount(VaultSearchRequest request);

        int GetPageNumber(VaultSearchRequest request);

        SearchServiceSearchState GetState(VaultSearchRequest request);

        /// <summary>
        /// Takes item GUIDs plus the request whose vault and options to use; the example passes the
        /// GUIDs of items it has loaded.
        /// </summary>
        Task<List<ItemBase>> GetRevisions(IEnumerable<string> itemsGuids, VaultSearchRequest searchRequest);
    }
}
