/*
 * Wraps a vault search result as an ItemBase and builds vault item and revision objects from it on
 * demand. SetItem attaches a search item and resets cached state. Import then fills the wrapper's
 * properties and its Parameters and DynamicParameters maps from the item's plain, RP_-encoded,
 * typed and dynamic parameters. GetItem and GetRevision run Import when needed and cache the
 * objects they build until the next SetItem. The static helpers copy records, access rights and
 * parameters from the search item and the wrapper onto those vault objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Altium.Sdk.DxpAppServer.Contracts.SearchService.DTO.Search.Enums;
using VaultExplorer.Common.Classes;
using VaultExplorer.Common.Enums;
using VaultExplorer.Common.Managers;
using VaultExplorer.Common.Utils;
using VaultExplorer.Datalayer.Services;
using VaultExplorer.Datalayer.Services.ItemsSearch;

namespace VaultExplorer.Datalayer.Entities
{
    public sealed class ComponentWrapper : ItemBase
    {
        /// <summary>
        /// The base gets no item or revision. GetItem and GetRevision are overridden to build them
        /// from the search item instead.
        /// </summary>
        public ComponentWrapper(DXP.IEDMS_Vault vault, FolderSearchManager folderSearchManager)
            : base(null, null)
        {
            this.vault = vault;
            this.folderSearchManager = folderSearchManager;
        }

        /// <summary>
        /// Allows one wrapper to be reused for another search item. Properties set by
        /// SetComponentPropertyCore, such as Description or ReleaseDate, are not cleared here; they
        /// change only where the new item supplies them.
        /// </summary>
        public void SetItem(DXP.IEDM_SearchItem searchItem)
        {
            ContractsHelper.RequiresNotNullArgument(searchItem, "searchItem");
            this.searchItem = searchItem;
            Parameters.Clear();
            DynamicParameters.Clear();
            GUID = searchItem.GetGUID();
            HRID = searchItem.GetHRID();
            // Seeded before Import. FillComponent overwrites it if the search item has its own
            // HRID parameter, since keys compare case-insensitively.
            Parameters["HRID"] = SearchParameterInfo.CreateSimple("HRID",
                new ParameterValue(HRID, DtoFieldType.String));
            // A new search item makes the parameters, item and revision stale, so the next GetItem
            // or GetRevision imports and builds them again.
            initialized = false;
            item = null;
            itemRevision = null;
            revisionGuid = null;
        }

        /// <summary>
        /// The order decides which value wins when names collide in Parameters: plain parameters
        /// from ImportBaseParameters come first, then decoded RP_ parameters, then typed ones.
        /// Dynamic parameters go to their own map. Nothing is cleared here, so a second Import
        /// overwrites entries but keeps any extras. The optional cache maps encoded RP_ names to
        /// decoded names.
        /// </summary>
        public void Import(IDictionary<string, string> decodedComponentParametersCache = null)
        {
            if (searchItem == null)
                throw new InvalidOperationException("Component is not initialized properly!");
            ImportBaseParameters();
            FillDynamicParameters(this, searchItem);
            FillComponentParameters(this, searchItem, decodedComponentParametersCache);
            FillTypeParameters(this, searchItem);
            initialized = true;
        }

        /// <summary>
        /// Built on the first call and returned unchanged afterwards until SetItem. The item gets
        /// only DynamicParameters.
        /// </summary>
        public override DXP.IULB_Item GetItem()
        {
            if (item == null)
            {
                if (!initialized) Import();
                item = DXP.IEDMS_VaultHelper.CreateItem(vault);
                FillItem(item, this, searchItem);
            }

            return item;
        }

        /// <summary>
        /// Built on the first call and cached until SetItem. The revision gets only Parameters. The
        /// base RevisionGuid property calls this method, so reading RevisionGuid also triggers
        /// Import.
        /// </summary>
        public override DXP.IULB_ItemRevision GetRevision()
        {
            if (itemRevision == null)
            {
                if (!initialized) Import();
                itemRevision = DXP.IEDMS_VaultHelper.CreateItemRevision(vault);
                FillItemRevision(itemRevision, this, searchItem);
            }

            return itemRevision;
        }

        internal static void CopyShareableRecord(DXP.IEDM_ShareableRecord source, DXP.IEDM_ShareableRecord target)
        {
            target.SetCanCreate(source.GetCanCreate());
            target.SetCanDelete(source.GetCanDelete());
            target.SetCanRead(source.GetCanRead());
            target.SetCanUpdate(source.GetCanUpdate());
        }

        /// <summary>
        /// Copies GUID and HRID as well. Callers that need other identifiers must set them after
        /// this call.
        /// </summary>
        internal static void CopyEDMRecord(DXP.IEDM_Record source, DXP.IEDM_Record target)
        {
            target.SetLastModifiedDate(source.GetLastModifiedDate());
            target.SetLastModifiedByName(source.GetLastModifiedByName());
            target.SetLastModifiedByGUID(source.GetLastModifiedByGUID());
            target.SetCreatedDate(source.GetCreatedDate());
            target.SetCreatedByName(source.GetCreatedByName());
            target.SetCreatedByGUID(source.GetCreatedByGUID());
            target.SetGUID(source.GetGUID());
            target.SetHRID(source.GetHRID());
        }

        /// <summary>
        /// A null or empty string leaves the record's rights untouched. An unparsable string
        /// becomes -1, which has every bit set, so all four rights become true.
        /// </summary>
        internal static void EDMCopyAccessRight(string accessRightAsString, DXP.IEDM_ShareableRecord record)
        {
            if (!string.IsNullOrEmpty(accessRightAsString))
            {
                var ar = ParseAccessRights(accessRightAsString);
                record.SetCanRead(ar.HasFlag(AccessRights.Read));
                record.SetCanUpdate(ar.HasFlag(AccessRights.Update));
                record.SetCanCreate(ar.HasFlag(AccessRights.Create));
                record.SetCanDelete(ar.HasFlag(AccessRights.Delete));
            }
        }

        /// <summary>
        /// The same mapping as the overload above, for revisions, which are not passed as
        /// IEDM_ShareableRecord.
        /// </summary>
        internal static void EDMCopyAccessRight(string accessRightAsString, DXP.IULB_ItemRevision record)
        {
            if (!string.IsNullOrEmpty(accessRightAsString))
            {
                var ar = ParseAccessRights(accessRightAsString);
                record.SetCanRead(ar.HasFlag(AccessRights.Read));
                record.SetCanUpdate(ar.HasFlag(AccessRights.Update));
                record.SetCanCreate(ar.HasFlag(AccessRights.Create));
                record.SetCanDelete(ar.HasFlag(AccessRights.Delete));
            }
        }

        /// <summary>
        /// Needs Import to have run, because the lifecycle definition GUID, folder and item
        /// identifiers come from the wrapper's properties. CopyEDMRecord sets the search item's
        /// GUID and HRID, and the two calls after it replace them with the item's own. Reversing
        /// that order would leave the revision's identifiers on the item.
        /// </summary>
        internal static void FillItem(DXP.IULB_Item revisionItem, ComponentWrapper component, DXP.IEDM_SearchItem searchItem)
        {
            revisionItem.SetDescription(component.Description);
            revisionItem.SetFolderGUID(component.FolderGUID);
            revisionItem.SetLifeCycleDefinitionGUID(component.LifeCycleStateDefinitionGUID);
            revisionItem.SetContentTypeGUID(searchItem.GetParameter("ContentTypeGUID"));
            revisionItem.SetRevisionNamingSchemeGUID(searchItem.GetParameter("RevisionNamingSchemeGUID"));
            EDMCopyAccessRight(searchItem.GetParameter("AccessRights"), revisionItem);
            CopyEDMRecord(searchItem, revisionItem);
            revisionItem.SetGUID(component.ItemGUID);
            revisionItem.SetHRID(component.ItemHRID);

            // copy parameters
            foreach (var param in component.DynamicParameters.Values.ToArray())
                revisionItem.AddParameter(param.ToEDMParameter());
        }

        internal static void FillItemRevision(DXP.IULB_ItemRevision revision, ComponentWrapper component, DXP.IEDM_SearchItem searchItem)
        {
            revision.SetRevisionId(searchItem.GetParameter("RevisionId"));
            revision.SetFolderGUID(component.FolderGUID);
            revision.SetAncestorRevisionGUID(searchItem.GetParameter("AncestorRevisionGUID"));
            revision.SetDescription(component.Description);
            revision.SetComment(searchItem.GetParameter("Comment"));
            revision.SetLifeCycleStateGUID(searchItem.GetParameter("LifeCycleStateGUID"));
            revision.SetItemGUID(component.ItemGUID);
            revision.SetItemHRID(component.ItemHRID);
            revision.SetItemDescription(searchItem.GetParameter("ItemDescription"));
            revision.SetSourceVaultGUID(searchItem.GetParameter(Helpers.CParamNameSourceVaultGUID));
            revision.SetSourceGUID(searchItem.GetParameter(Helpers.CParamNameSourceGUID));
            // If the text does not parse, the revision's release date is left unset. Otherwise it
            // is stored as an OLE Automation date number.
            var releaseDate = DateTimeHelper.ParseDelphiLocalDateTime(searchItem.GetParameter("ReleaseDate"));
            if (releaseDate.HasValue)
                revision.SetReleaseDate(releaseDate.Value.ToOADate());
            revision.SetContentTypeGUID(searchItem.GetParameter("ContentTypeGUID"));
            EDMCopyAccessRight(searchItem.GetParameter("AccessRights"), revision);
            CopyEDMRecord(searchItem, revision);

            // copy parameters
            foreach (var param in component.Parameters.Values.ToArray())
                revision.AddParameter(param.ToEDMParameter());
        }

        /// <summary>
        /// Plain parameters are stored in Parameters as strings and also offered to
        /// SetComponentPropertyCore. RP_ parameters are not stored here, because
        /// GetComponentParameters handles them. Their "name:value" text is only used to set wrapper
        /// properties.
        /// </summary>
        internal static void FillComponent(ComponentWrapper component, DXP.IEDM_SearchItem searchItem)
        {
            component.GUID = searchItem.GetGUID();
            component.HRID = searchItem.GetHRID();

            var count = searchItem.GetParameterCount();
            for (var i = 0; i < count; i++)
            {
                var parameterName = searchItem.GetParameterName(i);
                var parameterValue = searchItem.GetParameterValue(i);
                if (!IsComponentParam(parameterName))
                    component.Parameters[parameterName] = SearchParameterInfo.CreateSimple(parameterName,
                        new ParameterValue(parameterValue, DtoFieldType.String));
                else if (!string.IsNullOrWhiteSpace(parameterValue))
                {
                    // The split happens at the first colon. For example, "Comment:a:b" gives name
                    // Comment and value "a:b". With no colon, or a colon as the last character,
                    // the name stays RP_n and the switch matches nothing.
                    var colonInd = parameterValue.IndexOf(":", StringComparison.OrdinalIgnoreCase);
                    if (-1 < colonInd && colonInd < parameterValue.Length - 1)
                    {
                        parameterName = parameterValue.Substring(0, colonInd);
                        parameterValue = parameterValue.Substring(colonInd + 1);
                    }
                }

                // Runs for every parameter, so a plain parameter named Description sets the
                // property directly.
                SetComponentPropertyCore(component, parameterName, parameterValue);
            }
        }

        /// <summary>
        /// Overwrites plain parameters of the same decoded name.
        /// </summary>
        internal static void FillComponentParameters(ComponentWrapper component, DXP.IEDM_SearchItem searchItem, IDictionary<string, string> decodedComponentParametersCache = null)
        {
            var componentParameters = GetComponentParameters(searchItem, decodedComponentParametersCache);
            foreach (var param in componentParameters)
            {
                component.Parameters[param.Name] = param;
            }
        }

        /// <summary>
        /// Runs last in Import, so a valid typed parameter replaces any plain or RP_ value of the
        /// same name. Invalid ones are dropped.
        /// </summary>
        internal static void FillTypeParameters(ComponentWrapper component, DXP.IEDM_SearchItem searchItem)
        {
            var count = searchItem.GetTypedParameterCount();
            for (var typeIndex = 0; typeIndex < count; typeIndex++)
            {
                var param = SearchParameterInfo.CreateTyped(searchItem, typeIndex);
                if (param.IsTypedValid)
                    component.Parameters[param.Name] = param;
            }
        }

        /// <summary>
        /// Only valid entries are kept. A later index with the same name replaces an earlier one.
        /// </summary>
        internal static void FillDynamicParameters(ComponentWrapper component, DXP.IEDM_SearchItem searchItem)
        {
            var count = searchItem.GetDynamicParameterCount();
            for (var dynamicIndex = 0; dynamicIndex < count; dynamicIndex++)
            {
                var param = SearchParameterInfo.CreateDynamic(searchItem, dynamicIndex);
                if (param.IsTypedValid)
                    component.DynamicParameters[param.Name] = param;
            }
        }

        /// <summary>
        /// Reads RP_0 up to RP_(n-1), where n is RP_COUNT. A missing or non-numeric RP_COUNT gives
        /// n = 0 and an empty list. Gaps and malformed entries are skipped.
        /// </summary>
        internal static IEnumerable<SearchParameterInfo> GetComponentParameters(DXP.IEDM_SearchItem searchItem, IDictionary<string, string> decodedComponentParametersCache = null)
        {
            var parameterCount = 0;
            int.TryParse(searchItem.GetParameter("RP_COUNT"), out parameterCount);
            var list = new List<SearchParameterInfo>(parameterCount);
            for (var i = 0; i < parameterCount; i++)
            {
                var para = searchItem.GetParameter("RP_" + i);
                if (string.IsNullOrWhiteSpace(para))
                    continue;

                // Empty pieces are dropped before the length check. So "Value:10k" and
                // "Value::10k" both give Value and 10k, while "Value:" (one piece) and "a:b:c"
                // (three pieces) are skipped.
                var parameterPair = para.Split(colonSplitter, StringSplitOptions.RemoveEmptyEntries);
                if (parameterPair.Length != 2)
                    continue;
                
                var paramName = parameterPair[0].Trim();
                var paramValue = parameterPair[1].Trim();
                if (string.IsNullOrEmpty(paramName) || string.IsNullOrEmpty(paramValue))
                    continue;
                string paramNameDecoded;
                // A name found in the cache is used as is. Otherwise it is decoded here.
                if (decodedComponentParametersCache == null || !decodedComponentParametersCache.TryGetValue(paramName, out paramNameDecoded))
                    paramNameDecoded = paramName.DecodeVaultParameterName();

                list.Add(SearchParameterInfo.CreateSimple(
                    paramNameDecoded,
                    new ParameterValue(paramValue, DtoFieldType.String)));
            }

            return list;
        }

        /// <summary>
        /// Case-sensitive prefix test. It also matches RP_COUNT, whose numeric value has no colon
        /// and so sets no property in FillComponent.
        /// </summary>
        internal static bool IsComponentParam(string name)
        {
            return !string.IsNullOrWhiteSpace(name) && name.StartsWith("RP_");
        }

        /// <summary>
        /// A valid number is cast directly to flags, so "15" becomes (AccessRights)15. Anything
        /// else gives -1, which has every flag set.
        /// </summary>
        internal static AccessRights ParseAccessRights(string s)
        {
            int rights;
            if (!int.TryParse(s, out rights))
                return (AccessRights)(-1);
            return (AccessRights)rights;
        }

        /// <summary>
        /// Names must match exactly, including case, after trimming. Names not listed are ignored.
        /// </summary>
        private static void SetComponentPropertyCore(ComponentWrapper component, string parameterName, string parameterValue)
        {
            parameterName = parameterName?.Trim();
            parameterValue = parameterValue?.Trim();

            switch (parameterName)
            {
                case "ItemGUID":
                    component.ItemGUID = parameterValue;
                    // The search item's GUID is replaced by the item GUID only when the object
                    // class is OC_None.
                    if (component.searchItem.GetObjectClass() == DXP.TEDM_ObjectClass.OC_None)
                        component.GUID = parameterValue;
                    break;
                case "ItemHRID":
                    component.ItemHRID = parameterValue;
                    component.HRID = parameterValue;
                    component.ItemName = parameterValue;
                    break;
                case "Description":
                    component.Description = parameterValue;
                    break;
                case "Comment":
                    component.Comment = parameterValue;
                    break;
                case "FolderGUID":
                    component.FolderGUID = parameterValue;
                    break;
                case "ContentType":
                    component.ContentType = parameterValue;
                    break;
                case "ContentTypeGUID":
                    component.ContentTypeGUID = parameterValue;
                    component.ImagePath = DXP.GlobalVars.EDesignData.Get32x32ImagefileNameFromContentTypeGUID(parameterValue);
                    break;
                case "ComponentType":
                    // Removes every trailing backslash, so "Resistors\\" becomes "Resistors".
                    component.ComponentType = parameterValue?.TrimEnd('\\');
                    break;
                case "ReleaseDate":
                    component.ReleaseDateText = parameterValue;
                    // The text is always stored. It is parsed only when no date is set yet, so a
                    // valid ReleaseDateNum wins whichever of the two comes first.
                    if (!component.ReleaseDate.HasValue || component.ReleaseDate.Value == default(DateTime))
                        component.ReleaseDate = DateTimeHelper.ParseDelphiLocalDateTime(parameterValue);
                    break;
                case "ReleaseDateNum":
                    // An unparsable or non-positive value leaves the existing date untouched.
                    var releaseDate = TryConvertFromOADateString(parameterValue);
                    if (!releaseDate.HasValue)
                        break;
                    component.ReleaseDate = releaseDate;
                    break;
                case "ReleaseNote":
                    component.ReleaseNotes = parameterValue;
                    break;
            }
        }

        private static DateTime? TryConvertFromOADateString(string value)
        {
            if (value == null)
                return null;
            // Accepts a comma decimal separator: "45123,5" becomes 45123.5. The fraction is the
            // time of day, so .5 is noon.
            value = value.Replace(",", ".");
            double oaDate;
            if (double.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out oaDate))
                if (oaDate > 0)
                    return DateTime.FromOADate(oaDate);
            return null;
        }

        /// <summary>
        /// A null state clears only the field. State, its colour, its index and the State parameter
        /// keep any earlier values.
        /// </summary>
        private void SetLifeCycleState(DXP.IULB_LifeCycleState value)
        {
            lifeCycleState = value;
            if (value != null)
            {
                State = value.GetHRID();
                StateHtmlColor = value.GetTextColor().GetRevisionStateTrueHtmlColor();
                StateIndex = value.GetIndex();
                Parameters["State"] = SearchParameterInfo.CreateSimple("State",
                    new ParameterValue(State, DtoFieldType.String));
            }
        }

        /// <summary>
        /// FillComponent must run first, because the folder lookup needs the FolderGUID it sets.
        /// LifeCycleStateDefinitionGUID is null when no state is found for the GUID.
        /// </summary>
        private void ImportBaseParameters()
        {
            FillComponent(this, searchItem);
            Folder = folderSearchManager.GetFolderPathByGUID(FolderGUID);
            var lifeCycleStateGUID = searchItem.GetParameter("LifeCycleStateGUID");
            SetLifeCycleState(DXP.IEDMS_VaultHelper.LifeCycleStateByGUID(vault, lifeCycleStateGUID));
            LifeCycleStateDefinitionGUID = lifeCycleState?.GetDefinitionGUID();
        }

        private static readonly char[] colonSplitter = {':'};

        private readonly FolderSearchManager folderSearchManager;

        private readonly DXP.IEDMS_Vault vault;
        /// <summary>
        /// Null until SetItem. Import throws while it is null.
        /// </summary>
        private DXP.IEDM_SearchItem searchItem;

        private DXP.IULB_ItemRevision itemRevision;
        private DXP.IULB_Item item;

        private DXP.IULB_LifeCycleState lifeCycleState;

        /// <summary>
        /// Set by Import and cleared by SetItem. It makes GetItem and GetRevision import only once
        /// per search item.
        /// </summary>
        private bool initialized;
    }
}
