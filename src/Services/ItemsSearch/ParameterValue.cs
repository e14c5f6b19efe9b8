/*
 * A field's text together with its search-service field type. EmptyGuid and EmptyString are shared
 * read-only defaults, and CreateSimple copies the type's name and the text into a parameter.
 */
using System;
using Altium.Sdk.DxpAppServer.Contracts.SearchService.DTO.Search.Enums;

namespace VaultExplorer.Datalayer.Services.ItemsSearch
{
    public class ParameterValue
    {
        public static readonly ParameterValue EmptyGuid = new ParameterValue(Guid.Empty.ToString(), DtoFieldType.Guid);
        public static readonly ParameterValue EmptyString = new ParameterValue(string.Empty, DtoFieldType.String);

        public ParameterValue(string textValue, DtoFieldType fieldType)
        {
            TextValue = textValue;
            FieldType = fieldType;
        }

        public string TextValue { get; }

        public DtoFieldType FieldType { get; }
    }
}
