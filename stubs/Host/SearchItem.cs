// Stand-in for the host CAD program's vault API (DXP): the program is not to be had, so this
// plain replacement lets the data layer run against an in-memory vault.

using System.Collections.Generic;
using System.Linq;

namespace DXP
{
    public class SearchItem : Record, IEDM_SearchItem
    {
        public TEDM_ObjectClass ObjectClass { get; set; }

        public Dictionary<string, string> Parameters { get; set; } = new Dictionary<string, string>();

        public List<TypedParameter> TypedParameters { get; set; } = new List<TypedParameter>();

        public Dictionary<string, string> DynamicParameters { get; set; } = new Dictionary<string, string>();

        public TEDM_ObjectClass GetObjectClass() { return ObjectClass; }

        /// <summary>
        /// A missing parameter reads as an empty string.
        /// </summary>
        public string GetParameter(string name) { return Parameters.TryGetValue(name, out var value) ? value : string.Empty; }
        public int GetParameterCount() { return Parameters.Count; }
        public string GetParameterName(int index) { return Parameters.ElementAt(index).Key; }
        public string GetParameterValue(int index) { return Parameters.ElementAt(index).Value; }
        public int GetTypedParameterCount() { return TypedParameters.Count; }
        public string GetTypedParameterName(int index) { return TypedParameters[index].Name; }
        public int GetTypedParameterTypeId(int index) { return TypedParameters[index].TypeId; }
        public string GetTypedParameterValue(int index) { return TypedParameters[index].Value; }
        public int GetDynamicParameterCount() { return DynamicParameters.Count; }
        public string GetDynamicParameterName(int index) { return DynamicParameters.ElementAt(index).Key; }
        public string GetDynamicParameterValue(int index) { return DynamicParameters.ElementAt(index).Value; }
    }
}
