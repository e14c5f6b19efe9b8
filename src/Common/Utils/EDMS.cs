namespace VaultExplorer.Common.Utils
{
    public static class EDMS
    {
        /// <summary>
        /// True when the vault call succeeded; otherwise its message is logged.
        /// </summary>
        public static bool HandleVaultResult(DXP.IEDMS_Result result)
        {
            if (result.GetSuccess())
                return true;

            Logger.Debug("Vault call failed: " + result.GetMessage());
            return false;
        }
    }
}
