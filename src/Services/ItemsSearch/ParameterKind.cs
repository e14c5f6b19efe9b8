/*
 * The three parameter kinds a field name's Text_, Typed_ or Dynamic_ prefix marks.
 */
namespace VaultExplorer.Datalayer.Services.ItemsSearch
{
    public enum ParameterKind
    {
        Text,
        Typed,
        Dynamic
    }
}
