/*
 * Keeps one search request's results: loaded items, revisions, total count and the display types
 * of parameters seen so far. UpdateParameterTypes and UpdateRevisions merge new data into the
 * existing collections rather than replacing them. Whether retrieval is in progress depends on
 * both a flag and the request's cancellation.
 */
using System.Collections.Generic;
using System.Linq;
using VaultExplorer.Common.Utils;
using VaultExplorer.Datalayer.Services.ItemsSearch;

namespace VaultExplorer.Datalayer.Entities
{
    public class SearchServiceSearchState
    {
        /// <summary>
        /// Volatile, so a value written on one thread is seen by reads on others.
        /// </summary>
        private volatile bool isRetrievingData;

        public List<ItemBase> Revisions { get; set; } = new List<ItemBase>();

        public SearchServiceSearchState(VaultSearchRequest request, int totalAmount)
        {
            Request = request;
            TotalAmount = totalAmount;

            Items = new List<ItemBase>();
            ParameterTypes = new Dictionary<string, string>();
        }

        public VaultSearchRequest Request { get; }
        
        public IList<ItemBase> Items { get; set; }

        public IDictionary<string, string> ParameterTypes { get; set; }
        
        public IDictionary<string, string> FullParameterNamesCache { get; set; }
        
        public int LoadedCount
        {
            // A null Items list counts as zero.
            get { return Items?.Count ?? 0; }
        }

        public int TotalAmount { get; }

        public bool IsRetrievingData
        {
            // Reads false once cancellation is requested, even while the flag is still true.
            get { return isRetrievingData && !Request.Cancellation.IsCancellationRequested; }
            set { isRetrievingData = value; }
        }

        public bool LastRequestCancelled { get; internal set; }

        /// <summary>
        /// Only adds entries. The first type seen for a name wins, and hidden or ignored names are
        /// skipped. Names are looked up exactly as the items report them.
        /// </summary>
        public void UpdateParameterTypes()
        {
            if (Items != null)
            {
                var ignoredParameters = Request.IgnoredParameters ?? new List<string>();
                var allParameters = Items.SelectMany(x => x.AllParameters);
                foreach (var parameter in allParameters)
                {
                    if (VaultServiceRuleDecoder.IsDisplayed(parameter.Key)
                        && !ParameterTypes.ContainsKey(parameter.Key)
                        && !ignoredParameters.Contains(parameter.Key))
                    {
                        ParameterTypes.Add(parameter.Key, parameter.Value.Type);
                    }
                }
            }
        }

        /// <summary>
        /// Each incoming revision replaces an existing one with the same RevisionGuid, or is
        /// appended. Matching uses the snapshot, so two incoming revisions with the same GUID are
        /// both kept.
        /// </summary>
        public void UpdateRevisions(List<ItemBase> revisions)
        {
            var oldRevisions = Revisions.ToList(); // copy the revisions to avoid endless cycle
            
            foreach (var revision in revisions)
            {
                var oldRevision = oldRevisions.FirstOrDefault(x => revision.RevisionGuid == x.RevisionGuid);
                if (oldRevision != null)
                {
                    Revisions.Remove(oldRevision);
                }

                Revisions.Add(revision);
            }
        }
    }
}
