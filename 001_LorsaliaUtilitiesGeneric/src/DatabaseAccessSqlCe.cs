/*
 * Provides the SQL Server Compact flavour of DatabaseAccess, built through static factories from
 * either a ready connection string or a database file path. For an existing file, the path-based
 * factory adds a size cap to the connection string. The base class receives no provider factory
 * from this type.
 */
namespace Lorsalia.Utilities.Generic
{
    using System;
    using System.Data.Common;
    using System.IO;

    public class DatabaseAccessSqlCe : DatabaseAccess
    {
        /// <summary>
        /// Grows the size cap with the file but keeps it within 256 to 2000 MB. A 300 MB file gives
        /// 600, a 10 MB file gives 256, and a 1500 MB file gives 2000. When the file is missing,
        /// only "Data Source = path" is returned.
        /// </summary>
        public static string MakeConnectionString(string filename)
        {
            string extraConnectVars = "";
            if (File.Exists(filename))
            {
                double sizeMb = new FileInfo(filename).Length / 1024.0 / 1024.0;
                // Note: This will double the database size, which should be plenty.
                // It will also limit it to 2GB, which is all that SQL CE supports in
                // version 3.5.
                int cappedSize = (int)Math.Round(Math.Min(2000, Math.Max(sizeMb * 2, 256)));
                    
                extraConnectVars = string.Format(";Max Database Size={0}", cappedSize);
            }
            return string.Format("Data Source = {0}{1}", filename, extraConnectVars);
        }

        public static bool Verify(string filename)
        {
            return false;
        }

        public static void CreateDatabase(string filename)
        {
        }

        /// <summary>
        /// Private, so instances come only from the two static factories.
        /// </summary>
        private DatabaseAccessSqlCe(string connectionString) : base(connectionString, null)
        {
        }

        public static DatabaseAccessSqlCe CreateFromConnectionString(string connectionString)
        {
            return new DatabaseAccessSqlCe(connectionString);
        }

        public static DatabaseAccessSqlCe CreateFromFilename(string filename)
        {
            // Fails before any connection string is built when the file is absent, so the size cap
            // clause is always added for files reached through this path.
            Debugging.AlwaysAssert(UtilityError.DbFileDoesNotExist, File.Exists(filename), filename);
            return new DatabaseAccessSqlCe(MakeConnectionString(filename));
        }

        protected override void CloseConnectionPool()
        {
            
        }

        public override bool SchemaSupportsIsHiddenColumn()
        {
            return false;
        }
    }
}
