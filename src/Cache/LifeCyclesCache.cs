/*
 * Caches each vault's lifecycle states in memory, keyed by the vault GUID string, and nothing here
 * removes an entry once stored. GetAll fetches the full list once per vault. When its call is the
 * one that stores the list, it also builds a GUID index. Get reads only that index, so it returns
 * null for a vault until GetAll has completed for it. A failed fetch stores nothing, so the next
 * GetAll tries again.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VaultExplorer.Common.Utils;

namespace VaultExplorer.Datalayer.Cache
{
    public static class LifeCyclesCache
    {
        /// <summary>
        /// GUID index per vault, case-insensitive. Null states are left out, and on duplicate GUIDs
        /// the first state in list order wins.
        /// </summary>
        private static readonly ConcurrentDictionary<string, Dictionary<string, DXP.IULB_LifeCycleState>> LifecycleStatesByVaultGuid =
            new ConcurrentDictionary<string, Dictionary<string, DXP.IULB_LifeCycleState>>();

        /// <summary>
        /// Full list per vault as the vault returned it. It can hold nulls where an entry did not
        /// cast to IULB_LifeCycleState.
        /// </summary>
        private static readonly ConcurrentDictionary<string, IReadOnlyList<DXP.IULB_LifeCycleState>> AllLifecycleStatesByVaultGuid =
            new ConcurrentDictionary<string, IReadOnlyList<DXP.IULB_LifeCycleState>>();

        public static async Task<IReadOnlyList<DXP.IULB_LifeCycleState>> GetAll(DXP.IEDMS_Vault vault)
        {
            var vaultGuid = vault.GetVaultGUID();
            if (AllLifecycleStatesByVaultGuid.TryGetValue(vaultGuid, out var states))
            {
                return states;
            }

            var result = await vault.GetAllLifeCycleStatesAsync(new DXP.TEDMS_VaultFlagSet(), null);
            // On failure an empty array is returned and nothing is cached.
            if (!EDMS.HandleVaultResult(result))
            {
                return new DXP.IULB_LifeCycleState[0];
            }

            var list = result.GetLifeCycleStates();
            var count = list.GetCount();
            var lifecyclesList = new List<DXP.IULB_LifeCycleState>();
            for (var i = 0; i < count; i++)
            {
                var state = list.Get(i) as DXP.IULB_LifeCycleState;
                lifecyclesList.Add(state);
            }


            states = lifecyclesList;
            // If a concurrent call stored this vault first, this call still returns its own list,
            // and the index stays as the other call built it.
            if (AllLifecycleStatesByVaultGuid.TryAdd(vaultGuid, states))
            {
                LifecycleStatesByVaultGuid[vaultGuid] = lifecyclesList.Where(x => x != null)
                    .GroupBy(x => x.GetGUID(), StringComparer.OrdinalIgnoreCase)
                    .ToDictionary(x => x.Key, x => x.First(), StringComparer.OrdinalIgnoreCase);
            }

            return states;
        }

        /// <summary>
        /// The state with that GUID among the vault's cached states; null when GetAll has not
        /// cached them or none has that GUID.
        /// </summary>
        public static DXP.IULB_LifeCycleState Get(DXP.IEDMS_Vault vault, string lifeCycleStateGuid)
        {
            if (lifeCycleStateGuid == null || !LifecycleStatesByVaultGuid.TryGetValue(vault.GetVaultGUID(), out var states))
            {
                return null;
            }

            return states.TryGetValue(lifeCycleStateGuid, value: null);
        }
    }
}
