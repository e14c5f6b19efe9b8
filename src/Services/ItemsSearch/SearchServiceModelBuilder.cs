/*
 * Turns one search-service result document into an ItemBase wrapper, with a fresh vault item and
 * item revision attached to it. Build decodes each field name and classifies it as typed, text or
 * dynamic, then renames it to the descriptor's Hrid and gathers a name-to-value map. Typed values
 * that have a unit are also stored in the wrapper's Parameters, and dynamic values in its
 * DynamicParameters. The map then feeds the wrapper's own fields, its life-cycle state, the item
 * and the revision, in that order. The two private dictionaries are memo caches that live as long
 * as the instance. The caller owns fullParameterNamesCache and keeps it across calls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using Altium.Data.Dimensional;
using Altium.Sdk.DxpAppServer;
using Altium.Sdk.DxpAppServer.Contracts.SearchService.DTO.Search.Response;
using DXP;
using VaultExplorer.Common.Enums;
using VaultExplorer.Common.Managers;
using VaultExplorer.Common.Utils;
using VaultExplorer.Datalayer.Cache;
using VaultExplorer.Datalayer.Entities;

namespace VaultExplorer.Datalayer.Services.ItemsSearch
{
    /// <summary>
    /// Exported through MEF composition under the ISearchServiceModelBuilder contract.
    /// </summary>
    [Export(typeof(ISearchServiceModelBuilder))]
    internal class SearchServiceModelBuilder : ISearchServiceModelBuilder
    {
        /// <summary>
        /// Built once in the constructor, with automatic unit selection switched on for each unit
        /// preference, and passed to every typed SearchParameterInfo.
        /// </summary>
        private readonly DimPreferences dimPreferences;

        /// <summary>
        /// Maps a raw encoded field name to its decoded name so each distinct raw name is decoded
        /// once per instance; entries are only added, never removed.
        /// </summary>
        private readonly Dictionary<string, string> decodedParameterNames = new Dictionary<string, string>();
        /// <summary>
        /// Memoises ParameterDescriptorFactory results by decoded name across Build calls.
        /// </summary>
        private readonly Dictionary<string, ParameterDescriptor> parameterDescriptorsByName = new Dictionary<string, ParameterDescriptor>();

        public SearchServiceModelBuilder()
        {
            dimPreferences = DimPreferences.CreateAsIsUnitAutoPrecisionPreferences();

            foreach (var unitPreferences in dimPreferences.UnitPreferences)
            {
                unitPreferences.AutoUnitSelection = true;
            }
        }

        /// <summary>
        /// Returns null when the document has no fields. Otherwise the returned wrapper already
        /// holds the populated item and revision.
        /// </summary>
        public ItemBase Build(IEDMS_Vault vault, DtoScoredDocument searchServiceDocument, IList<string> ignoredParameters, IDictionary<string, string> fullParameterNamesCache)
        {
            var folderManager = new FolderSearchManager(vault);

            var item = vault.CreateItem();
            var itemRevision = vault.CreateItemRevision();

            if (searchServiceDocument.Fields == null || searchServiceDocument.Fields.Length == 0)
            {
                return null;
            }

            var wrapper = new ItemBase(item, itemRevision);

            var parametersMap = new Dictionary<string, ParameterValue>(searchServiceDocument.Fields.Length);

            foreach (var parameter in searchServiceDocument.Fields)
            {
                // The decode result is cached, so a repeated raw name costs one dictionary lookup.
                var parameterName = decodedParameterNames.GetOrAdd(parameter.Name, x => VaultServiceRuleDecoder.DecodeVaultParamName(parameter.Name));
                var parameterValue = parameter.Value;

                // Only the first field with a given decoded name is processed; later duplicates
                // are skipped entirely, including the fullParameterNamesCache update.
                if (!parametersMap.ContainsKey(parameterName))
                {
                    if (parameterName == "Id")
                    {
                        // Drops the first two characters of the Id value, so "ab12" becomes "12";
                        // Substring throws if the value has fewer than two characters.
                        parameterValue = parameterValue.Substring(2);
                    }

                    var parameterDescriptor = GetParameterDescriptor(parameterName);

                    // A null descriptor (a name matching no rule) hits no case and keeps its
                    // decoded name.
                    switch (parameterDescriptor?.ParameterKind)
                    {
                        case ParameterKind.Text:
                            parameterName = parameterDescriptor.Hrid;
                            break;

                        case ParameterKind.Typed:
                            // Only unit-bearing values that parse as invariant doubles get a typed
                            // entry. Others reach wrapper.Parameters later as simple entries,
                            // because FillComponentWrapperParameters adds only keys not already
                            // present.
                            if (parameterDescriptor.Unit != null && parameterDescriptor.Unit != ParameterType.None)
                            {
                                // NumberStyles.Any accepts a leading sign, exponents and thousands
                                // separators, so "1,000.5" parses as 1000.5.
                                if (double.TryParse(parameterValue, NumberStyles.Any, CultureInfo.InvariantCulture, out var numericalValue))
                                {
                                    var parameterInfo = SearchParameterInfo.CreateTyped(parameterDescriptor.Hrid, parameterValue, parameterDescriptor.Unit, numericalValue, dimPreferences);
                                    wrapper.Parameters[parameterDescriptor.Hrid] = parameterInfo;
                                }
                            }

                            parameterName = parameterDescriptor.Hrid;
                            break;

                        case ParameterKind.Dynamic:
                            // Built from the raw field value, not the possibly trimmed
                            // parameterValue.
                            var dynamicParameterInfo = SearchParameterInfo.CreateSimple(parameterDescriptor.Hrid, new ParameterValue(parameter.Value, parameter.FieldType));
                            wrapper.DynamicParameters[parameterDescriptor.Hrid] = dynamicParameterInfo;

                            parameterName = parameterDescriptor.Hrid;
                            break;
                    }

                    // The Hrid rename can collide with a key already in the map; a typed value
                    // then replaces the earlier entry, while any other kind keeps the first one.
                    if (!parametersMap.ContainsKey(parameterName))
                    {
                        parametersMap.Add(parameterName, new ParameterValue(parameterValue, parameter.FieldType));
                    }
                    else
                    {
                        if (parameterDescriptor?.ParameterKind == ParameterKind.Typed)
                        {
                            parametersMap[parameterName] = new ParameterValue(parameterValue, parameter.FieldType);
                        }
                    }

                    // Records the raw encoded name under the final name the first time that final
                    // name appears.
                    if (!fullParameterNamesCache.ContainsKey(parameterName))
                    {
                        fullParameterNamesCache.Add(parameterName, parameter.Name);
                    }
                }
            }

            // A missing key yields null rather than throwing.
            wrapper.ItemHRID = parametersMap.TryGetValue("HRID", value: null)?.TextValue;
            wrapper.ItemGUID = parametersMap.TryGetValue("Id", value: null)?.TextValue;

            // These start equal to the item values; RP_ component parameters can overwrite them
            // later in SetComponentPropertyImpl.
            wrapper.HRID = wrapper.ItemHRID;
            wrapper.GUID = wrapper.ItemGUID;

            // Must run before FillItemRevision, which copies wrapper.Parameters into the revision,
            // including the simple entries added here.
            FillComponentWrapperParameters(folderManager, wrapper, parametersMap);

            // Must run before FillComponentItem, which reads wrapper.LifeCycleStateDefinitionGUID
            // set here.
            FillLifeCycleState(vault, wrapper, parametersMap);

            FillComponentItem(item, wrapper, parametersMap, ignoredParameters);
            FillItemRevision(itemRevision, wrapper, parametersMap, ignoredParameters);

            return wrapper;
        }

        private ParameterDescriptor GetParameterDescriptor(string paramName)
        {
            return parameterDescriptorsByName.GetOrAdd(paramName, ParameterDescriptorFactory);
        }

        /// <summary>
        /// Rules are tried in a fixed order (typed, then text, then dynamic), so a name matching
        /// several rules is classified by the first. Returns null when none match.
        /// </summary>
        private ParameterDescriptor ParameterDescriptorFactory(string paramName)
        {
            if (VaultServiceRuleDecoder.IsTyped(paramName, out var parameterHrid, out var parameterTypeId))
            {
                var parameterType = VaultServiceRuleDecoder.DecodeUnitByParameterTypeId(parameterTypeId);
                return new ParameterDescriptor(parameterHrid, ParameterKind.Typed, parameterType);
            }

            if (VaultServiceRuleDecoder.IsText(paramName, out parameterHrid))
            {
                return new ParameterDescriptor(parameterHrid, ParameterKind.Text, null);
            }

            if (VaultServiceRuleDecoder.IsDynamic(paramName, out parameterHrid))
            {
                return new ParameterDescriptor(parameterHrid, ParameterKind.Dynamic, null);
            }

            return null;
        }

        private void FillLifeCycleState(IEDMS_Vault vault, ItemBase wrapper, Dictionary<string, ParameterValue> parameters)
        {
            // A missing key falls back to the EmptyGuid sentinel, so a missing or empty state
            // takes the same early return.
            var lifeCycleStateGuid = parameters.TryGetValue("LifeCycleStateGUID", ParameterValue.EmptyGuid).TextValue;
            if (string.Equals(lifeCycleStateGuid, ParameterValue.EmptyGuid.TextValue))
            {
                return;
            }

            // Checks the life-cycle cache before asking the vault. If both return null, the
            // wrapper's state fields are left unchanged.
            var lifeCycleState = LifeCyclesCache.Get(vault, lifeCycleStateGuid) ?? vault.LifeCycleStateByGUID(lifeCycleStateGuid);
            if (lifeCycleState != null)
            {
                wrapper.State = lifeCycleState.GetHRID();
                wrapper.StateHtmlColor = PaintHelper.GetRevisionStateTrueHtmlColor(lifeCycleState.GetTextColor());
                wrapper.StateIndex = lifeCycleState.GetIndex();
                wrapper.LifeCycleStateDefinitionGUID = lifeCycleState.GetDefinitionGUID();
            }
        }

        private void FillComponentWrapperParameters(FolderSearchManager folderManager, ItemBase wrapper, Dictionary<string, ParameterValue> parameters)
        {
            // Folder takes priority over FolderFullPath. The FolderGUID lookup below runs only
            // when neither produced a non-empty path.
            if (parameters.ContainsKey("Folder"))
            {
                wrapper.Folder = parameters.TryGetValue("Folder", value: null)?.TextValue;
            }
            else
            {
                if (parameters.ContainsKey("FolderFullPath"))
                {
                    wrapper.Folder = parameters.TryGetValue("FolderFullPath", value: null)?.TextValue;
                }
            }

            if (string.IsNullOrEmpty(wrapper.Folder) && parameters.ContainsKey("FolderGUID"))
            {
                wrapper.Folder = folderManager.GetFolderPathByGUID(parameters.TryGetValue("FolderGUID", ParameterValue.EmptyGuid).TextValue);
            }

            // Plain names become simple parameters and are also offered to
            // SetComponentPropertyImpl under their own name. RP_ names instead carry the target
            // property inside the value, split at the first colon.
            foreach (var parameter in parameters)
            {
                var parameterName = parameter.Key;
                var parameterValue = parameter.Value.TextValue;

                if (!IsComponentParam(parameterName))
                {
                    if (!wrapper.Parameters.ContainsKey(parameterName))
                    {
                        wrapper.Parameters[parameterName] = SearchParameterInfo.CreateSimple(parameterName, parameter.Value);
                    }
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(parameterValue))
                    {
                        // "RP_x" = "Description: Resistor" splits into name "Description" and
                        // value " Resistor", later trimmed. With no colon, or a colon only at the
                        // end, the name stays "RP_x", matches no property and is ignored.
                        var index = parameterValue.IndexOf(":", StringComparison.OrdinalIgnoreCase);
                        if (index > -1 && index < parameterValue.Length - 1)
                        {
                            parameterName = parameterValue.Substring(0, index);
                            parameterValue = parameterValue.Substring(index + 1);
                        }
                    }
                }

                SetComponentPropertyImpl(wrapper, parameterName, parameterValue);
            }
        }

        private void SetComponentPropertyImpl(ItemBase wrapper, string parameterName, string parameterValue)
        {
            // Trimming lets padded names and values such as " HRID " still match a case.
            parameterName = parameterName?.Trim();
            parameterValue = parameterValue?.Trim();

            switch (parameterName)
            {
                // An RP_ override of ItemGUID also replaces GUID, keeping the two in step.
                case "ItemGUID":
                    wrapper.ItemGUID = parameterValue;
                    wrapper.GUID = parameterValue;
                    break;

                case "ItemHRID":
                    wrapper.ItemHRID = parameterValue;
                    wrapper.ItemName = parameterValue;
                    break;

                case "HRID":
                    wrapper.HRID = parameterValue;
                    break;

                case "Description":
                    wrapper.Description = parameterValue;
                    break;

                case "Comment":
                    wrapper.Comment = parameterValue;
                    break;

                case "FolderGUID":
                    wrapper.FolderGUID = parameterValue;
                    break;

                case "ContentType":
                    wrapper.ContentType = parameterValue;
                    break;

                case "ContentTypeGUID":
                    wrapper.ContentTypeGUID = parameterValue;
                    wrapper.ImagePath = GlobalVars.EDesignData.Get32x32ImagefileNameFromContentTypeGUID(parameterValue);
                    break;

                case "ComponentType":
                    wrapper.ComponentType = parameterValue?.TrimEnd('\\');
                    break;

                case "ReleaseDate":
                    wrapper.ReleaseDateText = parameterValue;
                    // The text form is parsed only when no date is set yet. A valid ReleaseDateNum
                    // always overwrites, so it wins whichever of the two the map yields first.
                    if (!wrapper.ReleaseDate.HasValue || wrapper.ReleaseDate.Value == default(DateTime))
                    {
                        wrapper.ReleaseDate = parameterValue.ParseDelphiLocalDateTime();
                    }

                    break;

                case "ReleaseDateNum":
                    // An unparseable or non-positive number leaves any existing ReleaseDate
                    // untouched.
                    var converted = TryConvertFromOaDateString(parameterValue);
                    if (!converted.HasValue)
                    {
                        break;
                    }

                    wrapper.ReleaseDate = converted;
                    break;

                case "ReleaseNote":
                    wrapper.ReleaseNotes = parameterValue;
                    break;
            }
        }

        /// <summary>
        /// Accepts comma decimals: "45000,5" becomes "45000.5", and FromOADate maps the .5 fraction
        /// to noon. Null, unparseable, zero or negative input returns null.
        /// </summary>
        private DateTime? TryConvertFromOaDateString(string value)
        {
            if (value == null)
            {
                return null;
            }

            value = value.Replace(",", ".");

            if (double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out var dateNum) && dateNum > 0)
            {
                return DateTime.FromOADate(dateNum);
            }

            return null;
        }

        private bool IsComponentParam(string parameterName)
        {
            // Only names with the RP_ prefix carry a "property:value" pair in their value.
            return !string.IsNullOrWhiteSpace(parameterName) && parameterName.StartsWith("RP_");
        }

        private void FillItemRevision(IULB_ItemRevision itemRevision, ItemBase wrapper, Dictionary<string, ParameterValue> parametersMap, IList<string> ignoredParameters)
        {
            // Absent keys fall back to the EmptyGuid or EmptyString sentinels, so every setter is
            // always called.
            itemRevision.SetRevisionId(parametersMap.TryGetValue("RevisionId", ParameterValue.EmptyGuid).TextValue);
            itemRevision.SetFolderGUID(parametersMap.TryGetValue("FolderGUID", ParameterValue.EmptyGuid).TextValue);
            itemRevision.SetAncestorRevisionGUID(parametersMap.TryGetValue("AncestorRevisionGUID", ParameterValue.EmptyGuid).TextValue);
            itemRevision.SetDescription(parametersMap.TryGetValue("Description", ParameterValue.EmptyString).TextValue);
            itemRevision.SetComment(parametersMap.TryGetValue("Comment", ParameterValue.EmptyString).TextValue);
            itemRevision.SetLifeCycleStateGUID(parametersMap.TryGetValue("LifeCycleStateGUID", ParameterValue.EmptyGuid).TextValue);
            itemRevision.SetItemGUID(parametersMap.TryGetValue("ItemGUID", ParameterValue.EmptyGuid).TextValue);
            itemRevision.SetItemHRID(parametersMap.TryGetValue("ItemHRID", ParameterValue.EmptyString).TextValue);
            itemRevision.SetItemDescription(parametersMap.TryGetValue("ItemDescription", ParameterValue.EmptyString).TextValue);
            itemRevision.SetSourceVaultGUID(parametersMap.TryGetValue("SourceVaultGUID", ParameterValue.EmptyGuid).TextValue);
            itemRevision.SetSourceGUID(parametersMap.TryGetValue("SourceGUID", ParameterValue.EmptyGuid).TextValue);

            // Unlike SetComponentPropertyImpl, ReleaseDate is read here as a plain OA date number.
            // NumberStyles.Number allows no exponent, and text that is not numeric leaves the
            // revision's release date unset.
            if (parametersMap.TryGetValue("ReleaseDate", null)?.TextValue is string releaseDateValue
                && double.TryParse(releaseDateValue, NumberStyles.Number, CultureInfo.InvariantCulture, out var releaseDateOaDate))
            {
                itemRevision.SetReleaseDate(releaseDateOaDate);
            }

            itemRevision.SetContentTypeGUID(parametersMap.TryGetValue("ContentTypeGUID", ParameterValue.EmptyString).TextValue);

            SetAccessRights(itemRevision, parametersMap);
            // Sets GUID from "Id" and HRID from "HRID" on the revision.
            SetEdmRecordData(itemRevision, parametersMap);

            // set parameters data
            foreach (var parameter in wrapper.Parameters)
            {
                // Keys are Hrids or decoded names, so ignoredParameters must use those forms.
                if (ignoredParameters.Contains(parameter.Key))
                {
                    continue;
                }

                itemRevision.AddParameter(parameter.Value.ToEDMParameter());
            }
        }

        private void FillComponentItem(IULB_Item item, ItemBase wrapper, Dictionary<string, ParameterValue> parametersMap, IList<string> ignoredParameters)
        {
            SetAccessRights(item, parametersMap);

            item.SetDescription(parametersMap.TryGetValue("Description", ParameterValue.EmptyString).TextValue);
            item.SetFolderGUID(parametersMap.TryGetValue("FolderGUID", ParameterValue.EmptyGuid).TextValue);

            // Stays at the wrapper's prior value when no life-cycle state was resolved.
            item.SetLifeCycleDefinitionGUID(wrapper.LifeCycleStateDefinitionGUID);
            item.SetContentTypeGUID(parametersMap.TryGetValue("ContentTypeGUID", ParameterValue.EmptyGuid).TextValue);
            item.SetRevisionNamingSchemeGUID(parametersMap.TryGetValue("NamingSchemeGuid", ParameterValue.EmptyGuid).TextValue);

            // This writes GUID and HRID from "Id" and "HRID"; the two lines after it must follow
            // it so the item carries ItemGUID and ItemHRID instead.
            SetEdmRecordData(item, parametersMap);

            item.SetGUID(parametersMap.TryGetValue("ItemGUID", ParameterValue.EmptyGuid).TextValue);
            item.SetHRID(parametersMap.TryGetValue("ItemHRID", ParameterValue.EmptyString).TextValue);

            // The item receives only dynamic parameters; all other parameters go to the revision.
            foreach (var parameter in wrapper.DynamicParameters)
            {
                if (ignoredParameters.Contains(parameter.Key))
                {
                    continue;
                }

                item.AddParameter(parameter.Value.ToEDMParameter());
            }
        }

        private void SetEdmRecordData(IEDM_Record item, Dictionary<string, ParameterValue> parametersMap)
        {
            item.SetLastModifiedByName(parametersMap.TryGetValue("ModifiedBy", ParameterValue.EmptyString).TextValue);
            // Dates arrive as Delphi local date text and are stored as OA doubles; text that fails
            // to parse leaves the date unset.
            if (parametersMap.ContainsKey("Updated"))
            {
                var converted = parametersMap["Updated"].TextValue.ParseDelphiLocalDateTime();
                if (converted.HasValue)
                {
                    item.SetLastModifiedDate(converted.Value.ToOADate());
                }
            }

            if (parametersMap.ContainsKey("CreatedAt"))
            {
                var converted = parametersMap["CreatedAt"].TextValue.ParseDelphiLocalDateTime();
                if (converted.HasValue)
                {
                    item.SetCreatedDate(converted.Value.ToOADate());
                }
            }

            item.SetCreatedByName(parametersMap.TryGetValue("CreatedBy", ParameterValue.EmptyString).TextValue);
            item.SetCreatedByGUID(parametersMap.TryGetValue("CreatedByGUID", ParameterValue.EmptyGuid).TextValue);
            item.SetGUID(parametersMap.TryGetValue("Id", ParameterValue.EmptyGuid).TextValue);
            item.SetHRID(parametersMap.TryGetValue("HRID", ParameterValue.EmptyString).TextValue);
        }

        private void SetAccessRights(IULB_ItemRevision revisionItem, Dictionary<string, ParameterValue> parametersMap)
        {
            // With no AccessRights field, all four rights are granted.
            if (parametersMap.ContainsKey("AccessRights"))
            {
                var accessRights = ParseAccessRights(parametersMap["AccessRights"].TextValue);

                revisionItem.SetCanRead(accessRights.HasFlag(AccessRights.Read));
                revisionItem.SetCanUpdate(accessRights.HasFlag(AccessRights.Update));
                revisionItem.SetCanCreate(accessRights.HasFlag(AccessRights.Create));
                revisionItem.SetCanDelete(accessRights.HasFlag(AccessRights.Delete));
            }
            else
            {
                revisionItem.SetCanRead(true);
                revisionItem.SetCanUpdate(true);
                revisionItem.SetCanCreate(true);
                revisionItem.SetCanDelete(true);
            }
        }

        /// <summary>
        /// Same logic as the overload above, for shareable records such as the item.
        /// </summary>
        private void SetAccessRights(IEDM_ShareableRecord revisionItem, Dictionary<string, ParameterValue> parametersMap)
        {
            if (parametersMap.ContainsKey("AccessRights"))
            {
                var accessRights = ParseAccessRights(parametersMap["AccessRights"].TextValue);

                revisionItem.SetCanRead(accessRights.HasFlag(AccessRights.Read));
                revisionItem.SetCanUpdate(accessRights.HasFlag(AccessRights.Update));
                revisionItem.SetCanCreate(accessRights.HasFlag(AccessRights.Create));
                revisionItem.SetCanDelete(accessRights.HasFlag(AccessRights.Delete));
            }
            else
            {
                revisionItem.SetCanRead(true);
                revisionItem.SetCanUpdate(true);
                revisionItem.SetCanCreate(true);
                revisionItem.SetCanDelete(true);
            }
        }

        /// <summary>
        /// Text that fails to parse becomes -1, which has every bit set. HasFlag is then true for
        /// each right, so all four are granted.
        /// </summary>
        private AccessRights ParseAccessRights(string s)
        {
            if (!int.TryParse(s, out var intValue))
            {
                return (AccessRights)(-1);
            }

            return (AccessRights)intValue;
        }
    }
}
