using System.Collections.Generic;
using System.Threading;
using VaultExplorer.Common.Classes;
using VaultExplorer.Datalayer.Services.ItemsCache;

namespace VaultExplorer.Datalayer.Services.ItemsSearch
{
    /// <summary>
    /// A search of one folder of a vault, whose results are cached under its cache token.
    /// </summary>
    public class VaultSearchRequest
    {
        public VaultSearchRequest(DXP.IEDMS_Vault vault, CacheToken cacheToken)
        {
            Vault = vault;
            CacheToken = cacheToken;
        }

        public DXP.IEDMS_Vault Vault { get; private set; }

        public CacheToken CacheToken { get; }

        public string FolderGUID { get; set; }

        public string FolderHRID { get; set; }

        /// <summary>
        /// When not empty, only the revisions of these items are searched.
        /// </summary>
        public List<string> FilterItemGUIDs { get; set; } = new List<string>();

        public FolderItemsShowInfo ShowOptions { get; set; } = new FolderItemsShowInfo(false, false, true);

        public PageOptions PageOptions { get; set; } = new PageOptions(1, 100);

        public List<string> IgnoredParameters { get; set; } = new List<string>();

        /// <summary>
        /// Set by the caller when only the next page of the same search is asked for.
        /// </summary>
        public bool JustNextPageRequested { get; set; }

        /// <summary>
        /// Shared with the request's clones; a cancelled search context moves on to a new one.
        /// </summary>
        public CancellationTokenSource Cancellation { get; internal set; } = new CancellationTokenSource();

        public void SetPageNumber(int number)
        {
            PageOptions.Number = number;
        }

        public VaultSearchRequest Clone()
        {
            var clone = (VaultSearchRequest)MemberwiseClone();
            clone.FillFrom(this);
            return clone;
        }

        /// <summary>
        /// Takes over what the other request searches for; the cache token and cancellation stay.
        /// </summary>
        public void FillFrom(VaultSearchRequest other)
        {
            Vault = other.Vault;
            FolderGUID = other.FolderGUID;
            FolderHRID = other.FolderHRID;
            FilterItemGUIDs = new List<string>(other.FilterItemGUIDs ?? new List<string>());
            ShowOptions = other.ShowOptions;
            PageOptions = new PageOptions(other.PageOptions.Number, other.PageOptions.Size);
            IgnoredParameters = new List<string>(other.IgnoredParameters ?? new List<string>());
            JustNextPageRequested = other.JustNextPageRequested;
        }
    }
}
