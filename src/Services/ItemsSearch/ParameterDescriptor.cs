using Altium.Data.Dimensional;

namespace VaultExplorer.Datalayer.Services.ItemsSearch
{
    /// <summary>
    /// What a search-service field name stands for: the parameter's HRID, its kind and, for a
    /// typed parameter, its unit.
    /// </summary>
    public class ParameterDescriptor
    {
        public ParameterDescriptor(string hrid, ParameterKind parameterKind, ParameterType unit)
        {
            Hrid = hrid;
            ParameterKind = parameterKind;
            Unit = unit;
        }

        public string Hrid { get; }

        public ParameterKind ParameterKind { get; }

        public ParameterType Unit { get; }
    }
}
