// Stand-in for the host CAD program's vault API (DXP): the program is not to be had, so this
// plain replacement lets the data layer run against an in-memory vault.

namespace DXP
{
    public interface IEDM_ShareableRecord : IEDM_Record
    {
        bool GetCanRead();
        void SetCanRead(bool value);
        bool GetCanUpdate();
        void SetCanUpdate(bool value);
        bool GetCanCreate();
        void SetCanCreate(bool value);
        bool GetCanDelete();
        void SetCanDelete(bool value);
    }
}
