/*
 * Runs vault searches for folder browsing, stores their results page by page in a shared cache
 * service keyed by each request's CacheToken, and reports progress through four events. LoadData
 * decides, by comparing the new request with the one stored in the cached VaultSearchContext,
 * whether to reuse, drop or extend the cached items. It then launches a raw search, and
 * ProcessSearchResult turns each returned packet into items and adds them to the cache. When all
 * pages are requested, ProcessSearchResult keeps fetching packets until the cache holds the total.
 * GetRevisions runs one filtered search for given item GUIDs, and the getters read counts, items
 * and state back from the cache.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using DXP;
using VaultExplorer.Common.Classes;
using VaultExplorer.Common.Managers;
using VaultExplorer.Common.Managers.FolderCache;
using VaultExplorer.Common.Properties;
using VaultExplorer.Common.Utils;
using VaultExplorer.Datalayer.Entities;
using VaultExplorer.Datalayer.Services.ItemsCache;

namespace VaultExplorer.Datalayer.Services.ItemsSearch
{
    /// <summary>
    /// Exported by name for MEF; NonShared gives every importer its own instance, each with its own
    /// Token, while the injected cache service holds the search data.
    /// </summary>
    [Export("VaultSearch", typeof (ISearchService))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class VaultSearchManager : ISearchService
    {
        /// <summary>
        /// Passed as the condition to every Logger.DebugIf call in this class.
        /// </summary>
        private const bool DeepDiagnosticsOn = false;
        /// <summary>
        /// CreateItems keeps only search items whose object class equals this value; search items
        /// of any other class are skipped.
        /// </summary>
        private const TEDM_ObjectClass DocumentObjectClass = (TEDM_ObjectClass) 1;
        /// <summary>
        /// Holds, per CacheToken, the cached items, their total amount, parameter types and the
        /// VaultSearchContext that tracks offset and retrieval flags.
        /// </summary>
        private readonly IFlexibleBrowserCacheService cacheService;

        /// <summary>
        /// Each event starts with an empty handler, so raising it when nobody has subscribed does
        /// not throw.
        /// </summary>
        public event Action<SearchActionInfo> StartLoading = c => { };
        public event Action<SearchActionInfo> PageLoaded = c => { };
        public event Action<SearchActionInfo> FinishLoading = c => { };
        public event Action<SearchActionInfo> LoadingError = c => { };
      
        [ImportingConstructor]
        public VaultSearchManager(IFlexibleBrowserCacheService cacheService)
        {
            this.cacheService = cacheService;
            // A fresh GUID per instance; the finalizer uses it to remove this instance's state
            // from FoldersCacheStateManager.
            this.Token = Guid.NewGuid().ToString();
        }

        public void ReInitializeServices()
        {
            
        }

        public string Token { get; }

        public void ClearCache(VaultSearchRequest request)
        {
            // A null request is ignored rather than passed on to the cache.
            if (request == null)
                return;

            cacheService.Remove(request.CacheToken);
        }

        public void ClearAllCache()
        {
            cacheService.ClearCache();
        }


        public Task LoadDataAsync(VaultSearchRequest searchRequest)
        {
            return LoadData(searchRequest);
        }

        public IEnumerable<ItemBase> GetItems(VaultSearchRequest request)
        {
            // A null request yields an empty array instead of a cache lookup.
            if (request != null)
                return cacheService.Get(request.CacheToken);

            return new ItemBase[0];
        }

        public IDictionary<string, string> GetCachedParameterTypes(VaultSearchRequest request)
        {
            return cacheService.GetParameterTypes(request.CacheToken);
        }

        public int GetTotalAmount(VaultSearchRequest request)
        {
            return this.cacheService.GetItemsTotalAmount(request.CacheToken);
        }

        public int GetPageNumber(VaultSearchRequest request)
        {
            // Returns 0 when no search context has been cached for this token yet.
            var searchContext = this.cacheService.GetSearchContext(request.CacheToken);

            if (searchContext != null)
                return searchContext.PageNumber;

            return 0;
        }

        public SearchServiceSearchState GetState(VaultSearchRequest request)
        {
            // Returns null for a null request; a cached token without items still gets a state
            // built on an empty item list.
            if (request == null)
                return null;

            var items = cacheService.Get(request.CacheToken) ?? new ItemBase[0];
            var searchContext = cacheService.GetSearchContext(request.CacheToken);
            var parameterTypes = cacheService.GetParameterTypes(request.CacheToken);
            return new SearchServiceSearchState(request, searchContext.TotalAmount)
                       {
                           Items = items.ToList(),
                           IsRetrievingData = searchContext.IsRetrievingData,
                           LastRequestCancelled = searchContext.LastRequestCancelled,
                           ParameterTypes = parameterTypes
                       };
        }

        /// <summary>
        /// Runs a single, unpaged search limited to the given item GUIDs and returns the created
        /// items; an empty GUID list returns an empty list without searching.
        /// </summary>
        public async Task<List<ItemBase>> GetRevisions(IEnumerable<string> itemsGuids, VaultSearchRequest searchRequest)
        {
            if (!itemsGuids.Any())
                return new List<ItemBase>();

            // Works on a clone, so the caller's request keeps its show options and filter.
            searchRequest = searchRequest.Clone();
            var showOptions = searchRequest.ShowOptions;
            // Keeps AllPages and HiddenItems from the original options and passes false as the
            // third value.
            searchRequest.ShowOptions = new FolderItemsShowInfo(showOptions.AllPages, showOptions.HiddenItems,
                                                                           false);
            searchRequest.FilterItemGUIDs = itemsGuids.ToList();

            var searchContext = new VaultSearchContext(searchRequest);

            // Registers the new context with the cache before searching, because the result is
            // later matched to a context through the key extracted from it.
            this.cacheService.EnsureCached(searchContext);

            searchContext.Request.FillFrom(searchRequest);
            searchContext.LastRequestCancelled = false;
            searchContext.IsRetrievingData = true;

            IEDM_AsyncRawSearchResult rawResult;
            try
            {
                // The search condition is always rebuilt here, because the GUID filter differs
                // from that of any earlier search.
                await searchContext.RebuildSearchCondition();
                searchContext.UpdateOptions();

                rawResult = await searchContext.DoRawSearch();
            }
            finally
            {
                // The lookup's own context may stay cached under the token, so it must not stay
                // marked as retrieving.
                searchContext.IsRetrievingData = false;
            }

            // A missing result object is reported as an empty-result error.
            if (rawResult == null || rawResult.GetResult() == null)
            {
                throw new InvalidOperationException(Resources.Message_SearchResultIsEmpty);
            }

            var result = rawResult.GetResult();

            // A failed result whose message is "No results found" is not an error; it goes on as
            // an empty packet.
            if (!result.GetSuccess() && result.GetMessage() != "No results found")
            {
                throw new InvalidOperationException(result.GetMessage());
            }

            // Uses the context registered under the result's key, which is the one EnsureCached
            // stored.
            searchContext = this.cacheService.GetSearchContext(VaultSearchContext.ExtractKey(rawResult));
            
            int count = result.GetSearchItemCount();
            searchContext.TotalAmount = result.GetTotalHits();

            Logger.DebugIf(DeepDiagnosticsOn,
                           TimeSpan.FromMilliseconds(Environment.TickCount) +
                           ": FlexibleBrowseItems.RawSearchVault() received result packet (" + count + " items).");
            // A short packet means the server had no more items, so the total is clamped. Example:
            // page size 100, offset 200, 40 items returned and 500 total hits gives a total of
            // 240.
            if (count < searchRequest.PageOptions.Size && searchContext.TotalAmount > count + searchContext.Offset)
            {
                searchContext.TotalAmount = count + searchContext.Offset;
            }

            // Unlike ProcessSearchResult, the created items are not added to the cache here; they
            // are only imported and returned.
            var items = CreateItems(result, searchContext);

            // When this packet reaches the total, the cache corrects its stored total from the
            // items it actually holds.
            if (searchContext.Offset + count >= searchContext.TotalAmount)
            {
                this.cacheService.FixTotalAmountByCached(searchRequest.CacheToken);
            }

            // calculate the loaded items amount
            searchContext.Offset = this.cacheService.Get(searchRequest.CacheToken).Count();

            Logger.DebugIf(DeepDiagnosticsOn,
                           TimeSpan.FromMilliseconds(Environment.TickCount) +
                           ": FlexibleBrowseItems.RawSearchVault() processed result packet (" + count +
                           " items).");

            ImportAll(items);

            // The parameter types of the new items are merged into the token's cache, and the
            // request's ignored parameters are then removed from it.
            this.cacheService.UpdateParameterTypesCacheFor(searchRequest.CacheToken, items);
            this.cacheService.RemoveParameterTypes(searchRequest.CacheToken, searchRequest.IgnoredParameters);

            return items.ToList();
        }


        /// <summary>
        /// Any exception, including one from the argument check, is logged and reported through
        /// LoadingError instead of reaching the caller; the returned task then completes normally.
        /// </summary>
        public async Task LoadData(VaultSearchRequest newRequest)
        {
            try
            {
                ContractsHelper.RequiresNotNullArgument(newRequest, "newRequest");
                await LoadDataCore(newRequest);
            }
            catch (Exception e)
            {
                Logger.Debug(e);
                HandleException(newRequest, e);
            }
        }

        /// <summary>
        /// Clears the retrieving flag and marks the last request cancelled before cancelling, so
        /// the next LoadData sees a cancelled, idle context.
        /// </summary>
        public void Cancel(VaultSearchRequest request)
        {
            ContractsHelper.RequiresNotNullArgument(request, "request");

            var searchContext = this.cacheService.GetSearchContext(request.CacheToken);

            if (searchContext != null)
            {
                searchContext.IsRetrievingData = false;
                searchContext.LastRequestCancelled = true;
                searchContext.Cancel();
            }
        }

        public int GetLoadedCount(VaultSearchRequest request)
        {
            // Offset holds the number of cached items after each processed packet, so it serves as
            // the loaded count; it is 0 when no context exists.
            var searchContext = this.cacheService.GetSearchContext(request.CacheToken);

            if (searchContext != null)
                return searchContext.Offset;

            return 0;
        }


        #region Implementation

        /// <summary>
        /// Raises StartLoading, works out what to do with the cached context for this token, and
        /// then either ends with FinishLoading or launches a search whose result
        /// ProcessSearchResult handles.
        /// </summary>
        private async Task LoadDataCore(VaultSearchRequest newRequest)
        {
            this.StartLoading(new SearchActionInfo(newRequest, false, null));

            SearchState state = SearchState.Unknown;
            SearchAction action = SearchAction.Unknown;

            VaultSearchContext searchContext = this.cacheService.GetSearchContext(newRequest.CacheToken);

            // No cached context means a fresh search with a new context.
            if (searchContext == null)
            {
                searchContext = new VaultSearchContext(newRequest);
                state = SearchState.NewRequest;
                action = SearchAction.StartNewRequest;
            }
            else
            {
                var items = this.cacheService.Get(newRequest.CacheToken);
                int cachedCount = 0;
                int totalCount = 0;
                // Offset is reset to the cached count only when items exist; with no items, both
                // counts stay 0.
                if (items != null && items.Any())
                {
                    cachedCount = items.Count();
                    totalCount = this.cacheService.GetItemsTotalAmount(newRequest.CacheToken);
                    searchContext.Offset = cachedCount;
                }

                // Requires a non-zero total, so an empty 0/0 cache never counts as fully cached.
                var allItemsIsCached = cachedCount == totalCount && totalCount > 0;

                var oldRequest = searchContext.Request;
                var retrievingDataFlag = searchContext.IsRetrievingData;

                Logger.DebugIf(DeepDiagnosticsOn,
                               string.Format("LoadData, Cached:{0}/{1}, IsRetrievingData Flag:{2}",
                                             cachedCount.ToString(), totalCount.ToString(), retrievingDataFlag));

                state = WorkflowManager.CalculateState(newRequest, oldRequest);
                // A changed cache is handled as a next-page request when the last search was
                // cancelled or not all items were cached, so loading continues from the cached
                // items.
                if (state == SearchState.CacheChanged)
                {
                    if (searchContext.LastRequestCancelled || !allItemsIsCached)
                    {
                        state = SearchState.NextPageRequested;
                    }
                }
                // The action is a set of flags, so the checks below can apply several of them in
                // turn.
                action = WorkflowManager.CalculateAction(state, newRequest, oldRequest, allItemsIsCached, retrievingDataFlag);

                Logger.DebugIf(DeepDiagnosticsOn,
                               "LoadData, State: " + state + ", Expected action:" + action + " for folder '" +
                               newRequest.FolderHRID + "'");

                if (action.HasFlag(SearchAction.CancelOldRequest))
                {
                    searchContext.LastRequestCancelled = true;
                    searchContext.Cancel();
                }
                // Dropping the cache also resets Offset, so the next search starts from the first
                // item.
                if (action.HasFlag(SearchAction.DropCache))
                {
                    this.cacheService.Remove(newRequest.CacheToken);
                    searchContext.Offset = 0;
                }

                // When AllPages was switched and the cache is kept, the page number must match
                // what is already cached.
                if (state.HasFlag(SearchState.AllPagesChanged) && action.HasFlag(SearchAction.FixPageNumberAndOffset))
                {
                    if (newRequest.ShowOptions.AllPages) // if all pages then set page number to zero
                    {
                        newRequest.SetPageNumber(0);
                        Logger.DebugIf(DeepDiagnosticsOn,
                                       string.Format(
                                           "LoadData, preserve cache, offset: {0} and set Page:{1} on AllPages=ON",
                                           searchContext.Offset, newRequest.PageOptions.Number));
                    }
                    else // if just a one page then calculate the page number
                    {
                        // With a single page, the page number is derived from how many items are
                        // already cached.
                        newRequest.SetPageNumber(VaultSearchContext.CalculatePageNumber(newRequest,
                                                                                        searchContext.Offset));
                        Logger.DebugIf(DeepDiagnosticsOn,
                                       string.Format(
                                           "LoadData, preserve cache, offset: {0} and set Page:{1} on AllPages=OFF",
                                           searchContext.Offset, newRequest.PageOptions.Number));
                    }
                }
            }

            // Stores the context, new or existing, under the token, and then copies the new
            // request into the context's stored request, which the next call compares against.
            this.cacheService.EnsureCached(searchContext);

            searchContext.Request.FillFrom(newRequest);

            // No search is launched when the action says so, or when the flags ask to continue
            // while a search is already running; listeners still get FinishLoading.
            if (action.HasFlag(SearchAction.DoNothing) || action.HasFlag(SearchAction.LetFinishOneRequest) ||
                (action.HasFlag(SearchAction.ContinueFixedOrStart) && searchContext.IsRetrievingData))
            {
                this.FinishLoading(new SearchActionInfo(newRequest, false, null));

                Logger.DebugIf(DeepDiagnosticsOn, "LoadData, Nothing to do!");
                return;
            }

            // set new flags value before the search request is actually launched
            searchContext.LastRequestCancelled = false;
            searchContext.IsRetrievingData = true;

            IEDM_AsyncRawSearchResult searchResult;
            try
            {
                // A plain next-page request reuses the existing search condition, and only the
                // options are refreshed.
                if (!newRequest.JustNextPageRequested)
                {
                    await searchContext.RebuildSearchCondition();
                }

                searchContext.UpdateOptions();

                Logger.DebugIf(DeepDiagnosticsOn, "----------------------------------------------");
                Logger.DebugIf(DeepDiagnosticsOn, "LoadData, State:" + state + ", Action:" + action);
                Logger.DebugIf(DeepDiagnosticsOn, searchContext.ToString());
                Logger.DebugIf(DeepDiagnosticsOn,
                               TimeSpan.FromMilliseconds(Environment.TickCount) +
                               ": FlexibleBrowseItems.RawSearchVault() launched.");

                searchResult = await searchContext.DoRawSearch();
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);
                // A search that fails to start ends like one that fails later: the flag is
                // cleared, so the next load searches again, and listeners see the load end.
                searchContext.IsRetrievingData = false;
                HandleException(newRequest, ex);
                this.FinishLoading(new SearchActionInfo(newRequest, false, null));
                return;
            }

            // Processing runs in the same task, so LoadData completes only after every page of the
            // result has been handled.
            await ProcessSearchResult(searchResult);
        }

        /// <summary>
        /// Handles one result packet and, when all pages are wanted and the cache is still short of
        /// the total, awaits the next packet and processes it recursively. The innermost call
        /// raises FinishLoading; each outer call then imports its own packet and raises PageLoaded.
        /// </summary>
        private async Task ProcessSearchResult(IEDM_AsyncRawSearchResult searchResult)
        {
            // Starts true so that the finally block raises FinishLoading only after iteration has
            // stopped or an error has occurred.
            bool isRetrievingData = true;
            VaultSearchContext searchContext = null;

            try
            {
                if (searchResult == null || searchResult.GetResult() == null)
                {
                    throw new InvalidOperationException(Resources.Message_SearchResultIsEmpty);
                }

                var result = searchResult.GetResult();
                if (!result.GetSuccess() && result.GetMessage() != "No results found")
                {
                    throw new InvalidOperationException(result.GetMessage());
                }

                // Finds the context through the key carried by the result. If none is cached, the
                // method returns with isRetrievingData still true, so no FinishLoading is raised.
                searchContext = this.cacheService.GetSearchContext(VaultSearchContext.ExtractKey(searchResult));

                if (searchContext == null)
                {
                    return;
                }

                VaultSearchRequest searchRequest = searchContext.Request;

                int count = result.GetSearchItemCount();
                searchContext.TotalAmount = result.GetTotalHits();

                Logger.DebugIf(DeepDiagnosticsOn,
                               TimeSpan.FromMilliseconds(Environment.TickCount) +
                               ": FlexibleBrowseItems.RawSearchVault() received result packet (" + count + " items).");
                // Clamps the total for a short packet, the same way GetRevisions does. Example:
                // page size 50, offset 0, 20 items and 30 hits gives a total of 20.
                if (count < searchRequest.PageOptions.Size && searchContext.TotalAmount > count + searchContext.Offset)
                {
                    searchContext.TotalAmount = count + searchContext.Offset;
                }

                IEnumerable<ItemBase> fetchedItems = CreateItems(result, searchContext);

                // The sequence returned by Add, not the one created, is what gets imported and
                // used for parameter types.
                fetchedItems = this.cacheService.Add(searchRequest.CacheToken, fetchedItems, searchContext.TotalAmount);

                if (searchContext.Offset + count >= searchContext.TotalAmount)
                {
                    this.cacheService.FixTotalAmountByCached(searchRequest.CacheToken);
                }

                // calculate the loaded items amount
                searchContext.Offset = this.cacheService.Get(searchRequest.CacheToken).Count();

                Logger.DebugIf(DeepDiagnosticsOn,
                               TimeSpan.FromMilliseconds(Environment.TickCount) +
                               ": FlexibleBrowseItems.RawSearchVault() processed result packet (" + count +
                               " items).");

                int itemsTotalAmount = this.cacheService.GetItemsTotalAmount(searchRequest.CacheToken);
                // Keeps iterating only when all pages are requested and the cache still holds
                // fewer items than the total.
                bool iterate = (searchRequest.ShowOptions.AllPages && searchContext.Offset < itemsTotalAmount);
                // Sets both the local value and the shared context flag, so Cancel and LoadData
                // see whether fetching continues.
                isRetrievingData = searchContext.IsRetrievingData = iterate;

                if (isRetrievingData)
                {
                    Logger.DebugIf(DeepDiagnosticsOn, "----------------------------------------------");
                    Logger.DebugIf(DeepDiagnosticsOn, "LoadData, continue after received part");
                    Logger.DebugIf(DeepDiagnosticsOn, searchContext.ToString());
                    Logger.DebugIf(DeepDiagnosticsOn,
                                   TimeSpan.FromMilliseconds(Environment.TickCount) +
                                   ": FlexibleBrowseItems.RawSearchVault() launched.");

                    // The next packet is fetched and fully processed before this packet's items
                    // are imported.
                    var nextResult = await searchContext.DoRawSearch();
                    await ProcessSearchResult(nextResult);
                }

                ImportAll(fetchedItems);

                this.cacheService.UpdateParameterTypesCacheFor(searchRequest.CacheToken, fetchedItems);
                this.cacheService.RemoveParameterTypes(searchRequest.CacheToken, searchRequest.IgnoredParameters);

                // PageLoaded is raised only by calls that went on to fetch another page.
                if (isRetrievingData)
                {
                    this.PageLoaded(new SearchActionInfo(searchRequest, true, null));
                }
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);
                isRetrievingData = false;
                // searchContext is still null if the error came before the lookup, so the error is
                // reported with a null request.
                HandleException(searchContext?.Request, ex);
                HandleAsyncResultError(searchResult, searchContext);
            }
            finally
            {
                if (!isRetrievingData)
                {
                    this.FinishLoading(new SearchActionInfo(searchContext?.Request, true, null));
                }
            }
        }

        /// <summary>
        /// For a SOAP error that contains the server-unable text, LoadingError is raised twice:
        /// first with that text, then with the generic message. Other SOAP errors get only the
        /// generic message, and any other error gets its own message.
        /// </summary>
        private void HandleException(VaultSearchRequest request, Exception ex)
        {
            if (ex.Message.Contains("SoapException") && ex.Message.Contains(Resources.Message_ServerWasUnableToProcessRequest))
            {
                this.LoadingError(new SearchActionInfo(request, false, Resources.Message_ServerWasUnableToProcessRequest));
            }

            string message = ex.Message.Contains("SoapException") ? Resources.Message_AnUnexpectedErrorHasOccured : ex.Message; 

            this.LoadingError(new SearchActionInfo(request, false, message));

            Logger.DebugIf(DeepDiagnosticsOn, ex.Message);
        }

        /// <summary>
        /// Clears the retrieving flag on the context, looking it up by the result's key when none
        /// is given. With no context, the cache entry under that key is removed.
        /// </summary>
        private void HandleAsyncResultError(IEDM_AsyncRawSearchResult asyncResult,
                                            VaultSearchContext searchContext)
        {
            if (searchContext == null)
                searchContext = this.cacheService.GetSearchContext(VaultSearchContext.ExtractKey(asyncResult));

            if (searchContext != null)
            {
                searchContext.IsRetrievingData = false;
            }
            else
                this.cacheService.Remove(
                    VaultSearchContext.ExtractKey(asyncResult));
        }


        private IEnumerable<ItemBase> CreateItems(IEDM_RawSearchResult lastResult, VaultSearchContext context)
        {
            // A single folder search manager is shared by every component created from this
            // packet.
            var folderSearchManager = context.NewFolderSearchManager();

            var items = new List<ItemBase>();
            int count = lastResult.GetSearchItemCount();
            // Items keep the order in which the result returns them.
            for (int i = 0; i < count; i++)
            {
                var searchItem = lastResult.GetSearchItem(i);
                if (searchItem.GetObjectClass() == DocumentObjectClass)
                {
                    var component = context.NewComponent(folderSearchManager);
                    component.SetItem(searchItem);
                    items.Add(component);
                }
            }

            return items;
        }

        /// <summary>
        /// Imports each created component's data and shares one parameter type dictionary across
        /// the whole batch. Every element must be a ComponentWrapper, because the cast fails for
        /// anything else.
        /// </summary>
        private void ImportAll(IEnumerable<ItemBase> components)
        {
            Logger.DebugIf(DeepDiagnosticsOn,
                           string.Format(
                               "{0}: FlexibleBrowseItems.ImportAll({1}) items data started.",
                               TimeSpan.FromMilliseconds(Environment.TickCount), components.Count()));
            // Keys compare case-insensitively under the current culture, so parameter names that
            // differ only in case share one entry.
            var paramTypesCache = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);
            foreach (var component in components.Cast<ComponentWrapper>())
            {
                component.Import(paramTypesCache);
            }
            Logger.DebugIf(DeepDiagnosticsOn,
                           string.Format(
                               "{0}: FlexibleBrowseItems.ImportAll({1}) items data finished.",
                               TimeSpan.FromMilliseconds(Environment.TickCount), components.Count()));
        }

        #endregion

        ~VaultSearchManager()
        {
            // Removes the folder cache state stored under this instance's Token when the instance
            // is finalized.
            FoldersCacheStateManager.RemoveState(this.Token);
        }
    }
}
