// Stand-in for the host CAD program's vault API (DXP): the program is not to be had, so this
// plain replacement lets the data layer run against an in-memory vault.

namespace DXP
{
    public class Record : IEDM_Record
    {
        public string GUID { get; set; }

        public string HRID { get; set; }

        public double LastModifiedDate { get; set; }

        public string LastModifiedByName { get; set; }

        public string LastModifiedByGUID { get; set; }

        public double CreatedDate { get; set; }

        public string CreatedByName { get; set; }

        public string CreatedByGUID { get; set; }

        public string GetGUID() { return GUID; }
        public void SetGUID(string value) { GUID = value; }
        public string GetHRID() { return HRID; }
        public void SetHRID(string value) { HRID = value; }
        public double GetLastModifiedDate() { return LastModifiedDate; }
        public void SetLastModifiedDate(double value) { LastModifiedDate = value; }
        public string GetLastModifiedByName() { return LastModifiedByName; }
        public void SetLastModifiedByName(string value) { LastModifiedByName = value; }
        public string GetLastModifiedByGUID() { return LastModifiedByGUID; }
        public void SetLastModifiedByGUID(string value) { LastModifiedByGUID = value; }
        public double GetCreatedDate() { return CreatedDate; }
        public void SetCreatedDate(double value) { CreatedDate = value; }
        public string GetCreatedByName() { return CreatedByName; }
        public void SetCreatedByName(string value) { CreatedByName = value; }
        public string GetCreatedByGUID() { return CreatedByGUID; }
        public void SetCreatedByGUID(string value) { CreatedByGUID = value; }
    }
}
