// Stand-in for the host CAD program's vault API (DXP): the program is not to be had, so this
// plain replacement lets the data layer run against an in-memory vault.

using System.Threading;
using System.Threading.Tasks;

namespace DXP
{
    public interface IEDMS_Vault
    {
        string GetVaultGUID();
        Task<IEDMS_LifeCycleStatesResult> GetAllLifeCycleStatesAsync(TEDMS_VaultFlagSet flags, object userData);
        IEDM_Folder GetFolderByGUID(string guid);

        /// <summary>
        /// Returns the hits that match the condition, one page as the options give, with the key
        /// handed back on the result.
        /// </summary>
        Task<IEDM_AsyncRawSearchResult> RawSearchAsync(TEDM_SearchCondition condition, TEDM_SearchOptions options,
                                                       object key, CancellationToken cancellation);
    }
}
