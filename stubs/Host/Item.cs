// Stand-in for the host CAD program's vault API (DXP): the program is not to be had, so this
// plain replacement lets the data layer run against an in-memory vault.

namespace DXP
{
    public class Item : ShareableRecord, IULB_Item
    {
        public string Description { get; private set; }

        public string FolderGUID { get; private set; }

        public string LifeCycleDefinitionGUID { get; private set; }

        public string ContentTypeGUID { get; private set; }

        public string RevisionNamingSchemeGUID { get; private set; }

        public void SetDescription(string value) { Description = value; }
        public void SetFolderGUID(string value) { FolderGUID = value; }
        public void SetLifeCycleDefinitionGUID(string value) { LifeCycleDefinitionGUID = value; }
        public void SetContentTypeGUID(string value) { ContentTypeGUID = value; }
        public void SetRevisionNamingSchemeGUID(string value) { RevisionNamingSchemeGUID = value; }
    }
}
