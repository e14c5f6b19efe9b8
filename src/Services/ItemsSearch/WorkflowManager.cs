/*
 * Compares a new search request with the one last used under the same cache token and turns the
 * difference into flags for the search service. CalculateState classifies the change, and
 * CalculateAction takes that state, together with whether all items are cached and whether data is
 * still being fetched, to choose what to do. Several actions can be combined with |.
 */
using System.Linq;

namespace VaultExplorer.Datalayer.Services.ItemsSearch
{
    /// <summary>
    /// Decides how a search request relates to the one cached under its token, and what the search
    /// service does about it.
    /// </summary>
    public static class WorkflowManager
    {
        public static SearchState CalculateState(VaultSearchRequest newRequest, VaultSearchRequest oldRequest)
        {
            // If the folder, the item filter, hidden items or latest-revisions-only differ, the
            // cached hits no longer fit. The filter is compared in order, so the same GUIDs in
            // another order count as a new request.
            if (newRequest.FolderGUID != oldRequest.FolderGUID
                || !newRequest.FilterItemGUIDs.SequenceEqual(oldRequest.FilterItemGUIDs)
                || newRequest.ShowOptions.HiddenItems != oldRequest.ShowOptions.HiddenItems
                || newRequest.ShowOptions.LatestRevisionsOnly != oldRequest.ShowOptions.LatestRevisionsOnly)
                return SearchState.NewRequest;

            // This is checked only once the search itself is known to be unchanged, so a next-page
            // flag never hides a new search.
            if (newRequest.JustNextPageRequested)
                return SearchState.NextPageRequested;

            if (newRequest.ShowOptions.AllPages != oldRequest.ShowOptions.AllPages)
                return SearchState.AllPagesChanged;

            // Covers every remaining difference, such as page number, page size or ignored
            // parameters, none of which is compared above.
            return SearchState.CacheChanged;
        }

        public static SearchAction CalculateAction(SearchState state, VaultSearchRequest newRequest, VaultSearchRequest oldRequest,
                                                   bool allItemsIsCached, bool isRetrievingData)
        {
            switch (state)
            {
                case SearchState.NewRequest:
                    return SearchAction.CancelOldRequest | SearchAction.DropCache | SearchAction.StartNewRequest;
                case SearchState.CacheChanged:
                    return isRetrievingData ? SearchAction.LetFinishOneRequest : SearchAction.DoNothing;
                case SearchState.NextPageRequested:
                    // A further page is fetched only while the cache does not yet hold every item.
                    return allItemsIsCached ? SearchAction.DoNothing : SearchAction.ContinueFixedOrStart;
                case SearchState.AllPagesChanged:
                    // For example, switching AllPages on with part of the items cached gives
                    // FixPageNumberAndOffset | ContinueFixedOrStart. Switching it off gives
                    // FixPageNumberAndOffset with DoNothing.
                    return SearchAction.FixPageNumberAndOffset
                           | (newRequest.ShowOptions.AllPages && !allItemsIsCached ? SearchAction.ContinueFixedOrStart : SearchAction.DoNothing);
                default:
                    // Reached only for a state outside the four handled above.
                    return SearchAction.Unknown;
            }
        }
    }
}
