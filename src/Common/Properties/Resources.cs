namespace VaultExplorer.Common.Properties
{
    public static class Resources
    {
        public static string Message_SearchResultIsEmpty
        {
            get { return "The vault returned no search result."; }
        }

        /// <summary>
        /// The text a SOAP fault of the vault server carries.
        /// </summary>
        public static string Message_ServerWasUnableToProcessRequest
        {
            get { return "Server was unable to process request."; }
        }

        public static string Message_AnUnexpectedErrorHasOccured
        {
            get { return "An unexpected error has occurred."; }
        }
    }
}
