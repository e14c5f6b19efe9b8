// Stand-in for the host CAD program's vault API (DXP): the program is not to be had, so this
// plain replacement lets the data layer run against an in-memory vault.

namespace DXP
{
    public enum TEDM_ObjectClass
    {
        OC_None = 0,
        OC_Document = 1,
        OC_Folder = 2
    }
}
