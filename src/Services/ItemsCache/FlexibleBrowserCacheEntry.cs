/*
 * Holds one token's search context, the items loaded so far, the total hit count and the displayed
 * parameter types, whose names compare case-insensitively in the current culture.
 * FlexibleBrowserCacheService locks the entry while changing or copying these.
 */
using System;
using System.Collections.Generic;
using VaultExplorer.Datalayer.Entities;
using VaultExplorer.Datalayer.Services.ItemsSearch;

namespace VaultExplorer.Datalayer.Services.ItemsCache
{
    /// <summary>
    /// What is cached for one token.
    /// </summary>
    public class FlexibleBrowserCacheEntry
    {
        public FlexibleBrowserCacheEntry(VaultSearchContext searchContext)
        {
            SearchContext = searchContext;
        }

        public VaultSearchContext SearchContext { get; }

        public List<ItemBase> Items { get; } = new List<ItemBase>();

        public int TotalAmount { get; set; }

        public IDictionary<string, string> ParameterTypes { get; } =
            new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);
    }
}
