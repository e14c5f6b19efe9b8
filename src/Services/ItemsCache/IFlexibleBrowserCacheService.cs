using System.Collections.Generic;
using VaultExplorer.Datalayer.Entities;
using VaultExplorer.Datalayer.Services.ItemsSearch;

namespace VaultExplorer.Datalayer.Services.ItemsCache
{
    /// <summary>
    /// Per cache token: the search context, the items loaded so far, the total number of hits and
    /// the displayed parameter types. A null token is ignored.
    /// </summary>
    public interface IFlexibleBrowserCacheService
    {
        /// <summary>
        /// Adds an entry for the context's token unless one is there.
        /// </summary>
        void EnsureCached(VaultSearchContext searchContext);

        VaultSearchContext GetSearchContext(CacheToken cacheToken);

        /// <summary>
        /// The cached items, or null for an unknown token.
        /// </summary>
        IEnumerable<ItemBase> Get(CacheToken cacheToken);

        /// <summary>
        /// Appends the items, sets the total and returns the items stored.
        /// </summary>
        IEnumerable<ItemBase> Add(CacheToken cacheToken, IEnumerable<ItemBase> items, int totalAmount);

        int GetItemsTotalAmount(CacheToken cacheToken);

        /// <summary>
        /// Sets the total to the number of items cached.
        /// </summary>
        void FixTotalAmountByCached(CacheToken cacheToken);

        IDictionary<string, string> GetParameterTypes(CacheToken cacheToken);

        /// <summary>
        /// Adds the displayed parameters of the items; the first type seen for a name stays.
        /// </summary>
        void UpdateParameterTypesCacheFor(CacheToken cacheToken, IEnumerable<ItemBase> items);

        void RemoveParameterTypes(CacheToken cacheToken, IList<string> parameterNames);

        void Remove(CacheToken cacheToken);

        void ClearCache();
    }
}
