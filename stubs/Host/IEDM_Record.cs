// Stand-in for the host CAD program's vault API (DXP): the program is not to be had, so this
// plain replacement lets the data layer run against an in-memory vault.

namespace DXP
{
    public interface IEDM_Record
    {
        string GetGUID();
        void SetGUID(string value);
        string GetHRID();
        void SetHRID(string value);
        double GetLastModifiedDate();
        void SetLastModifiedDate(double value);
        string GetLastModifiedByName();
        void SetLastModifiedByName(string value);
        string GetLastModifiedByGUID();
        void SetLastModifiedByGUID(string value);
        double GetCreatedDate();
        void SetCreatedDate(double value);
        string GetCreatedByName();
        void SetCreatedByName(string value);
        string GetCreatedByGUID();
        void SetCreatedByGUID(string value);
    }
}
