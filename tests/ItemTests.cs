/*
 * Tests how vault search hits and search-service documents become item models, and how life cycle
 * states are cached. The first test loads hits through the search service and checks the component
 * built from them. The second feeds hand-made field lists to the model builder. The third queries
 * the life cycle cache of one vault. Each test makes its own TestVault, whose new VaultGUID keeps
 * the caches of one test apart from the others.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Altium.Sdk.DxpAppServer.Contracts.SearchService.DTO.Search.Enums;
using Altium.Sdk.DxpAppServer.Contracts.SearchService.DTO.Search.Response;
using DXP;
using VaultExplorer.Datalayer.Cache;
using VaultExplorer.Datalayer.Entities;
using VaultExplorer.Datalayer.Services.ItemsSearch;
using Xunit;

namespace VaultExplorer.Datalayer.Tests
{
    public class ItemTests
    {
        [Fact]
        public async Task ASearchHitBecomesAComponentWithItemAndRevision()
        {
            var vault = new TestVault(3);
            var hit = vault.SearchItems[0];
            // AccessRights 5 is 1 + 4, and the test expects it to give read and create but not
            // update or delete.
            hit.Parameters["AccessRights"] = "5";
            hit.Parameters["ReleaseDate"] = "2024-01-02";
            // Both dates are set. The component's ReleaseDate is expected from ReleaseDateNum (OLE
            // date 45000), and the revision's from the ReleaseDate text.
            hit.Parameters["ReleaseDateNum"] = "45000";
            // RP_COUNT gives how many RP_n entries are read. Each entry is expected as name:value
            // with the value trimmed, and an entry with a second colon, such as Note:a:b, is
            // expected to be dropped.
            hit.Parameters["RP_COUNT"] = "3";
            hit.Parameters["RP_0"] = "Value:10k";
            hit.Parameters["RP_1"] = "Note:a:b";
            hit.Parameters["RP_2"] = "Comment: checked ";
            // TypeId 1 is expected to map to Resistance and to be written without a prefix here
            // (10000Ω), while the unknown TypeId 99 is expected to be dropped.
            hit.TypedParameters.Add(new TypedParameter { Name = "Resistance", TypeId = 1, Value = "10000" });
            hit.TypedParameters.Add(new TypedParameter { Name = "Mass", TypeId = 99, Value = "3" });
            hit.DynamicParameters["Vendor"] = "Acme";
            // A rights text that is no number is expected to grant every right, as the check of
            // item 2 at the end shows.
            vault.SearchItems[2].Parameters["AccessRights"] = "none";
            var request = vault.Request(false, 10);
            var service = TestVault.Service(new List<string>());
            await service.LoadData(request);
            var items = service.GetItems(request).ToList();

            var component = Assert.IsType<ComponentWrapper>(items[0]);
            Assert.Equal("10k", component.Parameters["Value"].Text);
            Assert.Equal("checked", component.Parameters["Comment"].Text);
            Assert.Equal("checked", component.Comment);
            Assert.False(component.Parameters.ContainsKey("Note"));
            Assert.Equal("10000Ω", component.Parameters["Resistance"].Text);
            Assert.Equal("Resistance", component.Parameters["Resistance"].Type);
            Assert.False(component.Parameters.ContainsKey("Mass"));
            Assert.Equal("Acme", component.DynamicParameters["Vendor"].Text);
            Assert.Equal("Released", component.State);
            // The state's TextColor 0x0080FF is expected as #FF8000, that is, with its bytes in
            // reverse order.
            Assert.Equal("#FF8000", component.StateHtmlColor);
            // Expected as the path of the hit's folder f-1, Resistors, under its parent f-0,
            // Parts.
            Assert.Equal(@"Parts\Resistors", component.Folder);
            Assert.Equal(DateTime.FromOADate(45000), component.ReleaseDate);

            var item = (Item)component.GetItem();
            Assert.Equal(new[] { true, false, true, false }, new[] { item.CanRead, item.CanUpdate, item.CanCreate, item.CanDelete });
            Assert.Equal("d-1", item.LifeCycleDefinitionGUID);
            // Only the dynamic parameter is expected on the item, while the typed ones are
            // expected on the revision.
            Assert.Equal("Vendor", Assert.Single(item.Parameters).Name);
            var revision = (ItemRevision)component.GetRevision();
            Assert.Equal("rev-0", component.RevisionGuid);
            Assert.Equal(new DateTime(2024, 1, 2).ToOADate(), revision.ReleaseDate);
            Assert.Contains(revision.Parameters, x => x.Name == "Resistance" && x.Value == "10000");
            // SetItem is expected to replace both the item and the revision, so RevisionGuid moves
            // on to rev-1.
            component.SetItem(vault.SearchItems[1]);
            Assert.Equal("item-1", component.GetItem().GetGUID());
            Assert.Equal("rev-1", component.RevisionGuid);

            var noRights = (Item)items[1].GetItem();
            Assert.False(noRights.CanRead || noRights.CanUpdate || noRights.CanCreate || noRights.CanDelete);
            var unparsable = (Item)items[2].GetItem();
            Assert.True(unparsable.CanRead && unparsable.CanUpdate && unparsable.CanCreate && unparsable.CanDelete);
        }

        [Fact]
        public void ADocumentIsBuiltWithItsPrecedences()
        {
            var vault = new TestVault(0);
            var builder = TestVault.Container().GetExportedValue<ISearchServiceModelBuilder>();
            var names = new Dictionary<string, string>();
            // Each string is split at '=' into a String field. Hidden is passed as an ignored
            // name, and names collects each display name against its field name.
            Func<string[], ItemBase> build = fields => builder.Build(vault, new DtoScoredDocument
                {
                    Fields = fields.Select(x => x.Split('=')).Select(x => new DtoDocumentField { Name = x[0], Value = x[1], FieldType = DtoFieldType.String }).ToArray()
                }, new[] { "Hidden" }, names);

            // The typed Resistance is expected to beat its text and to get a prefix (10kΩ), Folder
            // to beat FolderFullPath, and the I_ prefix of Id to be stripped for ItemGUID.
            var first = build(new[]
                {
                    "Id=I_guid-a", "HRID=B1", "Text_Resistance=ten k", "Typed_1_Resistance=10000", "Hidden=x", "Text_Part_x0020_Number=PN",
                    "Folder=Explicit", "FolderFullPath=Ignored", "FolderGUID=f-1", "ReleaseDateNum=45000", "ReleaseDate=2024-01-02",
                    "AccessRights=2", "LifeCycleStateGUID=" + TestVault.StateGUID
                });
            // second has no Folder, so FolderFullPath is used. third has neither, so its path
            // comes from FolderGUID. Both have absent or unparsable rights and are expected to get
            // every right.
            var second = build(new[] { "Id=I_guid-b", "FolderFullPath=Full\\Path", "FolderGUID=f-1", "AccessRights=x" });
            var third = build(new[] { "Id=I_guid-c", "FolderGUID=f-1" });

            Assert.Equal("guid-a", first.ItemGUID);
            Assert.Equal("B1", first.HRID);
            Assert.Equal("10kΩ", first.Parameters["Resistance"].Text);
            // _x0020_ in a field name is expected to become a space, with the raw field name kept
            // in names.
            Assert.Equal("PN", first.Parameters["Part Number"].Text);
            Assert.Equal("Text_Part_x0020_Number", names["Part Number"]);
            Assert.Equal("Released", first.State);
            Assert.Equal(DateTime.FromOADate(45000), first.ReleaseDate);
            Assert.Equal(new[] { "Explicit", @"Full\Path", @"Parts\Resistors" }, new[] { first.Folder, second.Folder, third.Folder });
            var item = (Item)first.GetItem();
            Assert.Equal(new[] { false, true, false, false }, new[] { item.CanRead, item.CanUpdate, item.CanCreate, item.CanDelete });
            var revision = (ItemRevision)first.GetRevision();
            Assert.Contains(revision.Parameters, x => x.Name == "Resistance" && x.Value == "10000");
            Assert.DoesNotContain(revision.Parameters, x => x.Name == "Hidden");
            Assert.Equal("guid-a", first.RevisionGuid);
            foreach (var full in new[] { (Item)second.GetItem(), (Item)third.GetItem() })
                Assert.True(full.CanRead && full.CanUpdate && full.CanCreate && full.CanDelete);
            // A document with no fields is expected to build nothing.
            Assert.Null(build(new string[0]));
        }

        [Fact]
        public async Task LifeCycleStatesAreCachedPerVaultButFailuresAreNot()
        {
            // FailStates makes the state query answer unsuccessfully. GetAll is then expected to
            // be empty and, as the next call shows, not cached.
            var vault = new TestVault(0) { FailStates = true };

            Assert.Empty(await LifeCyclesCache.GetAll(vault));
            Assert.Null(LifeCyclesCache.Get(vault, TestVault.StateGUID));

            vault.FailStates = false;
            Assert.Equal("Released", Assert.Single(await LifeCyclesCache.GetAll(vault)).GetHRID());
            // Clearing the vault's states after a good load shows that later calls read the cache,
            // not the vault.
            vault.LifeCycleStates.Clear();
            Assert.Single(await LifeCyclesCache.GetAll(vault));
            Assert.Equal("Released", LifeCyclesCache.Get(vault, TestVault.StateGUID).GetHRID());
            Assert.Null(LifeCyclesCache.Get(vault, "unknown"));
        }
    }
}
