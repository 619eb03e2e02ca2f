using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;
using System.Data.Common;
using System.Data;

namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// Base class for the providers. Overloads without a connection open and close their own
    /// connection per call and go through ExecuteWithRetry. Overloads that take a connection use it
    /// as given and leave it open.
    /// </summary>
    public abstract class DatabaseAccess
    {
        /// <summary>
        /// Maps to CommandTimeout 0, meaning no limit.
        /// </summary>
        public const int QueryTimeoutForever = -1;
        private DbProviderFactory m_DatabaseProviderFactory;
        protected string m_ConnectionString;
        /// <summary>
        /// Called by ExecuteWithRetry between the failed attempt and the retry.
        /// </summary>
        protected abstract void CloseConnectionPool();

        /// <summary>
        /// returns a list of command Line options useful for runnig command lines.
        /// Pass it to GenericCommandline.Setup() and then pass the result to
        /// DatabaseAccess.CreateDatabaseAccess
        /// </summary>
        /// <returns></returns>
        public static IList<CommandLineOption> CreateCommandLineOptions()
        {
            return CreateCommandLineOptions("");
        }

        /// <summary>
        /// Create database options with a prefix (as multiple databases try to resolve to the 
        /// same name if we don't prefix it.
        /// </summary>
        /// <param name="prefix"></param>
        /// <returns></returns>
        public static IList<CommandLineOption> CreateCommandLineOptions(string prefix)
        {
            // Server defaults to "localhost" and windowsAuthentication to true. The options that
            // default to "" fail RequireParam unless they are supplied.
            List<CommandLineOption> options = new List<CommandLineOption> {
                CommandLineOption.Create<string>(PrefixOpt(prefix, "Server"), "localhost", "database server name"),
                CommandLineOption.Create<string>(PrefixOpt(prefix, "database"), "", "database name"),
                CommandLineOption.Create<string>(PrefixOpt(prefix, "User"), "", "database user"),
                CommandLineOption.Create<string>(PrefixOpt(prefix, "Password"), "", "Database password"),
                CommandLineOption.Create<bool>(PrefixOpt(prefix, "windowsAuthentication"), true, "Use windows authentication"),
                CommandLineOption.Create<bool>(PrefixOpt(prefix, "sqlCompact"), false, "Connect to a sqlCompact database (implicitly true if -sqlCeDatabase is used)"),
                CommandLineOption.Create<string>(PrefixOpt(prefix, "sqlCeDatabase"), "", "SQL CE database name"),
            };
            return options;
        }

        public static string QuoteItemForConnectionString(string val)
        {
            // escape embedded quotes
            string temp = val;
            // Embedded single quotes are doubled before wrapping, so ab'c becomes 'ab''c'.
            temp = temp.Replace("'", "''");
            // add quotes
            temp = "'" + temp + "'";
            return temp;
        }

        /// <summary>
        /// An empty prefix returns opt unchanged. Otherwise the first letter of opt is capitalised:
        /// prefix "src" and "database" give "srcDatabase". opt must be non-empty.
        /// </summary>
        static string PrefixOpt(string prefix, string opt)
        {
            if (string.IsNullOrEmpty(prefix))
                return opt;
            return prefix + opt.Substring(0, 1).ToUpper() + opt.Substring(1);
        }

        /// <summary>
        /// Works only for string options. An empty value fails just like a missing one.
        /// </summary>
        static private void RequireParam(CommandDescription desc, string name)
        {
            CommandLineOption<string> opt = desc.Lookup<string>(name);
            Debugging.AlwaysAssertNoStack(UtilityError.NotSpecified, !string.IsNullOrEmpty(opt.Value), name);
        }
        public static DatabaseAccess CreateDatabaseAccess(CommandDescription desc)
        {
            return CreateDatabaseAccess(desc, "");
        }
        /// <summary>
        /// SQL CE is chosen when sqlCompact is true or sqlCeDatabase was given. Otherwise SQL
        /// authentication is used when User was given or windowsAuthentication is false, and it
        /// needs Server, database, User and Password all non-empty. Otherwise integrated security
        /// needs only Server and database. p must be the same prefix passed to
        /// CreateCommandLineOptions.
        /// </summary>
        public static DatabaseAccess CreateDatabaseAccess(CommandDescription desc, string p)
        {
            string sqlCompact = PrefixOpt(p, "sqlCompact");
            string sqlCeDatabase = PrefixOpt(p, "sqlCeDatabase");
            string User = PrefixOpt(p, "User");
            string Server = PrefixOpt(p, "Server");
            string database = PrefixOpt(p, "database");
            string Password = PrefixOpt(p, "Password");
            string windowsAuthentication = PrefixOpt(p, "windowsAuthentication");
            if (desc.Lookup<bool>(sqlCompact).Value || desc.Lookup<string>(sqlCeDatabase).Specified)
            {
                RequireParam(desc, sqlCeDatabase);
                return DatabaseAccessSqlCe.CreateFromFilename(desc.Lookup<string>(sqlCeDatabase).Value);
            }
            else
            {
                if (desc.Lookup<string>(User).Specified || desc.Lookup<bool>(windowsAuthentication).Value == false)
                {
                    RequireParam(desc, Server);
                    RequireParam(desc, database);
                    RequireParam(desc, User);
                    RequireParam(desc, Password);
                    return DatabaseAccessSqlServer.CreateFromServerDbName(
                        desc.Lookup<string>(Server).Value,
                        desc.Lookup<string>(database).Value,
                        desc.Lookup<string>(User).Value,
                        desc.Lookup<string>(Password).Value
                        );
                }
                else
                {
                    RequireParam(desc, Server);
                    RequireParam(desc, database);
                    return DatabaseAccessSqlServer.CreateFromServerDbName(
                        desc.Lookup<string>(Server).Value,
                        desc.Lookup<string>(database).Value
                        );
                }
            }
        }

        public DbProviderFactory Provider
        {
            get { return m_DatabaseProviderFactory; }
        }

        public string ConnectionStringSansPassword
        {
            // Masks everything from "Password=" up to the next semicolon, in any case. For
            // example, "Server=a;Password=xyz;" becomes "Server=a;Password=...;". Used wherever a
            // connection string is logged.
            get { return Regex.Replace(m_ConnectionString, "Password=[^;]*", "Password=...", RegexOptions.IgnoreCase); }
        }

        protected DatabaseAccess(string connectionString, DbProviderFactory fac)
        {
            m_ConnectionString = connectionString;
            m_DatabaseProviderFactory = fac;
        }

        public DbConnection GetOpenConnection()
        {
            try
            {
                using (Timed.Block("GetOpenConnection")) // loading up lots of data from sql can be slow
                {
                    DbConnection result = m_DatabaseProviderFactory.CreateConnection();
                    result.ConnectionString = m_ConnectionString;
                    result.Open();
                    return result;
                }
            }
            catch (Exception ex)
            {
                Log.TraceError(TRACE_CATEGORY, "Connection string is {0} {1}", ConnectionStringSansPassword, ex);
                // A bare throw keeps the original stack trace after logging.
                throw;
            }
        }

        public virtual bool TableExists(string tableName)
        {
            // Exactly one match is required. The same table name in two schemas gives a count of
            // 2, so the result is false.
            return (int)ExecuteScalar("select count(*) from INFORMATION_SCHEMA.TABLES where table_name = {0}", tableName) == 1;
        }

        public bool StoredProcedureExists(string strStoredProcedure)
        {
            // Any number of matches counts as existing, unlike TableExists.
            return (int)ExecuteScalar("Select count(*) from Information_schema.Routines where Routine_Name = {0}", strStoredProcedure) != 0;
        }

        public virtual bool SupportsNullableBool()
        {
            return true;
        }

        public virtual bool SchemaSupportsIsHiddenColumn()
        {
            return true;
        }

        public virtual string ModOperator()
        {
            return "%";
        }

        private string CmdDescription(DbCommand cmd)
        {
            StringBuilder result = new StringBuilder();
            result.AppendFormat("sql: {0}", cmd.CommandText);
            result.AppendLine();
            foreach (DbParameter p in cmd.Parameters.Cast<DbParameter>().OrderBy(ParamNumber))
            {
                result.AppendFormat("sql:   {0} => {1}", p.ParameterName, p.Value);
                result.AppendLine();
            }
            return result.ToString();
        }
        private int ParamNumber(DbParameter param)
        {
            Match m = Regex.Match(param.ParameterName, @"(\d+)");
            if (m.Success)
            {
                return int.Parse(m.Groups[1].Value);
            }
            return param.ParameterName.GetHashCode();
        }
        private void LogDbCommand(DbCommand cmd)
        {
        }
        internal DbCommand DoCreateCommand(DbConnection con, string stmt, object[] subts)
        {
            // decode the string
            IDictionary<string, object> used = new Dictionary<string, object>();
            // Placeholders are rewritten here: {n} becomes a parameter named @pn bound to
            // subts[n], while {n:s} pastes subts[n].ToString() straight into the SQL text. For
            // example, "where id = {0} and {1:s}" with subts {5, "x > 1"} gives "where id = @p0
            // and x > 1" and one parameter @p0 = 5. A {0} used twice shares the single @p0. Braces
            // that do not match the pattern, such as "{x}", are left as they are.
            string theSql = Regex.Replace(stmt, @"{(-?\d+)(:s)?}", match =>
            {
                int val = int.Parse(match.Groups[1].Value);
                // The pattern also captures a minus sign, so "{-1}" reaches these checks and fails
                // them instead of passing through as literal text. Indices must lie in
                // 0..subts.Length-1.
                Debugging.AlwaysAssert(UtilityError.ParameterMustBeMoreThanOrEqualZero, 0 <= val);
                Debugging.AlwaysAssert(UtilityError.ParameterTooLarge, val < subts.Length);
                if (match.Groups[2].Value == ":s")
                {
                    return subts[val].ToString();
                }
                else
                {
                    string name = "@p" + val.ToString();
                    used[name] = subts[val];
                    return name;
                }
            });
            DbCommand result = m_DatabaseProviderFactory.CreateCommand();
            result.CommandText = theSql;
            result.Connection = con;
            // QueryTimeout is in seconds. QueryTimeoutForever becomes CommandTimeout 0, which
            // ADO.NET reads as no limit. Zero and values below -1 leave the provider default.
            if (QueryTimeout > 0)
            {
                result.CommandTimeout = QueryTimeout;
            }
            else if (QueryTimeout == QueryTimeoutForever)
            {
                result.CommandTimeout = 0;
            }
            // The dictionary holds one entry per distinct placeholder, so a repeated index never
            // adds a duplicate parameter.
            foreach (string name in used.Keys)
            {
                AddParameter(result, name, used[name]);
            }
            return result;
        }
        private DbParameter AddParameter(DbCommand cmd, string paramName, object value)
        {
            DbParameter param = cmd.CreateParameter();
            param.ParameterName = paramName;
            // A null value is turned into DBNull.Value so that it is sent as SQL NULL.
            param.Value = value == null ? DBNull.Value : value;
            cmd.Parameters.Add(param);
            return param;
        }

        internal object DoExecuteScalar(DbConnection con, DbTransaction dbt, string stmt, object[] subst)
        {
            using (DbCommand cmd = DoCreateCommand(con, stmt, subst))
            {
                LogDbCommand(cmd);
                try
                {
                    if (dbt != null)
                        cmd.Transaction = dbt;
                    using (Timed.Block("DatabaseAccess.DoExecuteScalar"))
                    {
                        return cmd.ExecuteScalar();
                    }
                }
                catch (Exception ex)
                {
                    throw new DatabaseAccessException("While executing: " + Environment.NewLine + CmdDescription(cmd) + Environment.NewLine + ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// Execute a scalar command, use the {n} to substitute wherever you want, and pass the parameter values in the subst parameter.
        /// eg:
        ///     ExecuteScalar("select username from users where userid = {0}", 1);
        /// /// </summary>
        /// <param name="stmt"></param>
        /// <param name="subst"></param>
        /// <returns>the value of the first column of the first row</returns>
        public object ExecuteScalar(DbConnection con, string stmt, params object[] subst)
        {
            return DoExecuteScalar(con, null, stmt, subst);
        }

        /// <summary>
        /// Execute a scalar command, use the {n} to substitute wherever you want, and pass the parameter values in the subst parameter.
        /// eg:
        ///     ExecuteScalar("select username from users where userid = {0}", 1);
        /// /// </summary>
        /// <param name="stmt"></param>
        /// <param name="subst"></param>
        /// <returns>the value of the first column of the first row</returns>
        public object ExecuteScalar(string stmt, params object[] subst)
        {
            return ExecuteWithRetry<object>(() =>
                {
                    using (DbConnection con = GetOpenConnection())
                    {
                        // Each attempt opens its own connection, so a retry never reuses the
                        // failed one.
                        return DoExecuteScalar(con, null, stmt, subst);
                    }
                });
        }
        internal int DoExecuteNonQuery(DbCommand cmd)
        {
            try
            {
                LogDbCommand(cmd);
                using (Timed.Block("DatabaseAccess.DoExecuteNonQuery")) // we have found this to be really slow, idon't know why
                {
                    return cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                throw new DatabaseAccessException("While executing: " + Environment.NewLine + CmdDescription(cmd) + Environment.NewLine + ex.Message, ex);
            }
        }
        private int DoExecuteNonQuery(DbConnection con, string stmt, object[] substs)
        {
            using (DbCommand db = DoCreateCommand(con, stmt, substs))
            {
                if (QueryTimeout > 0)
                {
                    db.CommandTimeout = QueryTimeout;
                }
                else if (QueryTimeout == QueryTimeoutForever)
                {
                    db.CommandTimeout = 0;
                }
                return DoExecuteNonQuery(db);
            }
        }
        /// <summary>
        /// Execute a non-query command, use the {n} to substitute wherever you want, and pass the parameter values in the substs parameter.
        /// eg:
        ///     ExecuteNonQuery("delete from users where userid = {0}", 1);
        /// </summary>
        /// <param name="stmt"></param>
        /// <param name="substs"></param>
        /// <returns>a count of the rows affected.</returns>
        public int ExecuteNonQuery(DbConnection con, string stmt, params object[] substs)
        {
            return DoExecuteNonQuery(con, stmt, substs);
        }

        /// <summary>
        /// Execute a non-query command, use the {n} to substitute wherever you want, and pass the parameter values in the substs parameter.
        /// eg:
        ///     ExecuteNonQuery("delete from users where userid = {0}", 1);
        /// </summary>
        /// <param name="stmt"></param>
        /// <param name="substs"></param>
        /// <returns>a count of the rows affected.</returns>
        public int ExecuteNonQuery(string stmt, params object[] substs)
        {
            return ExecuteWithRetry<int>(() =>
                {
                    using (DbConnection con = GetOpenConnection())
                    {
                        return DoExecuteNonQuery(con, stmt, substs);
                    }
                });
        }

        internal DbDataReader DoExecuteReader(DbCommand cmd, CommandBehavior cb)
        {
            try
            {
                LogDbCommand(cmd);
                using (Timed.Block("DatabaseAccess.DoExecuteReader"))
                {
                    return cmd.ExecuteReader(cb);
                }
            }
            catch (Exception ex)
            {
                throw new DatabaseAccessException("While executing: " + Environment.NewLine + CmdDescription(cmd) + Environment.NewLine + ex.Message, ex);
            }
        }
        /// <summary>
        /// Execute a query, use the {n} to substitute wherever you want, and pass the parameter values in the subst parameter.
        /// eg:
        ///     ExecuteReader("vital select * from users where userid = {0}", 1);
        /// 
        /// WARNING: You must close the connection when you are done with the reader
        /// </summary>
        /// <param name="stmt"></param>
        /// <param name="subst"></param>
        /// <returns>a DbDataReader which may be read to get the results.  It also must be closed before the connection is closed.</returns>
        public DbDataReader ExecuteReader(DbConnection con, string stmt, params object[] subst)
        {
            using (DbCommand cmd = DoCreateCommand(con, stmt, subst))
            {
                // The caller owns con and must close the reader before closing con.
                return DoExecuteReader(cmd, CommandBehavior.SingleResult);
            }
        }
 
        /// <summary>
        /// Runs func and, only when the wrapped cause is a SqlException whose message contains
        /// "transport" (case-sensitive), clears the pool and runs func exactly once more. A second
        /// failure propagates. Failures that are not wrapped in DatabaseAccessException, such as
        /// the raw exception GetOpenConnection rethrows, are never retried. Because the whole
        /// delegate runs again, it must be safe to repeat.
        /// </summary>
        public T ExecuteWithRetry<T>(Func<T> func)
        {
            try
            {
                T result = func.Invoke();
                return result;
            }
            catch (DatabaseAccessException e)
            {
                if (e.InnerException is System.Data.SqlClient.SqlException && (e.InnerException as System.Data.SqlClient.SqlException).Message.Contains("transport"))
                {
                    // The pool is cleared before retrying, so the retry does not get the same
                    // broken pooled connection back.
                    CloseConnectionPool();
                    return func.Invoke();
                }
                else
                    throw;
            }
        }

        /// <summary>
        /// Execute a query, use the {n} to substitute wherever you want, and pass the parameter values in the subst parameter.
        /// eg:
        ///     ExecuteReader("vital select * from users where userid = {0}", 1);
        /// 
        /// WARNING: You must close the connection when you are done with the reader
        /// </summary>
        /// <param name="stmt"></param>
        /// <param name="subst"></param>
        /// <returns>a DbDataReader which may be read to get the results.  It also must be closed before the connection is closed.</returns>
        public DbDataReader ExecuteReader(string stmt, params object[] subst)
        {
            return ExecuteReader(CommandBehavior.Default, stmt, subst);
        }
        public DbDataReader ExecuteReader(CommandBehavior behavior, string stmt, params object[] subst)
        {
            return ExecuteWithRetry<DbDataReader>(() =>
            {
                // The connection is not in a using block, because CloseConnection hands its
                // lifetime to the returned reader. Disposing the reader closes it.
                DbConnection con = GetOpenConnection();
                try
                {
                    using (DbCommand cmd = DoCreateCommand(con, stmt, subst))
                    {
                        // Arrange the ConnnectionState to Close when the DataReader Closes.
                        return DoExecuteReader(cmd, behavior | CommandBehavior.CloseConnection | CommandBehavior.SingleResult);
                    }
                }
                catch (Exception)
                {
                    // On failure the reader never took ownership, so the connection is closed
                    // here. Errors from Close are swallowed so the original exception is the one
                    // rethrown.
                    try
                    {
                        con.Close();
                    }
                    catch
                    {
                    }
                    throw;
                }
            });
        }

        public object ExecuteStoredProcedure(string storedProcName, params object[] paramValuePairs)
        {
            return ExecuteWithRetry<object>(() =>
            {
                using (DbConnection con = GetOpenConnection())
                {
                    return ExecuteStoredProcedure(con, storedProcName, paramValuePairs);
                }
            });
        }

        public int StoredProcedureTimout { get; set; }
        /// <summary>
        /// Seconds. Only positive values and QueryTimeoutForever change the command timeout.
        /// </summary>
        public int QueryTimeout { get; set; }

        object ExecuteStoredProcedure(DbConnection con, string storedProcName, params object[] paramValuePairs)
        {
            using (DbCommand cmd = m_DatabaseProviderFactory.CreateCommand())
            {
                bool has_out = false;
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = storedProcName;
                cmd.Connection = con;
                // Only positive timeouts are applied. QueryTimeoutForever has no effect here.
                if (this.StoredProcedureTimout > 0)
                {
                    cmd.CommandTimeout = this.StoredProcedureTimout;
                }

                for (int i = 0; i < paramValuePairs.Length; i += 2)
                {
                    string attrName = (string)paramValuePairs[i];
                    // A C# null is sent as SQL NULL.
                    object paramValue = paramValuePairs[i + 1] ?? DBNull.Value;
                    bool b_out = false;
                    const string out_string = "out ";
                    if (attrName.StartsWith(out_string, true, System.Globalization.CultureInfo.InvariantCulture))
                    {
                        b_out = true;
                        attrName = attrName.Substring(out_string.Length);
                    }
                    if (attrName.StartsWith("@", false, System.Globalization.CultureInfo.InvariantCulture) == false)
                    {
                        attrName = "@" + attrName;
                    }

                    DbParameter parm = cmd.CreateParameter();
                    cmd.Parameters.Add(parm);
                    parm.ParameterName = attrName;
                    if (b_out)
                    {
                        parm.Direction = System.Data.ParameterDirection.Output;
                        parm.Value = paramValue;
                        has_out = true;
                    }
                    else
                    {
                        parm.Direction = System.Data.ParameterDirection.Input;
                        parm.Value = paramValue; // could be DBNull
                    }
                }

                DoExecuteNonQuery(cmd);

                if (has_out)
                {
                    Dictionary<string, object> result = new Dictionary<string, object>();

                    foreach (DbParameter revParam in cmd.Parameters)
                    {
                        if (revParam.Direction == System.Data.ParameterDirection.Output
                            || revParam.Direction == System.Data.ParameterDirection.InputOutput)
                        {
                            result[revParam.ParameterName] = revParam.Value;
                        }
                    }
                    // The return type changes with the output count, so callers must know how many
                    // outputs the procedure declares.
                    if (result.Count == 1)
                    {
                        return result.Values.First(); // marvel at linq!
                    }
                    else
                    {
                        return result;
                    }
                }
                return null;
            }
        }
        /// <summary>
        /// Insert a row into a table, generate the insert statment.
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="data"></param>
        public void InsertRow(DbConnection con, DbTransaction transaction, string tableName, params object[] data)
        {
            DoInsertRowConditional(con, transaction, null, tableName, data);
        }
        /// <summary>
        /// Insert a row into a table, generate the insert statment.
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="data"></param>
        public void InsertRow(string tableName, params object[] data)
        {
            ExecuteWithRetry<int>(() =>
                {
                    using (DbConnection con = GetOpenConnection())
                    {
                        DoInsertRowConditional(con, null, null, tableName, data);
                    }
                    return 0;
                });
        }

        /// <summary>
        /// Insert a row into a table, generate the insert statment.
        /// </summary>
        /// <param name="con"></param>
        /// <param name="tableName"></param>
        /// <param name="data"></param>
        public void InsertRow(DbConnection con, string tableName, params object[] data)
        {
            ExecuteWithRetry<int>(() =>
                {
                    // Any retry runs again on the same caller-supplied connection.
                    DoInsertRowConditional(con, null, null, tableName, data);
                    return 0;
                });
        }
        /// <summary>
        /// Insert a row into a table, iff the condition evaluates to true.
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="condition">a SQL boolean expression</param>
        /// <param name="data"></param>
        public void InsertRowConditional(string tableName, string condition, params object[] data)
        {
            ExecuteWithRetry<int>(() =>
                {
                    using (DbConnection con = GetOpenConnection())
                    {
                        DoInsertRowConditional(con, null, condition, tableName, data);
                    }
                    return 0;
                });
        }
        /// <summary>
        /// Insert a row to a table, using provided fields and values.  The fields are taken from the correspoding item in values, meaning that
        /// columnNames[0] == values[0], etc.
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="columnNames">names of the fields in the db</param>
        /// <param name="values">values of the fields.</param>
        public void InsertRow(string tableName, string[] columnNames, object[] values)
        {
            ExecuteWithRetry<int>(() =>
                {
                    using (DbConnection con = GetOpenConnection())
                    {
                        InsertRow(con, tableName, columnNames, values);
                    }
                    return 0;
                });
        }
        /// <summary>
        /// Insert a row to a table, using provided fields and values.  The fields are taken from the correspoding item in values, meaning that
        /// columnNames[0] == values[0], etc.
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="columnNames">names of the fields in the db</param>
        /// <param name="values">values of the fields.</param>
        public void InsertRow(DbConnection con, string tableName, IList<string> columnNames, IList<object> values)
        {
            DebuggingNoTranslate.AlwaysAssert(columnNames.Count() == values.Count());
            // Interleaves the two lists into name/value pairs: ["A","B"] and [1,2] give
            // ["A",1,"B",2].
            object[] data = new object[columnNames.Count() + values.Count()];
            for (int i = 0; i < columnNames.Count(); ++i)
            {
                data[i * 2] = columnNames[i];
                data[i * 2 + 1] = values[i];
            }
            DoInsertRowConditional(con, null, null, tableName, data);
        }

        public void BulkInsert(string tableName, string schemaText, string accessibleShare, IList<IList<object>> listsOfvalues, Ticker ticker = null, int chunkSize = 50000)
        {
        }

        public void BulkInsert(string tableName, IList<string> columnNames, IList<DbType> types, IList<IList<object>> listsOfvalues, Ticker ticker = null, bool multiThread = false)
        {
        }
        void BulkInsertSingleThread(string tableName, IList<string> columnNames, IList<DbType> types, IList<IList<object>> listsOfvalues, Ticker ticker = null)
        {

        }


        void DoInsertRowConditional(DbConnection con, DbTransaction transaction, string condition, string table, object[] data)
        {
            DebuggingNoTranslate.AlwaysAssert(data.Length % 2 == 0);
            StringBuilder sb = new StringBuilder();
            if (!string.IsNullOrEmpty(condition))
            {
                sb.Append("if " + condition + " ");
            }
            sb.Append("insert into " + table + "(");
            for (int i = 0; i < data.Length; i += 2)
            {
                string col = (string)data[i];
                if (i > 0)
                {
                    sb.Append(",");
                }
                sb.Append(col);
            }
            sb.Append(") values(");
            using (DbCommand cmd = m_DatabaseProviderFactory.CreateCommand())
            {
                for (int i = 0; i < data.Length; i += 2)
                {
                    if (i > 0)
                    {
                        sb.Append(",");
                    }
                    string parameterName = "@" + ((string)data[i]);
                    sb.Append(parameterName);
                    AddParameter(cmd, parameterName, data[i + 1]);
                }
                sb.Append(")");
                cmd.Connection = con;
                cmd.CommandText = sb.ToString();
                if (transaction != null)
                {
                    cmd.Transaction = transaction;
                }
                DoExecuteNonQuery(cmd);
            }
        }
        /// <summary>
        /// Update an existing row in the database
        /// </summary>
        /// <param name="table"></param>
        /// <param name="columnValues">list of column name and values to set</param>
        /// <param name="whereClause">the row to change</param>
        /// <param name="substs">parameters to substitute in the where clause</param>
        /// <returns>number of rows affected</returns>
        public int Update(string table, object[] columnNameValues, string whereClause, params object[] substs)
        {
            StringBuilder sb = new StringBuilder();
            List<object> newSubsts = GenerateUpdate(table, columnNameValues, whereClause, substs, sb);
            return ExecuteNonQuery(sb.ToString(), newSubsts.ToArray());
        }

        /// <summary>
        /// Update an existing row in the database
        /// </summary>
        /// <param name="table"></param>
        /// <param name="columnValues">list of column name and values to set</param>
        /// <param name="whereClause">the row to change</param>
        /// <param name="substs">parameters to substitute in the where clause</param>
        /// <returns>number of rows affected</returns>
        public int Update(DbConnection con, string table, object[] columnNameValues, string whereClause, params object[] substs)
        {
            StringBuilder sb = new StringBuilder();
            List<object> newSubsts = GenerateUpdate(table, columnNameValues, whereClause, substs, sb);
            return ExecuteNonQuery(con, sb.ToString(), newSubsts.ToArray());
        }
        /// <summary>
        /// New placeholders are numbered after the caller's substs, so where-clause indices stay
        /// valid. For example, substs {42}, where "id = {0}" and pairs {"Name","Bob","Age",3} give
        /// "update T set Name= {1},Age= {2} where id = {0}" with substs {42,"Bob",3}.
        /// </summary>
        internal List<object> GenerateUpdate(string table, object[] columnNameValues, string whereClause, object[] substs, StringBuilder stmt)
        {
            stmt.Append("update " + table + " set ");
            List<Object> newSubsts = new List<Object>(substs);
            // columnNameValues alternates column name and value, so an odd length fails at i + 1.
            for (int i = 0; i < columnNameValues.Length; i += 2)
            {
                // alternate between name of column and value
                if (i > 0)
                    stmt.Append(",");
                stmt.Append(columnNameValues[i] + "= {" + newSubsts.Count + "}");
                newSubsts.Add(columnNameValues[i + 1]);
            }
            stmt.Append(" where " + whereClause);
            return newSubsts;
        }

        /// <summary>
        /// DBNull gives defaultValue. Otherwise this is a plain unboxing cast, so T must match the
        /// stored type exactly. For example, an int column read as long throws
        /// InvalidCastException.
        /// </summary>
        public static T GetValue<T>(DbDataReader rdr, string column, T defaultValue)
        {
            object str = rdr[column];
            if (str == DBNull.Value)
            {
                return defaultValue;
            }
            else
            {
                return (T)str;
            }
        }
        public static T GetValue<T>(DbDataRecord rdr, string column, T defaultValue)
        {
            object str = rdr[column];
            if (str == DBNull.Value)
            {
                return defaultValue;
            }
            else
            {
                return (T)str;
            }
        }

        public DataTable SelectToDataTable(string stmt, params object[] subst)
        {
            return SelectToDataTable(null, stmt, subst);
        }
        /// <summary>
        /// A null con opens a connection here and disposes it afterwards. A supplied connection is
        /// used and left open. A using block over a null reference is allowed and does nothing.
        /// </summary>
        public DataTable SelectToDataTable(DbConnection con, string stmt, params object[] subst)
        {
            return ExecuteWithRetry<DataTable>(() =>
                {
                    // if connection was passed, dont open a new one.
                    using (DbConnection innerCon = con == null ? GetOpenConnection() : null)
                    {
                        using (DbCommand cmd = DoCreateCommand(con ?? innerCon, stmt, subst))
                        {
                            LogDbCommand(cmd);
                            using (Timed.Block("DatabaseAccess.SelectToDataTable"))
                            {
                                DbDataAdapter adapter = m_DatabaseProviderFactory.CreateDataAdapter();
                                adapter.SelectCommand = cmd;
                                DataTable result = null;
                                try
                                {
                                    result = new DataTable();
                                    adapter.Fill(result);
                                }
                                catch (Exception)
                                {
                                    // result is assigned before Fill, so it is never null here,
                                    // and a partly filled table is released before rethrowing.
                                    result.Dispose();
                                    throw;
                                }
                                return result;
                            }
                        }
                    }
                });
        }

        /// <summary>
        /// Executes Sql commands in a file, ignoring "GO" statments
        /// </summary>
        /// <param name="databaseScriptFile"></param>
        public void ExecuteScript(string databaseScriptFile)
        {
            using (TextReader tr = new StreamReader(databaseScriptFile))
            {
                ExecuteScript(tr, Path.GetDirectoryName(databaseScriptFile));
            }
        }

        /// <summary>
        /// Any block containing ":r" is treated as an include, and each ":r path" line in it is run
        /// in order.
        /// Text up to and including "$(SCRIPT_DIR)" is replaced by scriptDirectory. A path that
        /// does not exist as given is then tried relative to scriptDirectory. Nested includes keep
        /// the outer scriptDirectory.
        /// </summary>
        private void ExecuteScriptBlock(string cmd, string scriptDirectory)
        {
            cmd = cmd.Trim();
            if (cmd == "")
                return;
            if (cmd.Contains(":r"))
            {
                var matches = Regex.Matches(cmd, @":r (.*)$", RegexOptions.Multiline);
                if (matches.Count > 0)
                {
                    foreach (Match m2 in matches)
                    {
                        string bn = m2.Groups[1].Value;
                        bn = bn.Trim();
                        bn = Regex.Replace(bn, "^.*[$][(]SCRIPT_DIR[)]", scriptDirectory ?? "");
                        if (!File.Exists(bn) && !string.IsNullOrEmpty(scriptDirectory))
                        {
                            bn = Path.Combine(scriptDirectory, bn);
                        }
                        Debugging.AlwaysAssert(UtilityError.CannotFindIncludeScript, File.Exists(bn), bn);
                        using (TextReader tr = new StreamReader(bn))
                        {
                            ExecuteScript(tr, scriptDirectory);
                        }
                    }
                }
                else
                {
                    // A block that mentions ":r" but has no ":r <path>" always fails this assertion.
                    Debugging.AlwaysAssert(UtilityError.CannotParseFilenameCommand, false);
                }
            }
            else
            {
                ExecuteNonQuery(cmd);
            }
        }

        /// <summary>
        /// Executes Sql commands from a TextReader, ignoring "GO" statments
        /// </summary>
        /// <param name="reader"></param>
        public void ExecuteScript(TextReader reader)
        {
            ExecuteScript(reader, null);
        }
        /// <summary>
        /// Lines are split into batches at lines that read exactly "go" in any case, after removing
        /// "--" to the end of the line and trimming. Blank lines are dropped, and the last batch
        /// runs at end of input even with no trailing GO. Each batch runs through ExecuteNonQuery
        /// on a fresh connection, so session state such as temp tables or SET options does not
        /// carry from one batch to the next.
        /// </summary>
        public void ExecuteScript(TextReader reader, string scriptDirectory)
        {
            StringBuilder curr = new StringBuilder();
            for (; ; )
            {
                string cmdLine = reader.ReadLine();
                if (cmdLine == null)
                {
                    // eof...
                    ExecuteScriptBlock(curr.ToString(), scriptDirectory);
                    break;
                }
                cmdLine = Regex.Replace(cmdLine, @"--.*", "");
                cmdLine = cmdLine.Trim();
                if (cmdLine.ToLowerInvariant() == "go")
                {
                    // Consecutive GO lines or a leading GO produce no empty batch.
                    if (curr.Length > 0)
                    {
                        string cmd = curr.ToString();
                        ExecuteScriptBlock(cmd, scriptDirectory);
                        curr = new StringBuilder();
                    }
                }
                else if (cmdLine != "")
                {
                    curr.AppendLine(cmdLine);
                }
            }
        }

        /// <summary>
        /// Builds a parenthesised list for SQL IN, such as "(1,2,3)". Items for which fn returns
        /// null are skipped, and an empty or all-null input gives "". fn is called twice per item.
        /// </summary>
        public string InOperatorValue<T>(IEnumerable<T> vals, Func<T, string> fn, bool addQuote)
        {
            StringBuilder sb = new StringBuilder();
            foreach (T val in vals)
            {
                if (fn(val) != null)
                {
                    if (sb.Length == 0)
                    {
                        sb.Append("(");
                    }
                    else
                    {
                        sb.Append(",");
                    }
                    if (addQuote)
                        sb.Append("'");
                    sb.Append(fn(val));
                    if (addQuote)
                        sb.Append("'");
                }
            }
            if (sb.Length != 0)
            {
                sb.Append(")");
            }
            return sb.ToString();
        }

        public string InOperatorValue(IEnumerable<System.Guid> vals)
        {
            return InOperatorValue<System.Guid>(vals, g => g.ToString(), true);
        }
        public string InOperatorValue(IEnumerable<string> vals)
        {
            // Embedded quotes are doubled, so {"O'Neil","x"} gives "('O''Neil','x')".
            return InOperatorValue<string>(vals, g => g.Replace("'", "''"), true);
        }

        public string InOperatorValue(IEnumerable<long> vals, long? emptyListValue = null)
        {
            // An empty list must come with emptyListValue. For example, emptyListValue -1 gives
            // "(-1)", so the caller's SQL still has a valid IN list.
            if (!vals.Any())
            {
                Debugging.AlwaysAssert(UtilityError.InoperatorvalueLongInvokedWithAnEmptyList, emptyListValue.HasValue);
                vals = new long[] { emptyListValue.Value };
            }
            return InOperatorValue<long>(vals, g => g.ToString(), false);
        }
        /// <summary>
        /// Express and full SQL Server share one implementation. Any other type throws
        /// NotImplementedException.
        /// </summary>
        public static DatabaseAccess CreateDatabaseAccess(string connectionString, DatabaseType databaseType)
        {
            DatabaseAccess dba = null;
            switch (databaseType)
            {
                case DatabaseType.MSSQLCE:
                    dba = DatabaseAccessSqlCe.CreateFromConnectionString(connectionString);
                    break;

                case DatabaseType.MSSQLEXPRESS:
                    dba = DatabaseAccessSqlServer.CreateFromConnectionString(connectionString);
                    break;

                case DatabaseType.MSSQLSERVER:
                    dba = DatabaseAccessSqlServer.CreateFromConnectionString(connectionString);
                    break;

                default:
                    throw new NotImplementedException();
            }
            return dba;
        }

        /// <summary>
        /// Start a database transaction.
        /// Note that executions still use the same connection that this returns.  (unlike a real rdbms!)
        /// </summary>
        /// <returns></returns>
        public DatabaseTransaction BeginTransaction()
        {
            // Work done through the DatabaseAccess methods themselves opens separate connections
            // and is not part of this transaction. Only calls on the returned object are.
            return new DatabaseTransaction(this);
        }
        public DatabaseTransaction BeginTransaction(IsolationLevel level)
        {
            return new DatabaseTransaction(this, level);
        }

        /// <summary>
        /// Tests the current user credentials to super admin role
        /// </summary>
        /// <returns></returns>
        public virtual bool HasRole(string r)
        {
            return false;
        }
        public static readonly string TRACE_CATEGORY = "sql";
    }

    /// <summary>
    /// A database transaction.  Contains its own connection.
    /// </summary>
    public class DatabaseTransaction : IDisposable
    {
        #region fields
        /// <summary>
        /// The transaction opens and owns its own connection for its whole lifetime. All its
        /// operations run on that connection with m_Transaction attached.
        /// </summary>
        DbConnection m_Connection;
        DbTransaction m_Transaction;
        DatabaseAccess m_DatabaseAccess;
        bool m_NeedsCommit;
        #endregion

        #region data operations
        /// <summary>
        /// Commit this transaction.
        /// </summary>
        public void Commit()
        {
            // The flag is set only by InsertRow, ExecuteNonQuery and Update. After reads alone,
            // Commit and Rollback do nothing.
            if (m_NeedsCommit)
            {
                Log.TraceVerbose(DatabaseAccess.TRACE_CATEGORY, "Commit()");
                m_Transaction.Commit();
                m_NeedsCommit = false;
            }
        }

        /// <summary>
        /// Rollback this transaction.  
        /// </summary>
        public void Rollback()
        {
            if (m_NeedsCommit)
            {
                Log.TraceVerbose(DatabaseAccess.TRACE_CATEGORY, "Rollback()");
                m_Transaction.Rollback();
                m_NeedsCommit = false;
            }
        }

        /// <summary>
        /// Inserts data, just like DatabaseAccess::InsertRow, but as part
        /// of the transaction
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public void InsertRow(string tableName, params object[] data)
        {
            m_DatabaseAccess.InsertRow(m_Connection, m_Transaction, tableName, data);
            m_NeedsCommit = true;
        }

        /// <summary>
        /// Executes a querry just like DatabaseAccess::ExecuteReader, but
        /// part of the transaction.
        /// </summary>
        /// <param name="stmt"></param>
        /// <param name="subst"></param>
        /// <returns></returns>
        public DbDataReader ExecuteReader(string stmt, params object[] subst)
        {
            using (DbCommand cmd = m_DatabaseAccess.DoCreateCommand(m_Connection, stmt, subst))
            {
                cmd.Transaction = m_Transaction;
                // No CloseConnection is requested, because the connection belongs to the
                // transaction and must outlive the reader.
                return m_DatabaseAccess.DoExecuteReader(cmd, CommandBehavior.SingleResult);
            }
        }

        /// <summary>
        /// Executes a querry just like DatabaseAccess::ExecuteScalar, but
        /// part of the transaction.
        /// </summary>
        /// <param name="stmt"></param>
        /// <param name="subst"></param>
        /// <returns></returns>
        public object ExecuteScalar(string stmt, params object[] subst)
        {
            return m_DatabaseAccess.DoExecuteScalar(m_Connection, m_Transaction, stmt, subst);
        }

        /// <summary>
        /// Update an existing row in the database just like DatabaseAccess::Update, but
        /// part of the transaction.
        /// </summary>
        /// <param name="table"></param>
        /// <param name="columnValues">list of column name and values to set</param>
        /// <param name="whereClause">the row to change</param>
        /// <param name="substs">parameters to substitute in the where clause</param>
        /// <returns>number of rows affected</returns>
        public int Update(string table, object[] columnValues, string whereClause, params object[] substs)
        {
            StringBuilder sb = new StringBuilder();
            List<object> newSubsts = m_DatabaseAccess.GenerateUpdate(table, columnValues, whereClause, substs, sb);
            return ExecuteNonQuery(sb.ToString(), newSubsts.ToArray());
        }

        /// <summary>
        /// Executes a command just like DatabaseAccess::ExecuteNonQuery, but
        /// part of the transaction.
        /// </summary>
        /// <param name="stmt"></param>
        /// <param name="subst"></param>
        /// <returns></returns>
        public int ExecuteNonQuery(string stmt, params object[] substs)
        {
            using (DbCommand cmd = m_DatabaseAccess.DoCreateCommand(m_Connection, stmt, substs))
            {
                cmd.Transaction = m_Transaction;
                // The flag is set before executing, so a statement that throws still leaves the
                // transaction marked for rollback on Dispose.
                m_NeedsCommit = true;
                return m_DatabaseAccess.DoExecuteNonQuery(cmd);
            }
        }
        #endregion

        #region constructors and destructors

        /// <summary>
        /// Create a new transaction.
        /// </summary>
        /// <param name="dba"></param>
        internal DatabaseTransaction(DatabaseAccess dba)
        {
            Log.TraceVerbose(DatabaseAccess.TRACE_CATEGORY, "BeginTransaction()");
            m_DatabaseAccess = dba;
            m_NeedsCommit = false;
            m_Connection = dba.GetOpenConnection();
            m_Transaction = dba.ExecuteWithRetry<DbTransaction>(() => m_Connection.BeginTransaction());
            m_NeedsCommit = false;
        }
        internal DatabaseTransaction(DatabaseAccess dba, IsolationLevel level)
        {
            Log.TraceVerbose(DatabaseAccess.TRACE_CATEGORY, "BeginTransaction()");
            m_DatabaseAccess = dba;
            m_NeedsCommit = false;
            m_Connection = dba.GetOpenConnection();
            m_Transaction = dba.ExecuteWithRetry<DbTransaction>(() => m_Connection.BeginTransaction(level));
        }

        /// <summary>
        /// Override standard "Dispose" by overriding ths method.
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(Boolean disposing)
        {
            // Uncommitted writes are rolled back before the transaction is disposed, and the
            // transaction is disposed before the connection it runs on. On the finalizer path,
            // disposing is false and nothing is touched, because the managed objects may already
            // have been finalized.
            if (disposing)
            {
                if (m_NeedsCommit)
                {
                    m_NeedsCommit = false;
                    m_Transaction.Rollback();
                }
                m_Transaction.Dispose();
                m_Connection.Dispose();
            }
        }

        /// <summary>
        /// Call to ensure a transaction is in the cleaned up state.
        /// You should generally use this method to open a transaction like:
        ///     using (DatabaseAccess da.BeginTransaction())
        ///     {
        ///        ...do work
        ///        ..commit();
        ///     }
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Destructor (to ensure proper cleanup of unmanaged resources.
        /// </summary>
        ~DatabaseTransaction()
        {
            Dispose(false);
        }
        #endregion

        public DatabaseAccess GetDatabaseAccess()
        {
            return m_DatabaseAccess;
        }
    }
}
