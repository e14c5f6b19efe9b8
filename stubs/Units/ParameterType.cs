// Stand-in for the units library that formats dimensional values: not to be had, so this small
// replacement knows a few quantities and picks an SI prefix when automatic unit selection is on.

namespace Altium.Data.Dimensional
{
    public sealed class ParameterType
    {
        public static readonly ParameterType None = new ParameterType("None", string.Empty);
        public static readonly ParameterType Resistance = new ParameterType("Resistance", "Ω");
        public static readonly ParameterType Capacitance = new ParameterType("Capacitance", "F");
        public static readonly ParameterType Voltage = new ParameterType("Voltage", "V");
        public static readonly ParameterType Power = new ParameterType("Power", "W");

        private ParameterType(string name, string symbol)
        {
            Name = name;
            Symbol = symbol;
        }

        public string Name { get; }

        /// <summary>
        /// The symbol of the base unit.
        /// </summary>
        public string Symbol { get; }
    }
}
