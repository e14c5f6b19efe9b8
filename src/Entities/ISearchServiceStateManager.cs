/*
 * Contract for storing search states keyed by CacheToken: adding a request with its loaded items
 * and total, looking states up, removing or clearing them, and reading totals or parameter types.
 */
using System.Collections.Generic;
using VaultExplorer.Datalayer.Services.ItemsCache;
using VaultExplorer.Datalayer.Services.ItemsSearch;

namespace VaultExplorer.Datalayer.Entities
{
    public interface ISearchServiceStateManager
    {
        SearchServiceSearchState Get(CacheToken cacheToken);

        bool ContainsKey(CacheToken cacheToken);

        void Add(VaultSearchRequest request, IList<ItemBase> loaded, int totalAmount);

        void Remove(CacheToken cacheToken);

        void ClearStates();

        int GetTotalAmount(CacheToken cacheToken);

        IDictionary<string, string> GetParameterTypes(CacheToken cacheToken);
    }
}
