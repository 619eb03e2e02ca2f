namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// The database engine a connection string is for; DatabaseAccess.CreateDatabaseAccess picks
    /// the provider by it.
    /// </summary>
    public enum DatabaseType
    {
        MSSQLCE,
        MSSQLEXPRESS,
        MSSQLSERVER
    }
}
