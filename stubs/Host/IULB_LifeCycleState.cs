// Stand-in for the host CAD program's vault API (DXP): the program is not to be had, so this
// plain replacement lets the data layer run against an in-memory vault.

namespace DXP
{
    public interface IULB_LifeCycleState : IEDM_Record
    {
        string GetDefinitionGUID();
        int GetIndex();

        /// <summary>
        /// The text colour as a BGR value (blue in the high byte, red in the low byte).
        /// </summary>
        int GetTextColor();
    }
}
