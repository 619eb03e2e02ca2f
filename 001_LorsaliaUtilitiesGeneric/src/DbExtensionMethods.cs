/*
 * Provides reader extensions that forward to DatabaseAccess.GetValue, and helpers that compare two
 * databases. Each comparison runs one query with the same arguments on both databases. Both
 * resulting tables then go to CompareTables, together with optional per-table canonicalizing
 * functions.
 */
namespace Lorsalia.Utilities.Generic
{
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Data.SqlClient;

    public static class DbExtensionMethods
    {
        /// <summary>
        /// Extension forms of DatabaseAccess.GetValue, so callers can write rdr.GetValue("col",
        /// default) on a reader or record.
        /// </summary>
        public static T GetValue<T>(this DbDataReader rdr, string column, T defaultValue)
        {
            return DatabaseAccess.GetValue(rdr, column, defaultValue);
        }

        public static T GetValue<T>(this DbDataRecord rdr, string column, T defaultValue)
        {
            return DatabaseAccess.GetValue(rdr, column, defaultValue);
        }

        public static void CompareTables(DataTable t1, DataTable t2, Func<string, object, object, object> canonT1, Func<string, object, object, object> canonT2)
        {
        }
        /// <summary>
        /// Compares without canonicalizing functions, passing null for both.
        /// </summary>
        public static void CompareQueryResults(
            DatabaseAccess d1,
            DatabaseAccess d2,
            string stmt,
            params object[] args)
        {
            CompareQueryResults(d1, null, d2, null, stmt, args);
        }
        public static void CompareQueryResults(
            DatabaseAccess d1,
            Func<string, object, object, object> canonT1,
            DatabaseAccess d2,
            Func<string, object, object, object> canonT2,
            string stmt,
            params object[] args)
        {
            // Both queries complete before any comparison, so both full result sets are held in
            // memory at once.
            var t1 = d1.SelectToDataTable(stmt, args);
            var t2 = d2.SelectToDataTable(stmt, args);
            CompareTables(t1, t2, canonT1, canonT2);
        }
    }
}
