// Stand-in for the host CAD program's vault API (DXP): the program is not to be had, so this
// plain replacement lets the data layer run against an in-memory vault.

using System.Collections.Generic;

namespace DXP
{
    /// <summary>
    /// A record with access rights and the parameters added to it, the base of items and
    /// revisions.
    /// </summary>
    public class ShareableRecord : Record, IEDM_ShareableRecord
    {
        public bool CanRead { get; private set; }

        public bool CanUpdate { get; private set; }

        public bool CanCreate { get; private set; }

        public bool CanDelete { get; private set; }

        public List<TEDM_Parameter> Parameters { get; } = new List<TEDM_Parameter>();

        public bool GetCanRead() { return CanRead; }
        public void SetCanRead(bool value) { CanRead = value; }
        public bool GetCanUpdate() { return CanUpdate; }
        public void SetCanUpdate(bool value) { CanUpdate = value; }
        public bool GetCanCreate() { return CanCreate; }
        public void SetCanCreate(bool value) { CanCreate = value; }
        public bool GetCanDelete() { return CanDelete; }
        public void SetCanDelete(bool value) { CanDelete = value; }
        public void AddParameter(TEDM_Parameter parameter) { Parameters.Add(parameter); }
        public int GetParameterCount() { return Parameters.Count; }
    }
}
