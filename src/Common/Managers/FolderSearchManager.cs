using System.Collections.Generic;

namespace VaultExplorer.Common.Managers
{
    public class FolderSearchManager
    {
        private readonly DXP.IEDMS_Vault vault;

        public FolderSearchManager(DXP.IEDMS_Vault vault)
        {
            this.vault = vault;
        }

        /// <summary>
        /// The HRIDs from the top folder down to this one, joined by '\'; empty for an empty or
        /// unknown GUID.
        /// </summary>
        public string GetFolderPathByGUID(string folderGUID)
        {
            var names = new List<string>();
            var folder = string.IsNullOrEmpty(folderGUID) ? null : vault.GetFolderByGUID(folderGUID);
            while (folder != null)
            {
                names.Insert(0, folder.GetHRID());
                var parentGUID = folder.GetParentFolderGUID();
                folder = string.IsNullOrEmpty(parentGUID) ? null : vault.GetFolderByGUID(parentGUID);
            }

            return string.Join(@"\", names);
        }
    }
}
