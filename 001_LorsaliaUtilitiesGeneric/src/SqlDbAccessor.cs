/*
 * Wraps one integrated-security connection string for a server and database. Each call opens its
 * own connection through DatabaseUtilities, runs one statement with name/value parameter pairs,
 * and disposes the connection before returning. No connection is kept between calls.
 */
using System.Data.SqlClient;

namespace Lorsalia.Utilities.Generic
{
    public class SqlDbAccessor
    {
        private string m_ConnectionString;

        public SqlDbAccessor(string server, string database)
        {
            m_ConnectionString = DatabaseUtilities.MakeConnectionString(server, database);
        }

        /// <summary>
        /// The caller owns the returned connection and must dispose it.
        /// </summary>
        public SqlConnection GetOpenConnection()
        {
            return DatabaseUtilities.GetOpenConnection(m_ConnectionString);
        }

        public object ExecuteScalar(string stmt, params object[] variablesAndValues)
        {
            using (SqlConnection con = GetOpenConnection())
            {
                return con.ExecuteScalar(stmt, variablesAndValues);
            }
        }

        /// <summary>
        /// Any execution failure arrives as the ApplicationException produced by the
        /// DatabaseUtilities extension.
        /// </summary>
        public int ExecuteNonQuery(string stmt, params object[] variablesAndValues)
        {
            using (SqlConnection con = GetOpenConnection())
            {
                return con.ExecuteNonQuery(stmt, variablesAndValues);
            }
        }
    }
}
