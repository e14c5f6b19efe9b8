/*
 * Throws ArgumentNullException, carrying the given argument name, when a required argument is
 * null.
 */
using System;

namespace VaultExplorer.Common.Utils
{
    public static class ContractsHelper
    {
        public static void RequiresNotNullArgument(object argument, string argumentName)
        {
            if (argument == null)
                throw new ArgumentNullException(argumentName);
        }
    }
}
