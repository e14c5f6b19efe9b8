// Stand-in for the host CAD program's vault API (DXP): the program is not to be had, so this
// plain replacement lets the data layer run against an in-memory vault.

namespace DXP
{
    public static class GlobalVars
    {
        public static class EDesignData
        {
            /// <summary>
            /// The host keeps one 32x32 icon per content type, named after its GUID.
            /// </summary>
            public static string Get32x32ImagefileNameFromContentTypeGUID(string contentTypeGUID)
            {
                return string.IsNullOrEmpty(contentTypeGUID) ? string.Empty : @"Images\ContentTypes\" + contentTypeGUID + "_32x32.png";
            }
        }
    }
}
