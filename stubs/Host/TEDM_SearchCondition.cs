// Stand-in for the host CAD program's vault API (DXP): the program is not to be had, so this
// plain replacement lets the data layer run against an in-memory vault.

using System.Collections.Generic;

namespace DXP
{
    /// <summary>
    /// A hit matches when it lies in the folder (if one is given) and its ItemGUID is one of the
    /// item GUIDs (if any are given).
    /// </summary>
    public class TEDM_SearchCondition
    {
        public string FolderGUID { get; set; }

        public IList<string> ItemGUIDs { get; set; }
    }
}
