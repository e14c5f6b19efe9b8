// Stand-in for the host CAD program's vault API (DXP): the program is not to be had, so this
// plain replacement lets the data layer run against an in-memory vault.

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;

namespace DXP
{
    /// <summary>
    /// A vault held in memory and loaded from a JSON file: its GUID, folders, life cycle states
    /// and search items, under the names of the properties below.
    /// </summary>
    public class InMemoryVault : IEDMS_Vault
    {
        public const string NoResultsMessage = "No results found";
        public const string CancelledMessage = "The search was cancelled.";

        public string VaultGUID { get; set; }

        public List<Folder> Folders { get; set; } = new List<Folder>();

        public List<LifeCycleState> LifeCycleStates { get; set; } = new List<LifeCycleState>();

        public List<SearchItem> SearchItems { get; set; } = new List<SearchItem>();

        public static InMemoryVault Load(string path)
        {
            var options = new JsonSerializerOptions { Converters = { new JsonStringEnumConverter() } };
            return JsonSerializer.Deserialize<InMemoryVault>(File.ReadAllText(path), options);
        }

        public string GetVaultGUID()
        {
            return VaultGUID;
        }

        public virtual Task<IEDMS_LifeCycleStatesResult> GetAllLifeCycleStatesAsync(TEDMS_VaultFlagSet flags, object userData)
        {
            var states = new ObjectList(LifeCycleStates.Cast<object>().ToList());
            return Task.FromResult<IEDMS_LifeCycleStatesResult>(new LifeCycleStatesResult(true, string.Empty, states));
        }

        public IEDM_Folder GetFolderByGUID(string guid)
        {
            return Folders.FirstOrDefault(f => string.Equals(f.GUID, guid, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// A cancelled search fails with <see cref="CancelledMessage"/>; a search without hits
        /// fails with <see cref="NoResultsMessage"/>, as the vault server answers.
        /// </summary>
        public virtual Task<IEDM_AsyncRawSearchResult> RawSearchAsync(TEDM_SearchCondition condition, TEDM_SearchOptions options,
                                                                      object key, CancellationToken cancellation)
        {
            RawSearchResult result;
            if (cancellation.IsCancellationRequested)
            {
                result = new RawSearchResult(false, CancelledMessage, new IEDM_SearchItem[0], 0);
            }
            else
            {
                var matches = SearchItems.Where(x => Matches(condition, x)).ToList();
                var page = matches.Skip(options.Offset).Take(options.Size).ToList<IEDM_SearchItem>();
                result = new RawSearchResult(matches.Count > 0, matches.Count > 0 ? string.Empty : NoResultsMessage, page, matches.Count);
            }

            return Task.FromResult<IEDM_AsyncRawSearchResult>(new AsyncRawSearchResult(result, key));
        }

        private static bool Matches(TEDM_SearchCondition condition, SearchItem item)
        {
            if (!string.IsNullOrEmpty(condition.FolderGUID)
                && !string.Equals(condition.FolderGUID, item.GetParameter("FolderGUID"), StringComparison.OrdinalIgnoreCase))
                return false;
            return condition.ItemGUIDs == null || condition.ItemGUIDs.Count == 0
                   || condition.ItemGUIDs.Contains(item.GetParameter("ItemGUID"), StringComparer.OrdinalIgnoreCase);
        }
    }
}
