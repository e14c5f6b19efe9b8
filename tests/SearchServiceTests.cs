/*
 * Tests the search service end to end against TestVault. The cases are loading one page or all
 * pages, asking for the next page, switching between one page and all pages on the same cache
 * token, cancelling and resuming, clearing caches, fetching revisions and reporting failures. Each
 * test hooks the service's events into the events list, so the expected order of Start, Page,
 * Finish and Error entries is compared as text. The vault's BeforeSearch hook counts or records
 * raw searches, which shows when a load is served from the cache instead of the vault.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DXP;
using VaultExplorer.Datalayer.Services.ItemsSearch;
using Xunit;

namespace VaultExplorer.Datalayer.Tests
{
    public class SearchServiceTests
    {
        /// <summary>
        /// xUnit makes a new class instance for each test, so every test starts with an empty list.
        /// </summary>
        private readonly List<string> events = new List<string>();

        [Fact]
        public async Task OnePageIsLoadedAndCached()
        {
            var vault = new TestVault(5);
            var service = TestVault.Service(events);
            var request = vault.Request(false, 2);

            await service.LoadDataAsync(request);

            // A one-page load is expected to raise Start and Finish but no Page.
            Assert.Equal(new[] { "Start", "Finish" }, events);
            // HRID shows the hits' ItemHRID, item-0 and item-1 for page 1 of size 2, while the
            // total counts all 5 hits.
            Assert.Equal(new[] { "item-0", "item-1" }, service.GetItems(request).Select(x => x.HRID));
            Assert.Equal(5, service.GetTotalAmount(request));
            Assert.Equal(2, service.GetLoadedCount(request));
            Assert.Equal(1, service.GetPageNumber(request));
            // Parameter types are expected only for shown columns, so Description is listed and
            // ItemGUID is not.
            Assert.Equal("String", service.GetCachedParameterTypes(request)["Description"]);
            Assert.False(service.GetCachedParameterTypes(request).ContainsKey("ItemGUID"));
            var state = service.GetState(request);
            Assert.Equal(2, state.LoadedCount);
            Assert.Equal(5, state.TotalAmount);
            Assert.False(state.IsRetrievingData);
        }

        [Fact]
        public async Task AllPagesAreFetchedAndOnlyDocumentsKept()
        {
            var vault = new TestVault(4);
            // A folder hit in the same folder is found by the vault but is expected not to become
            // an item.
            vault.SearchItems.Add(new SearchItem { GUID = "folder-hit", ObjectClass = TEDM_ObjectClass.OC_Folder, Parameters = { ["FolderGUID"] = TestVault.FolderGUID } });
            var service = TestVault.Service(events);
            var request = vault.Request(true, 2);

            await service.LoadData(request);

            // Five hits at size 2 take the offsets 0, 2 and 4. The test expects Start and Finish
            // first, then one Page for each further page.
            Assert.Equal(new[] { "Start", "Finish", "Page", "Page" }, events);
            Assert.Equal(new[] { "item-0", "item-1", "item-2", "item-3" }, service.GetItems(request).Select(x => x.HRID));
            Assert.Equal(4, service.GetTotalAmount(request));
        }

        [Fact]
        public async Task WorkflowContinuesSwitchesAllPagesAndRestarts()
        {
            var vault = new TestVault(5);
            var searches = 0;
            // searches counts the raw searches, so a total that stays the same later proves that a
            // load came from the cache.
            vault.BeforeSearch = offset => searches++;
            var service = TestVault.Service(events);
            var request = vault.Request(false, 2);
            await service.LoadData(request);

            // Asking for page 2 of the same request is expected to add its 2 items to the 2
            // already loaded.
            request.JustNextPageRequested = true;
            request.SetPageNumber(2);
            await service.LoadData(request);
            Assert.Equal(4, service.GetLoadedCount(request));
            Assert.Equal(2, service.GetPageNumber(request));

            // Switching the same token to all pages is expected to fetch only the fifth hit, and
            // to report page number 0 for all pages.
            var allPages = vault.Request(true, 2);
            await service.LoadData(allPages);
            Assert.Equal(5, service.GetItems(allPages).Count());
            Assert.Equal(0, service.GetPageNumber(allPages));

            events.Clear();
            // A new all-pages request with the same token and settings finds everything cached, so
            // only Start and Finish are raised and no search is made.
            await service.LoadData(vault.Request(true, 2));
            Assert.Equal(new[] { "Start", "Finish" }, events);
            Assert.Equal(3, searches);

            // Going back to one page with everything cached is expected to fix the page number at
            // 3 (5 hits at 2 per page) without a search.
            var onePage = vault.Request(false, 2);
            await service.LoadData(onePage);
            Assert.Equal(3, service.GetPageNumber(onePage));
            Assert.Equal(3, searches);

            // A filter change makes a new request, which is expected to search again and return
            // only item-3.
            var changed = vault.Request(false, 2);
            changed.FilterItemGUIDs.Add("item-3");
            await service.LoadData(changed);
            Assert.Equal(new[] { "item-3" }, service.GetItems(changed).Select(x => x.HRID));
        }

        [Fact]
        public async Task CancelStopsTheLoadAndLoadingAgainResumes()
        {
            var vault = new TestVault(5);
            var service = TestVault.Service(events);
            var request = vault.Request(true, 2);
            var offsets = new List<int>();
            // Cancelling from inside the second search, at offset 2, is expected to keep only the
            // 2 items of the first page.
            vault.BeforeSearch = offset =>
                                 {
                                     offsets.Add(offset);
                                     if (offset == 2)
                                         service.Cancel(request);
                                 };

            await service.LoadData(request);

            Assert.Equal(2, service.GetItems(request).Count());
            var state = service.GetState(request);
            Assert.False(state.IsRetrievingData);
            Assert.True(state.LastRequestCancelled);

            // Loading again is expected to resume at offset 2, which gives the offsets 0, 2, 2, 4
            // in all, and to clear LastRequestCancelled.
            vault.BeforeSearch = offsets.Add;
            await service.LoadData(request);

            Assert.Equal(new[] { 0, 2, 2, 4 }, offsets);
            Assert.Equal(5, service.GetItems(request).Count());
            Assert.False(service.GetState(request).LastRequestCancelled);
        }

        [Fact]
        public async Task ClearCacheDropsOneSearchAndClearAllCacheEvery()
        {
            var vault = new TestVault(3);
            var service = TestVault.Service(events);
            var first = vault.Request(false, 2, "first");
            var second = vault.Request(false, 2, "second");
            await service.LoadData(first);
            await service.LoadData(second);

            // Each cache token has its own cache, and ClearCache is expected to drop only the
            // cache of its request.
            service.ClearCache(first);
            Assert.Null(service.GetItems(first));
            Assert.Equal(2, service.GetItems(second).Count());

            service.ClearAllCache();
            Assert.Null(service.GetItems(second));
        }

        [Fact]
        public async Task GetRevisionsImportsTheRevisionsOfTheGivenItems()
        {
            var vault = new TestVault(3);
            var revision = TestVault.Item("rev-1b", "item-1");
            revision.Parameters["Description"] = "Resistor, second revision";
            vault.SearchItems.Add(revision);
            var service = TestVault.Service(events);
            var request = vault.Request(false, 10);

            // An empty list of item GUIDs gives an empty result.
            Assert.Empty(await service.GetRevisions(new string[0], request));
            // Both revisions of item-1, rev-1 and rev-1b, are expected, and the request's
            // ShowOptions still have LatestRevisionsOnly set afterwards.
            var revisions = await service.GetRevisions(new[] { "item-1" }, request);

            Assert.Equal(new[] { "Resistor", "Resistor, second revision" }, revisions.Select(x => x.Description));
            Assert.True(request.ShowOptions.LatestRevisionsOnly);
        }

        /// <summary>
        /// Each case pairs the message of an unsuccessful raw search with the expected errors. A
        /// SoapException prefix is stripped and a general error follows it, a null answer gets its
        /// own message, and No results found is no error.
        /// </summary>
        [Theory]
        [InlineData("Vault is read-only", new[] { "Error:Vault is read-only" })]
        [InlineData("SoapException: Server was unable to process request.",
                    new[] { "Error:Server was unable to process request.", "Error:An unexpected error has occurred." })]
        [InlineData(null, new[] { "Error:The vault returned no search result." })]
        [InlineData("No results found", new string[0])]
        public async Task AFailedSearchIsReportedThenFinished(string message, string[] errors)
        {
            var vault = new TestVault(2);
            // Answer replaces the in-memory search, and a null message stands for the vault
            // returning no result at all.
            vault.Answer = key => message == null ? null : new AsyncRawSearchResult(new RawSearchResult(false, message, new IEDM_SearchItem[0], 0), key);
            var service = TestVault.Service(events);

            await service.LoadData(vault.Request(false, 2));

            Assert.Equal(new[] { "Start" }.Concat(errors).Concat(new[] { "Finish" }), events);
        }

        [Fact]
        public async Task ASearchThatThrowsIsReportedFinishedAndLoadsAgain()
        {
            var vault = new TestVault(2);
            // A search that throws is expected to be reported as an error and still finish, so the
            // next load is not blocked.
            vault.Answer = key => throw new System.InvalidOperationException("Server down");
            var service = TestVault.Service(events);
            var request = vault.Request(false, 2);

            await service.LoadData(request);
            Assert.Equal(new[] { "Start", "Error:Server down", "Finish" }, events);

            vault.Answer = null;
            await service.LoadData(request);
            Assert.Equal(2, service.GetItems(request).Count());
        }

        [Fact]
        public async Task ANullRequestIsReported()
        {
            // A null request is expected to raise only the error, with no Start or Finish,
            // carrying the ArgumentNullException message.
            await TestVault.Service(events).LoadData(null);

            Assert.StartsWith("Error:Value cannot be null", Assert.Single(events));
        }
    }
}
