// Stand-in for the host CAD program's vault API (DXP): the program is not to be had, so this
// plain replacement lets the data layer run against an in-memory vault.

namespace DXP
{
    /// <summary>
    /// One hit of a raw vault search: plain parameters by name or index, typed parameters (name,
    /// type id, value) and dynamic parameters (name, value).
    /// </summary>
    public interface IEDM_SearchItem : IEDM_Record
    {
        TEDM_ObjectClass GetObjectClass();
        string GetParameter(string name);
        int GetParameterCount();
        string GetParameterName(int index);
        string GetParameterValue(int index);
        int GetTypedParameterCount();
        string GetTypedParameterName(int index);
        int GetTypedParameterTypeId(int index);
        string GetTypedParameterValue(int index);
        int GetDynamicParameterCount();
        string GetDynamicParameterName(int index);
        string GetDynamicParameterValue(int index);
    }
}
