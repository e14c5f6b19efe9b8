using System;
using System.Xml;
using Altium.Data.Dimensional;

namespace VaultExplorer.Common.Utils
{
    /// <summary>
    /// Reads the field names of the search service. "Text_{hrid}" is a text parameter,
    /// "Typed_{typeId}_{hrid}" a typed one whose type id gives its unit (1 resistance, 2
    /// capacitance, 3 voltage, 4 power), "Dynamic_{hrid}" a dynamic one; any other name is a plain
    /// field. A character that a field name cannot hold is escaped as "_xHHHH_" (its UTF-16 code in
    /// hex), as in "Text_Part_x0020_Number".
    /// </summary>
    public static class VaultServiceRuleDecoder
    {
        private const string TextPrefix = "Text_";
        private const string TypedPrefix = "Typed_";
        private const string DynamicPrefix = "Dynamic_";

        public static string DecodeVaultParamName(string name)
        {
            return XmlConvert.DecodeName(name);
        }

        public static string DecodeVaultParameterName(this string name)
        {
            return DecodeVaultParamName(name);
        }

        public static bool IsText(string name, out string hrid)
        {
            return HasPrefix(name, TextPrefix, out hrid);
        }

        public static bool IsDynamic(string name, out string hrid)
        {
            return HasPrefix(name, DynamicPrefix, out hrid);
        }

        public static bool IsTyped(string name, out string hrid, out int parameterTypeId)
        {
            parameterTypeId = 0;
            if (HasPrefix(name, TypedPrefix, out hrid))
            {
                var separator = hrid.IndexOf('_');
                if (separator > 0 && separator < hrid.Length - 1 && int.TryParse(hrid.Substring(0, separator), out parameterTypeId))
                {
                    hrid = hrid.Substring(separator + 1);
                    return true;
                }
            }

            hrid = null;
            return false;
        }

        public static ParameterType DecodeUnitByParameterTypeId(int parameterTypeId)
        {
            switch (parameterTypeId)
            {
                case 1:
                    return ParameterType.Resistance;
                case 2:
                    return ParameterType.Capacitance;
                case 3:
                    return ParameterType.Voltage;
                case 4:
                    return ParameterType.Power;
                default:
                    return ParameterType.None;
            }
        }

        /// <summary>
        /// False for the internal fields that the wrappers read: GUIDs, ids, access rights and the
        /// RP_ entries.
        /// </summary>
        public static bool IsDisplayed(string name)
        {
            return !string.IsNullOrEmpty(name)
                   && !name.EndsWith("GUID", StringComparison.OrdinalIgnoreCase)
                   && !name.EndsWith("Id", StringComparison.Ordinal)
                   && name != "AccessRights"
                   && !name.StartsWith("RP_", StringComparison.Ordinal);
        }

        private static bool HasPrefix(string name, string prefix, out string hrid)
        {
            var matches = name != null && name.Length > prefix.Length && name.StartsWith(prefix, StringComparison.Ordinal);
            hrid = matches ? name.Substring(prefix.Length) : null;
            return matches;
        }
    }
}
