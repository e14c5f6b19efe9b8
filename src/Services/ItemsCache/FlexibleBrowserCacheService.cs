/*
 * Keeps one cache entry per CacheToken in a concurrent dictionary, with one shared instance per
 * MEF container. EnsureCached must run first for a token; every other method finds the entry
 * through Find and does nothing, or returns null, an empty array or zero, when the token is null
 * or unknown. The dictionary guards adding and removing entries, while an entry's items, total and
 * parameter types are read and changed under a lock on that entry. Readers get copies, so they can
 * enumerate while loading goes on.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using VaultExplorer.Common.Utils;
using VaultExplorer.Datalayer.Entities;
using VaultExplorer.Datalayer.Services.ItemsSearch;

namespace VaultExplorer.Datalayer.Services.ItemsCache
{
    /// <summary>
    /// One cache shared by every search service of the process.
    /// </summary>
    [Export(typeof(IFlexibleBrowserCacheService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class FlexibleBrowserCacheService : IFlexibleBrowserCacheService
    {
        private readonly ConcurrentDictionary<CacheToken, FlexibleBrowserCacheEntry> entries =
            new ConcurrentDictionary<CacheToken, FlexibleBrowserCacheEntry>();

        /// <summary>
        /// GetOrAdd keeps the first entry for a token; a later context with the same token does not
        /// replace it, and a null token is never cached.
        /// </summary>
        public void EnsureCached(VaultSearchContext searchContext)
        {
            if (searchContext.Request.CacheToken != null)
                entries.GetOrAdd(searchContext.Request.CacheToken, x => new FlexibleBrowserCacheEntry(searchContext));
        }

        public VaultSearchContext GetSearchContext(CacheToken cacheToken)
        {
            return Find(cacheToken)?.SearchContext;
        }

        public IEnumerable<ItemBase> Get(CacheToken cacheToken)
        {
            var entry = Find(cacheToken);
            if (entry == null)
                return null;
            // The copy is taken under the lock, so callers enumerate a snapshot while Add keeps
            // appending.
            lock (entry)
            {
                return entry.Items.ToArray();
            }
        }

        public IEnumerable<ItemBase> Add(CacheToken cacheToken, IEnumerable<ItemBase> items, int totalAmount)
        {
            var entry = Find(cacheToken);
            if (entry == null)
                return new ItemBase[0];
            // The items are materialised once, outside the lock; the same array goes into the
            // cache and is returned, so a lazy sequence is not enumerated twice.
            var added = items.ToArray();
            lock (entry)
            {
                entry.Items.AddRange(added);
                // The total is overwritten, not summed: it is the value passed with the latest
                // page.
                entry.TotalAmount = totalAmount;
            }

            return added;
        }

        public int GetItemsTotalAmount(CacheToken cacheToken)
        {
            return Find(cacheToken)?.TotalAmount ?? 0;
        }

        public void FixTotalAmountByCached(CacheToken cacheToken)
        {
            var entry = Find(cacheToken);
            if (entry == null)
                return;
            lock (entry)
            {
                // If 120 hits were reported but loading stopped at 95 items, the total becomes 95.
                entry.TotalAmount = entry.Items.Count;
            }
        }

        /// <summary>
        /// A copy of the cached parameter types, or null for an unknown token.
        /// </summary>
        public IDictionary<string, string> GetParameterTypes(CacheToken cacheToken)
        {
            var entry = Find(cacheToken);
            if (entry == null)
                return null;
            lock (entry)
            {
                return new Dictionary<string, string>(entry.ParameterTypes, StringComparer.CurrentCultureIgnoreCase);
            }
        }

        public void UpdateParameterTypesCacheFor(CacheToken cacheToken, IEnumerable<ItemBase> items)
        {
            var entry = Find(cacheToken);
            if (entry == null)
                return;
            lock (entry)
            {
                // Only displayed names are added, and the first type seen for a name stays; with
                // case-insensitive keys, "Value" and "value" make one column.
                foreach (var parameter in items.SelectMany(x => x.AllParameters))
                {
                    if (VaultServiceRuleDecoder.IsDisplayed(parameter.Key) && !entry.ParameterTypes.ContainsKey(parameter.Key))
                        entry.ParameterTypes.Add(parameter.Key, parameter.Value.Type);
                }
            }
        }

        public void RemoveParameterTypes(CacheToken cacheToken, IList<string> parameterNames)
        {
            var entry = Find(cacheToken);
            if (entry == null || parameterNames == null)
                return;
            lock (entry)
            {
                foreach (var name in parameterNames)
                    entry.ParameterTypes.Remove(name);
            }
        }

        public void Remove(CacheToken cacheToken)
        {
            // ConcurrentDictionary throws on a null key, hence the check here and in Find.
            if (cacheToken != null)
                entries.TryRemove(cacheToken, out _);
        }

        public void ClearCache()
        {
            // Drops the entries of every token at once, not just one search.
            entries.Clear();
        }

        private FlexibleBrowserCacheEntry Find(CacheToken cacheToken)
        {
            FlexibleBrowserCacheEntry entry = null;
            if (cacheToken != null)
                entries.TryGetValue(cacheToken, out entry);
            return entry;
        }
    }
}
