/*
 * Combinable flags; CancelOldRequest | DropCache | StartNewRequest, for example, is 14, and
 * Unknown is zero.
 */
using System;

namespace VaultExplorer.Datalayer.Services.ItemsSearch
{
    [Flags]
    public enum SearchAction
    {
        Unknown = 0,
        DoNothing = 1,
        CancelOldRequest = 2,
        DropCache = 4,
        StartNewRequest = 8,
        LetFinishOneRequest = 16,
        ContinueFixedOrStart = 32,
        FixPageNumberAndOffset = 64
    }
}
