/*
 * Wraps SQL Server access on top of the DatabaseAccess base class: it builds connection strings,
 * creates and drops databases, creates logins and users, backs up and restores databases, and
 * sorts SqlException numbers into permanent and connection failures. Static helpers for
 * server-level work open a second instance against master and send T-SQL through the base
 * ExecuteNonQuery, escaping names with EscapeSqlIdentifier and literals with EscapeSqlLiteral.
 * Backup and restore first ask the server for its backup directory. When the server is remote they
 * map that directory to an administrative share, so the file this process copies and the path the
 * server reads or writes are the same file.
 */
namespace Lorsalia.Utilities.Generic
{
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Data.SqlClient;
    using System.IO;
    using System.Linq;
    using System.Security.AccessControl;
    using System.Security.Principal;
    using System.Text.RegularExpressions;

    public class DatabaseAccessSqlServer : DatabaseAccess
    {
        /// <summary>
        /// Matches the Server= key in ConnectionStringSansPassword, case-insensitively, up to the
        /// next semicolon. For "Trusted_Connection=Yes;Database=Sales;Server=db1\inst" it returns
        /// "db1\inst", and an empty string when no such key matches.
        /// </summary>
        public string Server { get { return Regex.Match(ConnectionStringSansPassword, @"Server=([^;]*)", RegexOptions.IgnoreCase).Groups[1].Value; } }

        /// <summary>
        /// Same case-insensitive match for the Database= key; yields an empty string when there is
        /// no match.
        /// </summary>
        public string Database { get { return Regex.Match(ConnectionStringSansPassword, @"Database=([^;]*)", RegexOptions.IgnoreCase).Groups[1].Value; } }

        /// <summary>
        /// Builds a Windows-authentication connection string; server and database are inserted
        /// exactly as given.
        /// </summary>
        public static string MakeConnectionString(string server, string database)
        {
            return string.Format("Trusted_Connection=Yes;Database={0};Server={1}", database, server);
        }

        /// <summary>
        /// SQL error numbers for which retrying gives the same result: duplicate keys, truncated
        /// string or binary data, and NULL into a non-null column. IsPermanentFailure checks
        /// against this list.
        /// </summary>
        private static SqlErrorCodes[] s_SqlPermanentFailures = new[]
                                                                {
                                                                    SqlErrorCodes.UniqueConstraintViolation,
                                                                    SqlErrorCodes.UniqueIndexViolation,
                                                                    SqlErrorCodes.StringOrBinaryDataWouldBeTruncated,
                                                                    SqlErrorCodes.StringOrBinaryDataWouldBeTruncated2,
                                                                    SqlErrorCodes.CannotInsertNull,
                                                                };

        /// <summary>
        /// SQL error numbers meaning the server or database could not be reached or logged into.
        /// IsConnectionFailure checks against this list.
        /// </summary>
        private static SqlErrorCodes[] s_SqlConnectionFailures = new[]
                                                                {
                                                                    SqlErrorCodes.CannnotConnectToServer,
                                                                    SqlErrorCodes.InstanceSpecificError,
                                                                    SqlErrorCodes.SqlServicePaused,
                                                                    SqlErrorCodes.LoginFailed,
                                                                    SqlErrorCodes.LoginFailedInSingleUserMode,
                                                                    SqlErrorCodes.LoginFailedAccountDisabled,
                                                                    SqlErrorCodes.LoginFailedAccountLockedOut,
                                                                    SqlErrorCodes.LoginFailedPasswordExpired,
                                                                    SqlErrorCodes.LoginFailedPasswordMustBeChanged,
                                                                    SqlErrorCodes.CannotOpenDatabase,
                                                                };

        /// <summary>
        /// Uses SQL authentication only when a user name is given. A null or empty user falls back
        /// to the trusted-connection form and the password is ignored. User and password pass
        /// through QuoteItemForConnectionString, while server and database are inserted as given.
        /// </summary>
        public static string MakeConnectionString(string server, string database, string user, string password)
        {
            if (String.IsNullOrEmpty(user))
            {
                return MakeConnectionString(server, database);
            }
            else
            {
                return string.Format("Trusted_Connection=No;Database={0};Server={1};User={2};Password={3}", database, server, QuoteItemForConnectionString(user), QuoteItemForConnectionString(password));
            }
        }

