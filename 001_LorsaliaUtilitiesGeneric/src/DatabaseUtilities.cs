/*
 * Static helpers that work directly on SqlConnection or through SMO. The extension methods turn a
 * statement and a flat name/value array into a parameterized SqlCommand and run it on a connection
 * the caller owns. ExecuteWithRetry re-runs work that fails with one SQL error number.
 * ExecuteScript splits T-SQL script files into batches at GO lines and follows ":r" include lines
 * recursively. Further members check, create and drop databases through SMO and start or stop the
 * local default SQL Server service.
 */
namespace Lorsalia.Utilities.Generic
{
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Data.SqlClient;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.ServiceProcess;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;

    using Microsoft.SqlServer.Management.Smo;
    using Microsoft.SqlServer.Management.Sdk.Sfc;
    using Microsoft.SqlServer.Management.Common;
    using System.Data.Common;

    public static class DatabaseUtilities
    {
        public static Guid UuidCreateSequential()
        {
            Guid res;
            // Any nonzero status from the native call is treated as failure and raises
            // Win32Exception.
            int ret = NativeMethods.UuidCreateSequential(out res);
            if (ret != 0)
            {
                throw new Win32Exception();
            }
            return res;
        }

        public static SqlCommand CreateCommand(SqlConnection con, string stmt, params object[] variablesAndValues)
        {
            var cmd = new SqlCommand(stmt, con);
            try
            {
                for (int i = 0; i < variablesAndValues.Length; i += 2)
                {
                    object value = variablesAndValues[i + 1];
                    if (value == null) value = DBNull.Value;
                    if (value.GetType().IsEnum)
                    {
                        value = value.ToString();
                    }
                    cmd.Parameters.Add(new SqlParameter((string)variablesAndValues[i], value));
                }
            }
            catch
            {
                // Something went wrong.  Dispose to avoid connection leakage
                cmd.Dispose();
                throw;
            }
            return cmd;
        }

