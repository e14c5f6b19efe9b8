// Stand-in for the host CAD program's vault API (DXP): the program is not to be had, so this
// plain replacement lets the data layer run against an in-memory vault.

namespace DXP
{
    public interface IEDM_ObjectList
    {
        int GetCount();
        object Get(int index);
    }
}
