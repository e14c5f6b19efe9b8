// Stand-in for the host CAD program's vault API (DXP): the program is not to be had, so this
// plain replacement lets the data layer run against an in-memory vault.

namespace DXP
{
    public class Folder : Record, IEDM_Folder
    {
        public string ParentGUID { get; set; }

        public string GetParentFolderGUID() { return ParentGUID; }
    }
}
