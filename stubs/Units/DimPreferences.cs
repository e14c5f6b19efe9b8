// Stand-in for the units library that formats dimensional values: not to be had, so this small
// replacement knows a few quantities and picks an SI prefix when automatic unit selection is on.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Altium.Data.Dimensional
{
    public class DimPreferences
    {
        private static readonly string[] Prefixes = { "p", "n", "µ", "m", string.Empty, "k", "M", "G" };
        private const int LowestPrefixExponent = -12;

        private DimPreferences(IList<UnitPreferences> unitPreferences)
        {
            UnitPreferences = unitPreferences;
        }

        public IList<UnitPreferences> UnitPreferences { get; }

        /// <summary>
        /// Values keep their base unit and are written with the digits they need.
        /// </summary>
        public static DimPreferences CreateAsIsUnitAutoPrecisionPreferences()
        {
            var types = new[] { ParameterType.Resistance, ParameterType.Capacitance, ParameterType.Voltage, ParameterType.Power };
            return new DimPreferences(types.Select(x => new UnitPreferences(x)).ToList());
        }

        /// <summary>
        /// Writes a value of the given type with its unit symbol, e.g. 10000 ohm as "10kΩ" with
        /// automatic unit selection and as "10000Ω" without.
        /// </summary>
        public string Format(double value, ParameterType parameterType)
        {
            var preferences = UnitPreferences.FirstOrDefault(x => x.ParameterType == parameterType);
            if (preferences == null || !preferences.AutoUnitSelection || value == 0)
                return value.ToString(CultureInfo.InvariantCulture) + parameterType.Symbol;

            var exponent = (int)Math.Floor(Math.Log10(Math.Abs(value)) / 3) * 3;
            exponent = Math.Max(LowestPrefixExponent, Math.Min(exponent, LowestPrefixExponent + 3 * (Prefixes.Length - 1)));
            var scaled = value / Math.Pow(10, exponent);
            return scaled.ToString("0.###", CultureInfo.InvariantCulture) + Prefixes[(exponent - LowestPrefixExponent) / 3] + parameterType.Symbol;
        }
    }
}
