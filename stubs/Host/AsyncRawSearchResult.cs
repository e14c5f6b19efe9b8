// Stand-in for the host CAD program's vault API (DXP): the program is not to be had, so this
// plain replacement lets the data layer run against an in-memory vault.

namespace DXP
{
    public class AsyncRawSearchResult : IEDM_AsyncRawSearchResult
    {
        private readonly IEDM_RawSearchResult result;
        private readonly object key;

        public AsyncRawSearchResult(IEDM_RawSearchResult result, object key)
        {
            this.result = result;
            this.key = key;
        }

        public IEDM_RawSearchResult GetResult() { return result; }
        public object GetKey() { return key; }
    }
}