        public static object ExecuteScalar(this SqlConnection con, string stmt, params object[] variablesAndValues)
        {
            using (var cmd = CreateCommand(con, stmt, variablesAndValues))
            {
                return cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// The command is disposed once this returns, while the reader stays open. The caller must
        /// dispose the reader, and the connection stays busy with it until then.
        /// </summary>
        public static SqlDataReader ExecuteReader(this SqlConnection con, string stmt, params object[] variablesAndValues)
        {
            using (var cmd = CreateCommand(con, stmt, variablesAndValues))
            {
                return cmd.ExecuteReader();
            }
        }

        /// <summary>
        /// Retries only SqlExceptions numbered 1205, sleeping delayMs after each one; any other
        /// exception is rethrown at once. The loop tries numberRetries times, and one more call
        /// follows outside the catch, so with the defaults up to 6 attempts and 5 sleeps of 100 ms
        /// are made. Zero or negative retries give a single unguarded call.
        /// </summary>
        public static T ExecuteWithRetry<T>(Func<T> action, int numberRetries = 5, int delayMs = 100)
        {
            for (int i = 0; i < numberRetries; i++)
            {
                try
                {
                    return action();
                }
                catch (SqlException sqlEx)
                {
                    if (sqlEx.Number == 1205)
                    {
                        Log.TraceWarning(Log.UTILS_TRACE_CATEGORY, "Error occurred.  Retrying ... {0}", sqlEx.Message);
                        if (delayMs > 0)
                        {
                            Thread.Sleep(delayMs);
                        }
                    }
                    else
                    {
                        throw;
                    }
                }
            }
            // This last attempt is not caught, so its exception, 1205 included, reaches the
            // caller.
            return action();
        }
        /// <summary>
        /// Adapts an Action to the generic overload by returning a dummy true.
        /// </summary>
        public static void ExecuteWithRetry(Action action, int numberRetries = 5, int delayMs = 100)
        {
            ExecuteWithRetry(() =>
            {
                action();
                return true;
            }, numberRetries, delayMs);
        }

        /// <summary>
        /// Any failure while executing is wrapped in ApplicationException, with the statement and
        /// parameters in its message and the original as the inner exception. The outer exception
        /// is therefore not a SqlException. Errors raised while building the command happen before
        /// the try and are not wrapped.
        /// </summary>
        public static int ExecuteNonQuery(this SqlConnection con, string stmt, params object[] variablesAndValues)
        {
            using (var cmd = CreateCommand(con, stmt, variablesAndValues))
            {
                try
                {
                    return cmd.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    throw new ApplicationException(string.Format("stmt '{0}', variablesAndValues '{1}'", stmt, variablesAndValues.CslString()), e);
                }
            }
        }

        /// <summary>
        /// Lists every database on the server through SMO and compares names case-insensitively.
        /// Any failure, such as an unreachable server, is rethrown when throwIfNotFound is true,
        /// which is the default; otherwise the result is false.
        /// </summary>
        public static bool DatabaseExists(string server, string dbName, bool throwIfNotFound = true)
        {
            try
            {
                return new Server(server).Databases.Cast<Database>().Any(d =>
                    d.Name.EqualsInvariantIgnoreCase(dbName));
            }
            catch
            {
                if (throwIfNotFound)
                {
                    throw;
                }
                return false;
            }
        }

        public static string MakeConnectionString(string server, string database)
        {
            return string.Format("Trusted_Connection=Yes;Database={0};Server={1}", database, server);
        }
        public static SqlConnection GetOpenConnection(string server, string database)
        {
            return GetOpenConnection(MakeConnectionString(server, database));
        }
        /// <summary>
        /// The connection is disposed if Open fails; on success the caller owns it and must dispose
        /// it.
        /// </summary>
        public static SqlConnection GetOpenConnection(string connectionString)
        {
            var cn = new SqlConnection(connectionString);
            try
            {
                cn.Open();
                return cn;
            }
            catch
            {
                cn.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Returns false when the database is absent and true after a drop. With DropUsers, SMO
        /// KillDatabase also ends active connections. Without it, Drop is used, and it fails while
        /// the database is in use.
        /// </summary>
        public static bool DropDatabase(string dbHost, string dbName, DbDropOptions options)
        {
            if (DatabaseExists(dbHost, dbName, throwIfNotFound: true))
            {
                var g_Server = new Server(dbHost);
                if ((options & DbDropOptions.DropUsers) == DbDropOptions.DropUsers)
                {
                    g_Server.KillDatabase(dbName);
                }
                else
                {
                    g_Server.Databases[dbName].Drop();
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Asserts that the database is absent, creates it through SMO with server defaults, and
        /// then asserts that it exists.
        /// </summary>
        public static void CreateDatabase(string dbHost, string dbName)
        {
            var exists = DatabaseExists(dbHost, dbName, throwIfNotFound: true);
            Debugging.AlwaysAssertNoStack(UtilityError.TheDatabaseAlreadyExists, !exists);
            var g_Server = new Server(dbHost);
            var res = new Database(g_Server, dbName);
            res.Create();
            Debugging.AlwaysAssert(UtilityError.DatabaseWasNotSuccessfullyCreated, DatabaseExists(dbHost, dbName, throwIfNotFound: true));
        }

        /// <summary>
        /// The script file's own folder becomes the base for resolving its ":r" includes.
        /// </summary>
        public static void ExecuteScript(this SqlConnection connection, string databaseScriptFile)
        {
            using (TextReader reader = new StreamReader(databaseScriptFile))
            {
                ExecuteScript(connection, reader, Path.GetDirectoryName(databaseScriptFile));
            }
        }

        /// <summary>
        /// Reads line by line. Each line has everything from "--" onward removed and is then
        /// trimmed. A line equal to "go" in any case ends the current batch, and blank lines are
        /// dropped. For example, "create table t(a int) -- x", "GO", "insert into t values(1)"
        /// gives two batches. The batch left at end of input is run as well, and an empty one is
        /// ignored later.
        /// </summary>
        public static void ExecuteScript(SqlConnection connection, TextReader reader, string scriptDirectory)
        {
            var cmd = new StringBuilder();
            while (true)
            {
                string line = reader.ReadLine();
                if (line == null)
                {
                    ExecuteScriptBlock(connection, cmd.ToString(), scriptDirectory);
                    break;
                }
                line = Regex.Replace(line, @"--.*", "");   // Remove comments
                line = line.Trim();
                if (line.ToLowerInvariant() == "go")
                {
                    if (cmd.Length > 0)
                    {
                        string block = cmd.ToString();
                        ExecuteScriptBlock(connection, block, scriptDirectory);
                        cmd = new StringBuilder();
                    }
                }
                else if (line != "")
                {
                    cmd.AppendLine(line);
                }
            }
        }

        /// <summary>
        /// A block containing ":r" is handled only as a list of includes; its other text is not
        /// executed. Each ":r path" line has everything up to and including "$(SCRIPT_DIR)"
        /// replaced by scriptDirectory. So ":r $(SCRIPT_DIR)\tables.sql" with "C:\s" gives
        /// "C:\s\tables.sql". A relative name that is not found is combined with scriptDirectory.
        /// Each include must exist, and it is run recursively with the same scriptDirectory.
        /// </summary>
        static void ExecuteScriptBlock(SqlConnection connection, string cmd, string scriptDirectory)
        {
            cmd = cmd.Trim();
            if (cmd != "")
            {
                if (cmd.Contains(":r"))
                {
                    var matches = Regex.Matches(cmd, @":r (.*)$", RegexOptions.Multiline);
                    if (matches.Count > 0)
                    {
                        foreach (Match m in matches)
                        {
                            string filename = m.Groups[1].Value;
                            // The captured text runs to the end of the line and can carry the "\r"
                            // left by AppendLine, which Trim removes.
                            filename = filename.Trim();
                            filename = Regex.Replace(filename, @"^.*[$][(]SCRIPT_DIR[)]", scriptDirectory ?? "");
                            if (!File.Exists(filename) && !string.IsNullOrEmpty(scriptDirectory))
                            {
                                filename = Path.Combine(scriptDirectory, filename);
                            }
                            Debugging.AlwaysAssert(UtilityError.CannotFindIncludeScript, File.Exists(filename), filename);
                            using (TextReader reader2 = new StreamReader(filename))
                            {
                                ExecuteScript(connection, reader2, scriptDirectory);
                            }
                        }
                    }
                    else
                    {
                        Debugging.AlwaysAssert(UtilityError.CannotParseFilenameCommand, false);
                    }
                }
                else
                {
                    connection.ExecuteNonQuery(cmd);
                }
            }
        }

        /// <summary>
        /// Uses the EC_DATABASE_SERVER environment variable when it is set and non-empty, and "."
        /// for the local default instance otherwise.
        /// </summary>
        public static string LocalSqlServerName
        {
            get
            {
                if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("EC_DATABASE_SERVER")))
                {
                    return Environment.GetEnvironmentVariable("EC_DATABASE_SERVER");
                }
                return ".";
            }
        }

        public static string LocalSqlServiceName { get { return "MSSQLSERVER"; } }

        /// <summary>
        /// Acts only when the service is Stopped, and waits up to one minute for Running. If the
        /// wait runs out, WaitForStatus throws a timeout exception.
        /// </summary>
        public static void StartLocalSqlServer()
        {
            using (var sc = new ServiceController(LocalSqlServiceName))
            {
                if (sc.Status == ServiceControllerStatus.Stopped)
                {
                    sc.Start();
                    sc.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMinutes(1));
                }
            }
        }

        /// <summary>
        /// Refreshes the status, acts only when the service is Running, and waits up to one minute
        /// for Stopped.
        /// </summary>
        public static void StopLocalSqlServer()
        {
            using (var sc = new ServiceController(LocalSqlServiceName))
            {
                sc.Refresh();
                if (sc.Status == ServiceControllerStatus.Running)
                {
                    sc.Stop();
                    sc.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromMinutes(1));
                }
            }
        }
    }
}
