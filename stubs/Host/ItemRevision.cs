// Stand-in for the host CAD program's vault API (DXP): the program is not to be had, so this
// plain replacement lets the data layer run against an in-memory vault.

namespace DXP
{
    public class ItemRevision : ShareableRecord, IULB_ItemRevision
    {
        public string RevisionId { get; private set; }

        public string FolderGUID { get; private set; }

        public string AncestorRevisionGUID { get; private set; }

        public string Description { get; private set; }

        public string Comment { get; private set; }

        public string LifeCycleStateGUID { get; private set; }

        public string ItemGUID { get; private set; }

        public string ItemHRID { get; private set; }

        public string ItemDescription { get; private set; }

        public string SourceVaultGUID { get; private set; }

        public string SourceGUID { get; private set; }

        public double? ReleaseDate { get; private set; }

        public string ContentTypeGUID { get; private set; }

        public void SetRevisionId(string value) { RevisionId = value; }
        public void SetFolderGUID(string value) { FolderGUID = value; }
        public void SetAncestorRevisionGUID(string value) { AncestorRevisionGUID = value; }
        public void SetDescription(string value) { Description = value; }
        public void SetComment(string value) { Comment = value; }
        public void SetLifeCycleStateGUID(string value) { LifeCycleStateGUID = value; }
        public void SetItemGUID(string value) { ItemGUID = value; }
        public void SetItemHRID(string value) { ItemHRID = value; }
        public void SetItemDescription(string value) { ItemDescription = value; }
        public void SetSourceVaultGUID(string value) { SourceVaultGUID = value; }
        public void SetSourceGUID(string value) { SourceGUID = value; }
        public void SetReleaseDate(double value) { ReleaseDate = value; }
        public void SetContentTypeGUID(string value) { ContentTypeGUID = value; }
    }
}
