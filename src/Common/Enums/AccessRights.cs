/*
 * Combinable access flags; Read | Delete, for example, gives 9.
 */
using System;

namespace VaultExplorer.Common.Enums
{
    [Flags]
    public enum AccessRights
    {
        Read = 1,
        Update = 2,
        Create = 4,
        Delete = 8
    }
}
