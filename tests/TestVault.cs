/*
 * Extends the in-memory vault with a fixed folder tree, one life cycle state and a given number of
 * documents. It also gives the tests helpers that build search hits, the search service, the
 * composition container and requests. Its two overrides route raw searches and life cycle state
 * queries through the hooks a test sets.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Threading;
using System.Threading.Tasks;
using DXP;
using VaultExplorer.Common.Classes;
using VaultExplorer.Datalayer.Services.ItemsCache;
using VaultExplorer.Datalayer.Services.ItemsSearch;

namespace VaultExplorer.Datalayer.Tests
{
    /// <summary>
    /// The in-memory vault, with hooks a test sets: a call before each raw search, a fixed answer
    /// instead of the search, and failing life cycle state queries.
    /// </summary>
    internal class TestVault : InMemoryVault
    {
        /// <summary>
        /// Every document made by Item lies in this folder, and Request searches it.
        /// </summary>
        public const string FolderGUID = "f-1";
        public const string StateGUID = "s-1";

        /// <summary>
        /// Defaults to doing nothing, so tests that do not watch searches need not set it.
        /// </summary>
        public Action<int> BeforeSearch = offset => { };
        public Func<object, IEDM_AsyncRawSearchResult> Answer;
        public bool FailStates;

        public TestVault(int documents)
        {
            // A new VaultGUID for each vault keeps caches held per vault from carrying over
            // between tests.
            VaultGUID = Guid.NewGuid().ToString();
            Folders.Add(new Folder { GUID = "f-0", HRID = "Parts" });
            Folders.Add(new Folder { GUID = FolderGUID, HRID = "Resistors", ParentGUID = "f-0" });
            LifeCycleStates.Add(new LifeCycleState { GUID = StateGUID, HRID = "Released", TextColor = 0x0080FF, DefinitionGUID = "d-1" });
            // Document i gets the revision GUID rev-i and the item GUID item-i.
            for (var i = 0; i < documents; i++)
                SearchItems.Add(Item("rev-" + i, "item-" + i));
        }

        /// <summary>
        /// The hit's GUID also serves as its HRID, and the item GUID as its ItemHRID, which is what
        /// the tests read as an item's HRID.
        /// </summary>
        public static SearchItem Item(string guid, string itemGuid)
        {
            return new SearchItem
                   {
                       GUID = guid, HRID = guid, ObjectClass = TEDM_ObjectClass.OC_Document,
                       Parameters = { ["ItemGUID"] = itemGuid, ["ItemHRID"] = itemGuid, ["FolderGUID"] = FolderGUID, ["Description"] = "Resistor",
                                      ["LifeCycleStateGUID"] = StateGUID }
                   };
        }

        /// <summary>
        /// Gets the service named VaultSearch from a new container. Each event is appended as text,
        /// so tests can compare the order of events.
        /// </summary>
        public static ISearchService Service(List<string> events)
        {
            var service = Container().GetExportedValue<ISearchService>("VaultSearch");
            service.StartLoading += x => events.Add("Start");
            service.PageLoaded += x => events.Add("Page");
            service.FinishLoading += x => events.Add("Finish");
            service.LoadingError += x => events.Add("Error:" + x.Message);
            return service;
        }

        /// <summary>
        /// A new container on each call, so separate calls share no parts.
        /// </summary>
        public static CompositionContainer Container()
        {
            return new CompositionContainer(new AssemblyCatalog(typeof(ISearchService).Assembly));
        }

        /// <summary>
        /// Asks for page 1 of the given size in the Resistors folder. Requests of one vault share
        /// the default token unless a test passes another.
        /// </summary>
        public VaultSearchRequest Request(bool allPages, int size, string cacheToken = "token")
        {
            return new VaultSearchRequest(this, new CacheToken(cacheToken))
                   {
                       FolderGUID = FolderGUID, FolderHRID = "Resistors",
                       ShowOptions = new FolderItemsShowInfo(allPages, false, true), PageOptions = new PageOptions(1, size)
                   };
        }

        public override Task<IEDM_AsyncRawSearchResult> RawSearchAsync(TEDM_SearchCondition condition, TEDM_SearchOptions options,
                                                                       object key, CancellationToken cancellation)
        {
            // Called before the answer is chosen, so offsets are recorded even when Answer
            // replaces the search.
            BeforeSearch(options.Offset);
            return Answer != null ? Task.FromResult(Answer(key)) : base.RawSearchAsync(condition, options, key, cancellation);
        }

        public override Task<IEDMS_LifeCycleStatesResult> GetAllLifeCycleStatesAsync(TEDMS_VaultFlagSet flags, object userData)
        {
            // An unsuccessful result with the message offline stands for a vault that cannot
            // return its states.
            return FailStates
                       ? Task.FromResult<IEDMS_LifeCycleStatesResult>(new LifeCycleStatesResult(false, "offline", null))
                       : base.GetAllLifeCycleStatesAsync(flags, userData);
        }
    }
}
