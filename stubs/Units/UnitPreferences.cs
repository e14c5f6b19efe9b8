// Stand-in for the units library that formats dimensional values: not to be had, so this small
// replacement knows a few quantities and picks an SI prefix when automatic unit selection is on.

namespace Altium.Data.Dimensional
{
    public class UnitPreferences
    {
        public UnitPreferences(ParameterType parameterType)
        {
            ParameterType = parameterType;
        }

        public ParameterType ParameterType { get; }

        /// <summary>
        /// When set, a value is shown in the unit with the SI prefix that suits its size.
        /// </summary>
        public bool AutoUnitSelection { get; set; }
    }
}
