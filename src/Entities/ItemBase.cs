/*
 * Holds the display properties and parameter maps shared by vault items. The base returns the item
 * and revision given to its constructor. Subclasses may override GetItem and GetRevision to build
 * them, and RevisionGuid always goes through GetRevision. Parameters and DynamicParameters are
 * mutable maps whose names compare case-insensitively under the current culture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VaultExplorer.Common.Classes;
using VaultExplorer.Datalayer.Services.ItemsSearch;

namespace VaultExplorer.Datalayer.Entities
{
    public class ItemBase : IItemBase
    {
        public ItemBase(DXP.IULB_Item item, DXP.IULB_ItemRevision itemRevision)
        {
            this.item = item;
            this.itemRevision = itemRevision;
        }

        public string GUID { get; set; }

        public string HRID { get; set; }
      
        public string ItemHRID { get; set; }
      
        public string ItemGUID { get; set; }
      
        public string LifeCycleStateDefinitionGUID { get; set; }
      
        public string FolderGUID { get; set; }
      
        public string Description { get; set; }

        public virtual DXP.IULB_Item GetItem()
        {
            return item;
        }

        public virtual DXP.IULB_ItemRevision GetRevision()
        {
            return itemRevision;
        }

        public IDictionary<string, SearchParameterInfo> Parameters
        {
            get { return parameters; }
        }

        public IDictionary<string, SearchParameterInfo> DynamicParameters
        {
            get { return dynamicParameters; }
        }

        /// <summary>
        /// Builds a new dictionary on every read, so changes to it do not reach either map. On a
        /// name clash Parameters wins: "Value" in Parameters and "value" in DynamicParameters give
        /// only the Parameters entry.
        /// </summary>
        public IDictionary<string, SearchParameterInfo> AllParameters
        {
            get
            {
                var result = new Dictionary<string, SearchParameterInfo>(StringComparer.CurrentCultureIgnoreCase);
                foreach (var parameter in parameters.Concat(dynamicParameters))
                {
                    if (!result.ContainsKey(parameter.Key))
                        result.Add(parameter.Key, parameter.Value);
                }
                return result;
            }
        }
      
        public string ReleaseNotes { get; set; }
      
        public DateTime? ReleaseDate { get; set; }
      
        public string ReleaseDateText { get; set; }
      
        public string ComponentType { get; set; }
      
        public string ContentType { get; set; }
      
        public string Comment { get; set; }
      
        public string ItemName { get; set; }
      
        public int StateIndex { get; set; }
      
        public string StateHtmlColor { get; set; }
      
        public string State { get; set; }
      
        public string Folder { get; set; }
      
        public string ContentTypeGUID { get; set; }
      
        public string ImagePath { get; set; }

        public string RevisionGuid
        {
            // Cached after the first non-null result. A null revision or GUID is not cached, so
            // GetRevision runs again on the next read.
            get { return revisionGuid ?? (revisionGuid = GetRevision()?.GetGUID()); }
        }
        
        private DXP.IULB_Item item;
        private DXP.IULB_ItemRevision itemRevision;
        /// <summary>
        /// Protected so subclasses can reset it when they swap the underlying revision.
        /// </summary>
        protected string revisionGuid;

        private readonly Dictionary<string, SearchParameterInfo> parameters =
            new Dictionary<string, SearchParameterInfo>(StringComparer.CurrentCultureIgnoreCase);

        private readonly Dictionary<string, SearchParameterInfo> dynamicParameters =
            new Dictionary<string, SearchParameterInfo>(StringComparer.CurrentCultureIgnoreCase);
    }
}
