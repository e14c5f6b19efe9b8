using System.Globalization;
using Altium.Data.Dimensional;
using Altium.Sdk.DxpAppServer.Contracts.SearchService.DTO.Search.Enums;
using VaultExplorer.Common.Utils;

namespace VaultExplorer.Datalayer.Services.ItemsSearch
{
    /// <summary>
    /// One parameter of a search result: its name, type, raw value and the text the host shows.
    /// </summary>
    public class SearchParameterInfo
    {
        private static readonly DimPreferences AsIsPreferences = DimPreferences.CreateAsIsUnitAutoPrecisionPreferences();

        private SearchParameterInfo(string name, string type, string value, string text, bool isTypedValid)
        {
            Name = name;
            Type = type;
            Value = value;
            Text = text;
            IsTypedValid = isTypedValid;
        }

        public string Name { get; }

        public string Type { get; }

        public string Value { get; }

        /// <summary>
        /// The value as the host shows it; a typed value is written with its unit.
        /// </summary>
        public string Text { get; }

        /// <summary>
        /// False for a typed parameter whose unit is unknown or whose value is no number, and for a
        /// dynamic parameter without a name.
        /// </summary>
        public bool IsTypedValid { get; }

        public static SearchParameterInfo CreateSimple(string name, ParameterValue value)
        {
            return new SearchParameterInfo(name, value.FieldType.ToString(), value.TextValue, value.TextValue, true);
        }

        public static SearchParameterInfo CreateTyped(DXP.IEDM_SearchItem searchItem, int index)
        {
            var hrid = searchItem.GetTypedParameterName(index);
            var text = searchItem.GetTypedParameterValue(index);
            var unit = VaultServiceRuleDecoder.DecodeUnitByParameterTypeId(searchItem.GetTypedParameterTypeId(index));
            if (unit != ParameterType.None && double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out var number))
                return CreateTyped(hrid, text, unit, number, AsIsPreferences);
            return new SearchParameterInfo(hrid, unit.Name, text, text, false);
        }

        public static SearchParameterInfo CreateTyped(string hrid, string text, ParameterType unit, double number, DimPreferences dimPreferences)
        {
            return new SearchParameterInfo(hrid, unit.Name, text, dimPreferences.Format(number, unit), true);
        }

        public static SearchParameterInfo CreateDynamic(DXP.IEDM_SearchItem searchItem, int index)
        {
            var name = searchItem.GetDynamicParameterName(index);
            var value = searchItem.GetDynamicParameterValue(index);
            return new SearchParameterInfo(name, DtoFieldType.String.ToString(), value, value, !string.IsNullOrEmpty(name));
        }

        public DXP.TEDM_Parameter ToEDMParameter()
        {
            return new DXP.TEDM_Parameter(Name, Value);
        }
    }
}
