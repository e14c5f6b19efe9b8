// Stand-in for the host CAD program's vault API (DXP): the program is not to be had, so this
// plain replacement lets the data layer run against an in-memory vault.

namespace DXP
{
    public class LifeCycleState : Record, IULB_LifeCycleState
    {
        public string DefinitionGUID { get; set; }

        public int Index { get; set; }

        public int TextColor { get; set; }

        public string GetDefinitionGUID() { return DefinitionGUID; }
        public int GetIndex() { return Index; }
        public int GetTextColor() { return TextColor; }
    }
}
