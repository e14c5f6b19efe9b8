// Stand-in for the host CAD program's vault API (DXP): the program is not to be had, so this
// plain replacement lets the data layer run against an in-memory vault.

namespace DXP
{
    public class TypedParameter
    {
        public string Name { get; set; }

        public int TypeId { get; set; }

        public string Value { get; set; }
    }
}
