using System;

namespace VaultExplorer.Datalayer.Services.ItemsSearch
{
    /// <summary>
    /// How a search request differs from the one cached under its token.
    /// </summary>
    [Flags]
    public enum SearchState
    {
        Unknown = 0,
        NewRequest = 1,
        NextPageRequested = 2,
        AllPagesChanged = 4,
        CacheChanged = 8
    }
}
