// Stand-in for the host CAD program's vault API (DXP): the program is not to be had, so this
// plain replacement lets the data layer run against an in-memory vault.

using System.Collections.Generic;

namespace DXP
{
    public class RawSearchResult : IEDM_RawSearchResult
    {
        private readonly bool success;
        private readonly string message;
        private readonly IList<IEDM_SearchItem> items;
        private readonly int totalHits;

        public RawSearchResult(bool success, string message, IList<IEDM_SearchItem> items, int totalHits)
        {
            this.success = success;
            this.message = message;
            this.items = items;
            this.totalHits = totalHits;
        }

        public bool GetSuccess() { return success; }
        public string GetMessage() { return message; }
        public int GetSearchItemCount() { return items.Count; }
        public IEDM_SearchItem GetSearchItem(int index) { return items[index]; }
        public int GetTotalHits() { return totalHits; }
    }
}
