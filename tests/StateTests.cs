/*
 * Tests the search state and the workflow rules directly, without running a search. The first two
 * tests fill a SearchServiceSearchState by hand and check how it gathers parameter types and
 * replaces revisions. The third checks which SearchState a request gets against the previous
 * request. It also checks which SearchAction flags follow from a state, the request, and the
 * all-cached and retrieving flags.
 */
using System.Collections.Generic;
using System.Linq;
using Altium.Data.Dimensional;
using Altium.Sdk.DxpAppServer.Contracts.SearchService.DTO.Search.Enums;
using DXP;
using VaultExplorer.Common.Classes;
using VaultExplorer.Datalayer.Entities;
using VaultExplorer.Datalayer.Services.ItemsSearch;
using Xunit;

namespace VaultExplorer.Datalayer.Tests
{
    public class StateTests
    {
        [Fact]
        public void ParameterTypesGatherDisplayedColumnsWhereTheFirstTypeWins()
        {
            var request = new TestVault(0).Request(false, 10);
            // Hidden is ignored, so its dynamic parameter is expected to add no type.
            request.IgnoredParameters.Add("Hidden");
            var typed = new ItemBase(null, null);
            // The typed Resistance comes first, and its type is expected to win over the text
            // Resistance of the second item. ItemGUID and RP_0 are expected to be left out.
            typed.Parameters["Resistance"] = SearchParameterInfo.CreateTyped("Resistance", "10", ParameterType.Resistance, 10,
                                                                             DimPreferences.CreateAsIsUnitAutoPrecisionPreferences());
            typed.Parameters["ItemGUID"] = SearchParameterInfo.CreateSimple("ItemGUID", ParameterValue.EmptyGuid);
            typed.DynamicParameters["Hidden"] = SearchParameterInfo.CreateSimple("Hidden", ParameterValue.EmptyString);
            var text = new ItemBase(null, null);
            text.Parameters["Resistance"] = SearchParameterInfo.CreateSimple("Resistance", new ParameterValue("10", DtoFieldType.String));
            text.Parameters["RP_0"] = SearchParameterInfo.CreateSimple("RP_0", new ParameterValue("A:B", DtoFieldType.String));
            var state = new SearchServiceSearchState(request, 2) { Items = new List<ItemBase> { typed, text } };

            state.UpdateParameterTypes();

            Assert.Equal(new Dictionary<string, string> { ["Resistance"] = "Resistance" }, state.ParameterTypes);
        }

        [Fact]
        public void RevisionsAreReplacedByRevisionGuid()
        {
            var state = new SearchServiceSearchState(new TestVault(0).Request(false, 10), 0);
            var first = Revision("r1");
            var second = Revision("r2");
            var newFirst = Revision("r1");
            // An update with a revision whose GUID is already known is expected to drop the old
            // entry and append the new one, so the order becomes second, newFirst.
            state.UpdateRevisions(new List<ItemBase> { first, second });

            state.UpdateRevisions(new List<ItemBase> { newFirst });

            Assert.Equal(new[] { second, newFirst }, state.Revisions);
        }

        [Fact]
        public void WorkflowStatesAndActions()
        {
            var vault = new TestVault(0);
            var old = vault.Request(false, 10);
            // Each change differs from old in one setting only: the folder, the item filter or the
            // show options. Every one of them is expected to be a NewRequest.
            var changes = new List<VaultSearchRequest> { vault.Request(false, 10), vault.Request(false, 10), vault.Request(false, 10), vault.Request(false, 10) };
            changes[0].FolderGUID = "f-0";
            changes[1].FilterItemGUIDs.Add("item-1");
            changes[2].ShowOptions = new FolderItemsShowInfo(false, true, true);
            changes[3].ShowOptions = new FolderItemsShowInfo(false, false, false);
            Assert.All(changes, x => Assert.Equal(SearchState.NewRequest, WorkflowManager.CalculateState(x, old)));
            var nextPage = vault.Request(true, 10);
            nextPage.JustNextPageRequested = true;
            // With JustNextPageRequested set, the request counts as the next page even though its
            // all-pages flag differs from old.
            Assert.Equal(SearchState.NextPageRequested, WorkflowManager.CalculateState(nextPage, old));
            var allPages = vault.Request(true, 10);
            Assert.Equal(SearchState.AllPagesChanged, WorkflowManager.CalculateState(allPages, old));
            // A request equal to old in every setting is expected to be CacheChanged.
            Assert.Equal(SearchState.CacheChanged, WorkflowManager.CalculateState(vault.Request(false, 10), old));

            // Each tuple gives the state, the request, whether all is cached, whether data is
            // being retrieved, and the expected flags. A cached next page does nothing, while an
            // uncached one continues even during retrieval. In these cases AllPagesChanged fixes
            // page number and offset, and continues only for an all-pages request with nothing
            // cached.
            var cases = new[]
                        {
                            (SearchState.NewRequest, old, true, true, SearchAction.CancelOldRequest | SearchAction.DropCache | SearchAction.StartNewRequest),
                            (SearchState.CacheChanged, old, true, true, SearchAction.LetFinishOneRequest),
                            (SearchState.CacheChanged, old, true, false, SearchAction.DoNothing),
                            (SearchState.NextPageRequested, old, true, false, SearchAction.DoNothing),
                            (SearchState.NextPageRequested, old, false, true, SearchAction.ContinueFixedOrStart),
                            (SearchState.AllPagesChanged, allPages, false, false, SearchAction.FixPageNumberAndOffset | SearchAction.ContinueFixedOrStart),
                            (SearchState.AllPagesChanged, allPages, true, false, SearchAction.FixPageNumberAndOffset | SearchAction.DoNothing),
                            (SearchState.AllPagesChanged, old, false, false, SearchAction.FixPageNumberAndOffset | SearchAction.DoNothing)
                        };
            foreach (var (state, request, allCached, retrieving, action) in cases)
                Assert.Equal(action, WorkflowManager.CalculateAction(state, request, old, allCached, retrieving));
        }

        /// <summary>
        /// Builds a revision model that has only a GUID, the one value the revision test varies.
        /// </summary>
        private static ItemBase Revision(string guid)
        {
            return new ItemBase(new Item(), new ItemRevision { GUID = guid });
        }
    }
}