        /// <summary>
        /// Private, so instances come only from the Create factories. Opening and disposing one
        /// connection at once makes a bad connection string fail here rather than on first use.
        /// </summary>
        private DatabaseAccessSqlServer(string connectionString)
            : base(connectionString, SqlClientFactory.Instance)
        {
            // If the first open throws InvalidOperationException, every SqlClient pool in the
            // process is cleared and the open is tried once more. A second failure propagates to
            // the caller.
            try
            {
                using (GetOpenConnection()) { }
            }
            catch (InvalidOperationException)
            {
                DoCloseConnectionPool();
                using (GetOpenConnection()) { }
            }
        }

        public static DatabaseAccessSqlServer CreateFromConnectionString(string connectionString)
        {
            return new DatabaseAccessSqlServer(connectionString);
        }

        public static DatabaseAccessSqlServer CreateFromServerDbName(string server, string database)
        {
            return new DatabaseAccessSqlServer(MakeConnectionString(server, database));
        }

        public static DatabaseAccessSqlServer CreateFromServerDbName(string server, string database, string user, string password)
        {
            return new DatabaseAccessSqlServer(MakeConnectionString(server, database, user, password));
        }

        /// <summary>
        /// Tests existence by opening a connection to dbName itself. Any exception, including a
        /// failed login or an unreachable server, yields false, so false does not prove the
        /// database is absent.
        /// </summary>
        public static bool DatabaseExists(string dbHost, string dbName, string dbUser = null, string dbPassword = null)
        {
            try
            {
                using (CreateFromServerDbName(dbHost, dbName, dbUser, dbPassword).GetOpenConnection()) { }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Works through master, because a database cannot be dropped or set to single-user over a
        /// connection to itself. If the database exists and DeleteExisting is not set, the create
        /// statement still runs and the server rejects it.
        /// </summary>
        public static void CreateDatabase(string dbHost, string dbName, DbCreateOptions options)
        {
            var masterDb = CreateFromServerDbName(dbHost, "master");
            if (DatabaseExists(dbHost, dbName))
            {
                // Clears pooled connections in this process, which would otherwise keep sessions
                // open on the database and hold up the alter or drop.
                SqlConnection.ClearAllPools();
                if ((options & DbCreateOptions.DropUsers) != 0)
                {
                    // Setting single-user with rollback immediate ends other sessions and rolls
                    // back their open transactions, so the drop below is not blocked by them.
                    masterDb.ExecuteNonQuery("alter database [{0:s}] set single_user with rollback immediate", EscapeSqlIdentifier(dbName));
                }
                if ((options & DbCreateOptions.DeleteExisting) != 0)
                {
                    masterDb.ExecuteNonQuery("drop database [{0:s}]", EscapeSqlIdentifier(dbName));
                }
            }
            // EscapeSqlIdentifier doubles any ']' so the bracketed name cannot end early; a name
            // "a]b" is sent as [a]]b].
            masterDb.ExecuteNonQuery("create database [{0:s}]", EscapeSqlIdentifier(dbName));
        }

        /// <summary>
        /// Follows the same steps as CreateDatabase but ends without a create. With neither flag
        /// set, it only clears pools and then waits for the database to disappear.
        /// </summary>
        public static void DropDatabase(string dbHost, string dbName, DbCreateOptions options)
        {
            var masterDb = CreateFromServerDbName(dbHost, "master");
            if (DatabaseExists(dbHost, dbName))
            {
                SqlConnection.ClearAllPools();
                if ((options & DbCreateOptions.DropUsers) != 0)
                {
                    masterDb.ExecuteNonQuery("alter database [{0:s}] set single_user with rollback immediate", EscapeSqlIdentifier(dbName));
                }
                if ((options & DbCreateOptions.DeleteExisting) != 0)
                {
                    masterDb.ExecuteNonQuery("drop database [{0:s}]", EscapeSqlIdentifier(dbName));
                }
                // Waits, up to the 15 seconds passed to PollUntil, until a connection to the
                // database no longer opens.
                ThreadUtilities.PollUntil(() => !DatabaseExists(dbHost, dbName), TimeSpan.FromSeconds(15));
            }
        }

        /// <summary>
        /// Doubles single quotes for use inside a '...' T-SQL literal, so "O'Brien" becomes
        /// "O''Brien". Null is returned as null.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Doubles ']' for use inside a [...] identifier; null is returned as null.
        /// </summary>
        private static string EscapeSqlIdentifier(string value)
        {
            return value == null ? null : value.Replace("]", "]]");
        }

        /// <summary>
        /// Builds one batch run on master. It creates the login if no server principal has that
        /// name, and otherwise resets the login's password. It then switches to the target
        /// database, creates a user mapped to the login if missing, and adds that user to each
        /// role. The user name is escaped two ways, as a literal for the name comparisons and as an
        /// identifier for CREATE and ALTER, because the two contexts quote differently.
        /// </summary>
        public static void CreateSqlUser(string server, string database, string userName, string password, params string[] roles)
        {
            var nameLiteral = EscapeSqlLiteral(userName);
            var nameIdentifier = EscapeSqlIdentifier(userName);
            var passwordLiteral = EscapeSqlLiteral(password);
            var script = "IF NOT EXISTS" + Environment.NewLine + "  (SELECT name" + Environment.NewLine + "   FROM master.sys.server_principals" + Environment.NewLine + "   WHERE name = '" + nameLiteral + "')" + Environment.NewLine + "      BEGIN" + Environment.NewLine +
                         "        CREATE LOGIN [" + nameIdentifier + "] WITH PASSWORD = N'" + passwordLiteral + "'" + Environment.NewLine + "      END" + Environment.NewLine + "else" + Environment.NewLine + "  begin" + Environment.NewLine +
                         "    alter LOGIN [" + nameIdentifier + "] WITH PASSWORD = N'" + passwordLiteral + "'" + Environment.NewLine + "  end" + Environment.NewLine + Environment.NewLine + "USE [" + EscapeSqlIdentifier(database) + "];" + Environment.NewLine + "IF NOT EXISTS" +
                         Environment.NewLine + "  (SELECT name" + Environment.NewLine + "   FROM sys.database_principals" + Environment.NewLine + "   WHERE name = '" + nameLiteral + "')" + Environment.NewLine + "   BEGIN" + Environment.NewLine +
                         "     CREATE USER [" + nameIdentifier + "] FOR LOGIN [" + nameIdentifier + "]" + Environment.NewLine + "   END" + Environment.NewLine;
            // Appends one sp_addrolemember call per role, so an empty roles array adds no
            // memberships. The earlier USE in the same batch makes these calls act on the target
            // database rather than on master.
            foreach (var role in roles)
            {
                script += "exec sp_addrolemember '" + EscapeSqlLiteral(role) + "', [" + nameIdentifier + "]" + Environment.NewLine;
            }
            var masterDb = CreateFromServerDbName(server, "master");
            masterDb.ExecuteNonQuery(script);
        }

        /// <summary>
        /// Creates the login and user only when syslogins has no login with that name. For an
        /// existing login the whole BEGIN...END block is skipped, so neither the password nor the
        /// roles change. A null or empty schema becomes db_owner as the user's default schema.
        /// </summary>
        public static void CreateUser(string server, string database, string userName, string Password, string schema, params string[] roles)
        {
            if (String.IsNullOrEmpty(schema))
            {
                schema = "db_owner";
            }
            // Placeholders are {0} the name literal, {1} the password literal, {2} the database
            // identifier, {3} the schema identifier and {4} the name identifier. The BEGIN opened
            // here is closed only after the role lines are appended.
            string script = string.Format(@"If not Exists (select loginname from master.dbo.syslogins where name = '{0}')
                                             BEGIN
                                                CREATE LOGIN [{4}] WITH PASSWORD = '{1}', DEFAULT_DATABASE = [{2}]
                                                USE [{2}]
                                                CREATE USER [{4}] FOR LOGIN [{4}] with default_schema = [{3}]
                                             ", EscapeSqlLiteral(userName), EscapeSqlLiteral(Password), EscapeSqlIdentifier(database), EscapeSqlIdentifier(schema), EscapeSqlIdentifier(userName));
            foreach (var role in roles)
            {
                script += string.Format("exec sp_addrolemember '{0}', [{1}]" + Environment.NewLine, EscapeSqlLiteral(role), EscapeSqlIdentifier(userName));
            }
            // Closes the template's BEGIN. Role statements must be appended before this line so
            // that they stay inside the IF.
            script += "END" + Environment.NewLine;
            var masterDb = CreateFromServerDbName(server, "master");
            masterDb.ExecuteNonQuery(script);
        }

        /// <summary>
        /// Overrides the base hook. Note that it clears every SqlClient pool in the process, not
        /// only the pool for this connection string.
        /// </summary>
        protected override void CloseConnectionPool()
        {
            DoCloseConnectionPool();
        }

        protected void DoCloseConnectionPool()
        {
            SqlConnection.ClearAllPools();
        }

        public static void ClearAllPools()
        {
            SqlConnection.ClearAllPools();
        }

        /// <summary>
        /// IS_MEMBER returns 1 for a member, 0 for a non-member and NULL for an unknown role or
        /// group. Only an int equal to 1 gives true, so both 0 and a DBNull result give false.
        /// </summary>
        public override bool HasRole(string r)
        {
            object result = base.ExecuteScalar("select IS_MEMBER({0})", r);
            return (result is int) && ((int)result == 1);
        }

        /// <summary>
        /// Produces the server's backup directory in two forms: localBackupDirectory as the server
        /// sees it, and remoteBackupDirectory as this process can reach it. For a remote server the
        /// drive letter becomes an administrative share, so server "db1\inst" with "D:\Backup"
        /// gives "\\db1\D$\Backup". For a local server both forms are the same path.
        /// </summary>
        void GetBackupDirectory(out string remoteBackupDirectory, out string localBackupDirectory)
        {
            localBackupDirectory = null;
            remoteBackupDirectory = null;
            localBackupDirectory = DefaultBackupDirectory();
            // Removes everything from the first backslash on, so an instance name "db1\inst"
            // becomes the host "db1".
            var server = System.Text.RegularExpressions.Regex.Replace(this.Server, @"[\\].*$", "");
            // Treats the server as local when it is "." or when IsLocalHost accepts the full
            // Server value, including any instance part.
            if (server != "." && !NetworkUtilities2.IsLocalHost(Server))
            {
                var m = Regex.Match(localBackupDirectory, @"^([a-z]):\\", RegexOptions.IgnoreCase);
                if (m.Success)
                {
                    remoteBackupDirectory = @"\\" + server + @"\" + m.Groups[1].Value + "$" + @"\" + localBackupDirectory.Substring(m.Length);
                }
                else
                {
                    // A directory without a drive letter cannot be mapped to a share. If execution
                    // continues past the assert, remoteBackupDirectory stays null.
                    DebuggingNoTranslate.AlwaysAssert(false, "Cannot make UNC path on {0} for {1}", server, localBackupDirectory);
                    remoteBackupDirectory = null;
                }
            }
            else
            {
                remoteBackupDirectory = localBackupDirectory;
            }
        }

        /// <summary>
        /// Reads the instance's BackupDirectory registry value through xp_instance_regread, whose
        /// result row holds the value in the Data column. A trailing backslash is removed, so
        /// "D:\Backup\" becomes "D:\Backup".
        /// </summary>
        public string DefaultBackupDirectory()
        {
            string backupDirectory = null;
            using (DbDataReader rdr = this.ExecuteReader("EXEC master.dbo.xp_instance_regread  N'HKEY_LOCAL_MACHINE', N'Software\\Microsoft\\MSSQLServer\\MSSQLServer',N'BackupDirectory'"))
            {
                if (rdr.Read())
                {
                    backupDirectory = (string)rdr["Data"];
                }
            }
            // If no row comes back, backupDirectory stays null; the assert reports this, and the
            // EndsWith call below needs a non-null value.
            DebuggingNoTranslate.AlwaysAssertNoStack(backupDirectory != null, "Cannot determine SQL server backup directory");
            if (backupDirectory.EndsWith(@"\"))
            {
                backupDirectory = backupDirectory.Substring(0, backupDirectory.Length - 1);
            }
            return backupDirectory;
        }

        /// <summary>
        /// Reads a SERVERPROPERTY by name into the column prop and trims a trailing backslash, in
        /// the same way as DefaultBackupDirectory. The property name is placed into the query text
        /// as given; its callers below pass fixed names.
        /// </summary>
        string DefaultDirectory(string path)
        {
            string directory = null;
            using (DbDataReader rdr = this.ExecuteReader("select prop = serverproperty('" + path + "')"))
            {
                if (rdr.Read())
                {
                    directory = (string)rdr["prop"];
                }
            }
            DebuggingNoTranslate.AlwaysAssertNoStack(directory != null, "Cannot determine SQL " + path);
            if (directory.EndsWith(@"\"))
            {
                directory = directory.Substring(0, directory.Length - 1);
            }
            return directory;
        }

        public string DefaultDataDirectory()
        {
            return DefaultDirectory("InstanceDefaultDataPath");
        }

        public string DefaultLogDirectory()
        {
            return DefaultDirectory("InstanceDefaultLogPath");
        }

        /// <summary>
        /// Restores dbBackupFile as dbName and moves every file in the backup into the instance's
        /// default data or log directory under the new database name. RESTORE FILELISTONLY lists
        /// the files, and each one gets a MOVE clause. For example, logical "Sales_log" of type L
        /// with physical "E:\old\Sales_log.ldf", restored as "Copy", becomes move N'Sales_log' to
        /// N'&lt;logdir&gt;\Copy.ldf'.
        /// </summary>
        public void BasicRestore(string dbName, string dbBackupFile, bool replaceExisting)
        {
            string replaceClause = replaceExisting ? "  ,replace " : "";
            int oldQueryTimeout = QueryTimeout;
            try
            {
                string defaultDataDir = this.DefaultDataDirectory();
                string defaultLogDir = this.DefaultLogDirectory();
                // Restore can run much longer than an ordinary query, so the timeout is set to -1
                // here. The old timeout is restored in finally even if the restore fails.
                QueryTimeout = -1;

                DataTable t = this.SelectToDataTable("restore filelistonly from disk = {0}", dbBackupFile);

                string moveClause = "";
                foreach (DataRow row in t.Rows)
                {
                    string logicalName = (string)row["LogicalName"];
                    string physicalName = (string)row["PhysicalName"];
                    // Type L marks a log file; every other type goes to the data directory.
                    string destDir = (string)row["Type"] == "L" ? defaultLogDir : defaultDataDir;
                    string newPhysicalName = (Path.Combine(destDir, dbName) + Path.GetExtension(physicalName));
                    if (moveClause != "")
                    {
                        moveClause += ", ";
                    }
                    moveClause += string.Format("move N'{0}' to N'{1}'", EscapeSqlLiteral(logicalName), EscapeSqlLiteral(newPhysicalName));
                }
                // {2:s} carries the MOVE list, and {3:s} carries the optional REPLACE, which lets
                // the restore overwrite an existing database of that name.
                this.ExecuteScalar("restore database {0} from disk = {1} with {2:s} {3:s}", dbName, dbBackupFile, moveClause, replaceClause);
            }
            finally
            {
                QueryTimeout = oldQueryTimeout;
            }
        }

        /// <summary>
        /// Copies backupFileName into the server's backup directory under a unique name, through
        /// the share path when the server is remote. It then restores from that copy, using the
        /// server-side path to the same file. An existing database is taken offline first so that
        /// open sessions cannot hold up the restore. The temporary copy is deleted in the outer
        /// finally.
        /// </summary>
        public void RestoreDatabase(string databaseName, string backupFileName, TextWriter logTo)
        {
            string remoteBackupDirectory;
            string localBackupDirectory;
            this.GetBackupDirectory(out remoteBackupDirectory,out localBackupDirectory);
            // localTempName is the path this process writes to; sqlLocalTempName is the same file
            // name under the directory as the server sees it.
            var localTempName = Path.Combine(remoteBackupDirectory, StringUtilities.UniqueId() + ".bak");
            var sqlLocalTempName = Path.Combine(localBackupDirectory, Path.GetFileName(localTempName));
            logTo.WriteLine("Copy {0} to {1}", backupFileName, localTempName);
            File.Copy(backupFileName, localTempName, true);

            var f = new FileInfo(localTempName);
            // The ACL of the copy is read, given one extra rule and written back before the
            // restore begins.
            var fs = f.GetAccessControl();
            // Gives Everyone read access so the database service account can read the copied
            // file.
            fs.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), FileSystemRights.Read, AccessControlType.Allow));
            f.SetAccessControl(fs);
            try
            {
                logTo.WriteLine("Restore {0} to {1}", sqlLocalTempName, databaseName);

                if (!DatabaseExists(this.Server, databaseName))
                {
                    this.BasicRestore(databaseName, sqlLocalTempName, true);
                }
                else
                {
                    try
                    {
                        this.TakeDbOffline(databaseName);
                        this.BasicRestore(databaseName, sqlLocalTempName, true);
                    }
                    finally
                    {
                        // Runs even after a failed restore, so the database is not left offline.
                        this.TakeDbOnline(databaseName);
                    }
                }
            }
            finally
            {
                FileUtilities.DeleteFileIfPossible(localTempName);
            }
        }

        /// <summary>
        /// Writes a full backup; WITH SKIP tells the server not to check backup set expiration and
        /// names on the target file. The query timeout is -1 only while the backup runs.
        /// </summary>
        public void BasicBackup(string dbName, string dbBackupFile)
        {
            int oldQueryTimeout = QueryTimeout;
            QueryTimeout = -1;
            try
            {
                this.ExecuteNonQuery("backup database {0} to disk = {1} with skip", dbName, dbBackupFile);
            }
            finally
            {
                QueryTimeout = oldQueryTimeout;
            }
        }

        /// <summary>
        /// Works as RestoreDatabase in reverse. The server writes the backup to a uniquely named
        /// file in its own backup directory. This process then copies that file through its
        /// reachable path to backupFileName, overwriting any existing file, and deletes the
        /// temporary file in finally.
        /// </summary>
        public void BackupDatabase(string databaseName, string backupFileName, TextWriter logTo)
        {
            string remoteBackupDirectory;
            string localBackupDirectory;
            this.GetBackupDirectory(out remoteBackupDirectory,out localBackupDirectory);
            var fileNameWithoutDir = StringUtilities.UniqueId() + ".bak";
            var localTempName = Path.Combine(remoteBackupDirectory, fileNameWithoutDir);
            var sqlLocalTempName = Path.Combine(localBackupDirectory, Path.GetFileName(localTempName));
            try
            {
                logTo.WriteLine("Backup {0} to {1}", databaseName, localTempName);
                var sw = System.Diagnostics.Stopwatch.StartNew();
                this.BasicBackup(databaseName, sqlLocalTempName);
                // Formats Elapsed as hh:mm:ss. The colons must be escaped in a custom TimeSpan
                // format string.
                logTo.WriteLine("Backup completed in {0:hh\\:mm\\:ss} hours", sw.Elapsed);
                logTo.WriteLine("Copy {0} to {1}", localTempName, backupFileName);
                File.Copy(localTempName, backupFileName, true);
            }
            finally
            {
                FileUtilities.DeleteFileIfPossible(localTempName);
            }
        }

        public void TakeDbOnline(string databaseName)
        {
            base.ExecuteNonQuery("alter database [" + EscapeSqlIdentifier(databaseName) + "] set online");
        }

        /// <summary>
        /// With rollback immediate, other sessions are disconnected and their work rolled back
        /// instead of the statement waiting for them to finish.
        /// </summary>
        public void TakeDbOffline(string databaseName)
        {
            base.ExecuteNonQuery("alter database [" + EscapeSqlIdentifier(databaseName) + "] set offline with rollback immediate");
        }

        /// <summary>
        /// Casts the exception's Number, which is the first error's number, to SqlErrorCodes and
        /// checks it against the fixed list.
        /// </summary>
        public static bool IsPermanentFailure(SqlException sqlException)
        {
            return s_SqlPermanentFailures.Contains((SqlErrorCodes)sqlException.Number);
        }

        public static bool IsConnectionFailure(SqlException sqlException)
        {
            return s_SqlConnectionFailures.Contains((SqlErrorCodes)sqlException.Number);
        }
    }
}
