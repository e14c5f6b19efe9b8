/*
 * Parses the command line, composes the data layer's MEF parts and takes the search service and
 * the model builder from the container. It then loads a vault from JSON, prints its life cycle
 * states and finds the folder whose HRID was given. It builds a search request for that folder,
 * prints each event, awaits LoadData, then prints the items, the totals and their revisions and
 * stores the revisions in the search state. When a documents file is given, each document is built
 * into an item, set as the state's items and used to print the columns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Altium.Sdk.DxpAppServer.Contracts.SearchService.DTO.Search.Response;
using VaultExplorer.Common.Classes;
using VaultExplorer.Datalayer.Cache;
using VaultExplorer.Datalayer.Entities;
using VaultExplorer.Datalayer.Services.ItemsCache;
using VaultExplorer.Datalayer.Services.ItemsSearch;

namespace VaultExplorer.Example
{
    /// <summary>
    /// Does the host program's part: composes the data layer's MEF parts, hands in a vault and
    /// browses one of its folders with the search service.
    /// </summary>
    public static class Program
    {
        public static async Task<int> Main(string[] args)
        {
            // At least four arguments are needed and the page size must parse as an int; otherwise
            // usage is printed and 1 returned.
            if (args.Length < 4 || !int.TryParse(args[2], out var pageSize))
            {
                Console.WriteLine("usage: Example <vault.json> <folder HRID> <page size> --all-pages|--one-page [documents.json]");
                return 1;
            }

            // The catalog holds the parts of the assembly that declares ISearchService; the
            // service is taken by the contract name "VaultSearch", the builder by its type alone.
            var container = new CompositionContainer(new AssemblyCatalog(typeof(ISearchService).Assembly));
            var service = container.GetExportedValue<ISearchService>("VaultSearch");
            var builder = container.GetExportedValue<ISearchServiceModelBuilder>();

            var vault = DXP.InMemoryVault.Load(args[0]);
            Console.WriteLine("Life cycle states:");
            foreach (var state in await LifeCyclesCache.GetAll(vault))
                Console.WriteLine("  " + state.GetHRID() + " (index " + state.GetIndex() + ")");

            var folder = vault.Folders.FirstOrDefault(x => x.HRID == args[1]);
            if (folder == null)
            {
                Console.WriteLine("No folder '" + args[1] + "' in " + args[0]);
                return 1;
            }

            // The token joins the vault GUID and folder GUID, e.g. "V1/F7"; tokens compare by
            // value, so every request for the same vault and folder reaches the same cache entry.
            var request = new VaultSearchRequest(vault, new CacheToken(vault.GetVaultGUID() + "/" + folder.GUID))
                          {
                              FolderGUID = folder.GUID,
                              FolderHRID = folder.HRID,
                              ShowOptions = new FolderItemsShowInfo(args[3] == "--all-pages", false, true),
                              PageOptions = new PageOptions(1, pageSize)
                          };
            // Handlers are attached before LoadData so the events it raises are printed.
            service.StartLoading += x => Console.WriteLine("StartLoading " + x.Request.FolderHRID);
            service.PageLoaded += x => Console.WriteLine("PageLoaded, " + service.GetLoadedCount(x.Request) + " items loaded");
            service.FinishLoading += x => Console.WriteLine("FinishLoading");
            service.LoadingError += x => Console.WriteLine("LoadingError: " + x.Message);

            await service.LoadData(request);
            var items = service.GetItems(request).ToList();
            Print("Items", items);
            Console.WriteLine("Total: " + service.GetTotalAmount(request) + ", loaded: " + service.GetLoadedCount(request));

            // Revisions are asked for the GUIDs of the items just loaded, then handed to the
            // search state.
            var revisions = await service.GetRevisions(items.Select(x => x.ItemGUID).ToList(), request);
            Print("Revisions", revisions);
            var searchState = service.GetState(request);
            searchState.UpdateRevisions(revisions);
            Console.WriteLine("Revisions in the search state: " + searchState.Revisions.Count);

            // The fifth argument, a JSON array of scored documents, is optional.
            if (args.Length > 4)
            {
                // Enum values in the JSON may be written as names.
                var options = new JsonSerializerOptions { Converters = { new JsonStringEnumConverter() } };
                var documents = JsonSerializer.Deserialize<DtoScoredDocument[]>(File.ReadAllText(args[4]), options);
                // One dictionary is shared by every Build call below.
                var fullParameterNames = new Dictionary<string, string>();
                var built = documents.Select(x => builder.Build(vault, x, request.IgnoredParameters, fullParameterNames)).ToList();
                Print("Documents", built);
                // The built documents replace the state's items before UpdateParameterTypes, so
                // the printed columns come from them.
                searchState.Items = built;
                searchState.UpdateParameterTypes();
                Console.WriteLine("Columns: " + string.Join(", ", searchState.ParameterTypes.Select(x => x.Key + " (" + x.Value + ")")));
            }

            return 0;
        }

        /// <summary>
        /// Prints each item with its state, folder and parameters, then the rights and parameter
        /// counts of its item record and its revision.
        /// </summary>
        private static void Print(string title, IEnumerable<ItemBase> items)
        {
            Console.WriteLine(title + ":");
            foreach (var item in items)
            {
                Console.WriteLine("  " + item.HRID + " [" + item.State + " " + item.StateHtmlColor + "] in '" + item.Folder + "': " + item.Description);
                foreach (var parameter in item.AllParameters.Values)
                    Console.WriteLine("    " + parameter.Name + " = " + parameter.Text);
                var itemRecord = item.GetItem();
                var revision = item.GetRevision();
                Console.WriteLine("    item: " + Rights(itemRecord.GetCanRead(), itemRecord.GetCanUpdate(), itemRecord.GetCanCreate(), itemRecord.GetCanDelete())
                                  + ", " + itemRecord.GetParameterCount() + " parameters; revision: "
                                  + Rights(revision.GetCanRead(), revision.GetCanUpdate(), revision.GetCanCreate(), revision.GetCanDelete())
                                  + ", " + revision.GetParameterCount() + " parameters");
            }
        }

        /// <summary>
        /// Four letters in RUCD order, '-' where a right is missing; read and delete only gives
        /// "R--D".
        /// </summary>
        private static string Rights(bool read, bool update, bool create, bool delete)
        {
            return (read ? "R" : "-") + (update ? "U" : "-") + (create ? "C" : "-") + (delete ? "D" : "-");
        }
    }
}
