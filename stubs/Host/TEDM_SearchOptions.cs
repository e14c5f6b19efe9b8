// Stand-in for the host CAD program's vault API (DXP): the program is not to be had, so this
// plain replacement lets the data layer run against an in-memory vault.

namespace DXP
{
    public class TEDM_SearchOptions
    {
        public int Offset { get; set; }

        public int Size { get; set; }

        public bool IncludeHidden { get; set; }

        public bool LatestRevisionsOnly { get; set; }
    }
}
