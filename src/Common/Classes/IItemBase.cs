namespace VaultExplorer.Common.Classes
{
    /// <summary>
    /// A search result of the vault explorer.
    /// </summary>
    public interface IItemBase
    {
    }
}
