using System;

namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// What DatabaseAccessSqlServer.CreateDatabase and DropDatabase do with a database that
    /// already exists. Bit flags; combine with bitwise OR.
    /// </summary>
    [Flags]
    public enum DbCreateOptions
    {
        DropUsers = 1,
        DeleteExisting = 2
    }

    /// <summary>
    /// DropUsers makes DatabaseUtilities.DropDatabase disconnect open sessions before the drop.
    /// </summary>
    [Flags]
    public enum DbDropOptions
    {
        DropUsers = 1
    }
}
