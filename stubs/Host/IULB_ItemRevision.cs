// Stand-in for the host CAD program's vault API (DXP): the program is not to be had, so this
// plain replacement lets the data layer run against an in-memory vault.

namespace DXP
{
    public interface IULB_ItemRevision : IEDM_Record
    {
        void SetRevisionId(string value);
        void SetFolderGUID(string value);
        void SetAncestorRevisionGUID(string value);
        void SetDescription(string value);
        void SetComment(string value);
        void SetLifeCycleStateGUID(string value);
        void SetItemGUID(string value);
        void SetItemHRID(string value);
        void SetItemDescription(string value);
        void SetSourceVaultGUID(string value);
        void SetSourceGUID(string value);
        void SetReleaseDate(double value);
        void SetContentTypeGUID(string value);
        bool GetCanRead();
        void SetCanRead(bool value);
        bool GetCanUpdate();
        void SetCanUpdate(bool value);
        bool GetCanCreate();
        void SetCanCreate(bool value);
        bool GetCanDelete();
        void SetCanDelete(bool value);
        void AddParameter(TEDM_Parameter parameter);
        int GetParameterCount();
    }
}
