/*
 * Constant parameter names, so callers spell SourceVaultGUID and SourceGUID alike.
 */
namespace VaultExplorer.Datalayer.Services
{
    public static class Helpers
    {
        public const string CParamNameSourceVaultGUID = "SourceVaultGUID";
        public const string CParamNameSourceGUID = "SourceGUID";
    }
}
