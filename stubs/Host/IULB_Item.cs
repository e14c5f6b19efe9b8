// Stand-in for the host CAD program's vault API (DXP): the program is not to be had, so this
// plain replacement lets the data layer run against an in-memory vault.

namespace DXP
{
    public interface IULB_Item : IEDM_ShareableRecord
    {
        void SetDescription(string value);
        void SetFolderGUID(string value);
        void SetLifeCycleDefinitionGUID(string value);
        void SetContentTypeGUID(string value);
        void SetRevisionNamingSchemeGUID(string value);
        void AddParameter(TEDM_Parameter parameter);
        int GetParameterCount();
    }
}
