// Stand-in for the host CAD program's vault API (DXP): the program is not to be had, so this
// plain replacement lets the data layer run against an in-memory vault.

namespace DXP
{
    public class LifeCycleStatesResult : IEDMS_LifeCycleStatesResult
    {
        private readonly bool success;
        private readonly string message;
        private readonly IEDM_ObjectList states;

        public LifeCycleStatesResult(bool success, string message, IEDM_ObjectList states)
        {
            this.success = success;
            this.message = message;
            this.states = states;
        }

        public bool GetSuccess() { return success; }
        public string GetMessage() { return message; }
        public IEDM_ObjectList GetLifeCycleStates() { return states; }
    }
}
