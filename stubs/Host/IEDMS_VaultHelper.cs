// Stand-in for the host CAD program's vault API (DXP): the program is not to be had, so this
// plain replacement lets the data layer run against an in-memory vault.

using System;

namespace DXP
{
    public static class IEDMS_VaultHelper
    {
        public static IULB_Item CreateItem(this IEDMS_Vault vault)
        {
            return new Item();
        }

        public static IULB_ItemRevision CreateItemRevision(this IEDMS_Vault vault)
        {
            return new ItemRevision();
        }

        /// <summary>
        /// Asks the vault for its states and returns the one with that GUID, or null.
        /// </summary>
        public static IULB_LifeCycleState LifeCycleStateByGUID(this IEDMS_Vault vault, string guid)
        {
            if (string.IsNullOrEmpty(guid))
                return null;
            var result = vault.GetAllLifeCycleStatesAsync(new TEDMS_VaultFlagSet(), null).GetAwaiter().GetResult();
            if (!result.GetSuccess())
                return null;
            var states = result.GetLifeCycleStates();
            for (var i = 0; i < states.GetCount(); i++)
            {
                if (states.Get(i) is IULB_LifeCycleState state && string.Equals(state.GetGUID(), guid, StringComparison.OrdinalIgnoreCase))
                    return state;
            }
            return null;
        }
    }
}
