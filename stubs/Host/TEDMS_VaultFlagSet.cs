// Stand-in for the host CAD program's vault API (DXP): the program is not to be had, so this
// plain replacement lets the data layer run against an in-memory vault.

namespace DXP
{
    /// <summary>
    /// Options of a vault call; this stand-in needs none.
    /// </summary>
    public class TEDMS_VaultFlagSet
    {
    }
}
