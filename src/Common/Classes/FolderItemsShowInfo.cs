namespace VaultExplorer.Common.Classes
{
    /// <summary>
    /// Which items of a folder are shown.
    /// </summary>
    public class FolderItemsShowInfo
    {
        public FolderItemsShowInfo(bool allPages, bool hiddenItems, bool latestRevisionsOnly)
        {
            AllPages = allPages;
            HiddenItems = hiddenItems;
            LatestRevisionsOnly = latestRevisionsOnly;
        }

        /// <summary>
        /// Every page is loaded, not only the requested one.
        /// </summary>
        public bool AllPages { get; }

        public bool HiddenItems { get; }

        public bool LatestRevisionsOnly { get; }
    }
}
