/*
 * Tests DatabaseAccess command building and script running. {n} placeholders become named
 * parameters, {n:s} puts text straight into the SQL, and out-of-range indexes raise translatable
 * errors. Scripts are split on GO lines and pull in ':r' includes. A small subclass accepts any
 * ADO.NET provider factory, so the first tests need no server. The script test runs on a SQLite
 * file in a temp directory that is removed afterwards.
 */
using System.Data.Common;
using System.Data.SqlClient;
using System.IO;
using Lorsalia.Utilities.Generic;
using Xunit;

namespace Tests.Data
{
    public class DatabaseAccessTests
    {
        // DatabaseAccess over a given ADO.NET provider (DatabaseAccessSqlServer's constructor needs a server).
        private class Db : DatabaseAccess
        {
            /// <summary>
            /// The factory goes to the base class, which is what lets the script test use SQLite.
            /// </summary>
            public Db(string connectionString, DbProviderFactory factory) : base(connectionString, factory) { }
            /// <summary>
            /// Empty, so nothing runs here for connection pools.
            /// </summary>
            protected override void CloseConnectionPool() { }
        }

        [Fact]
        public void PlaceholdersBecomeParametersOfTheCommand()
        {
            // The connection is never opened, so the command fails and is reported with its text and parameters.
            var db = new Db("", SqlClientFactory.Instance);
            // {0} appears twice and becomes @p0 both times. The quote in x'y goes into a parameter
            // value, not into the SQL text.
            var ex = Assert.Throws<DatabaseAccessException>(() => db.ExecuteNonQuery(new SqlConnection(),
                "update t set a = {0} where id = {1} and {2:s} and b = {0}", "x'y", 5, "c > 1"));
            Assert.Contains("sql: update t set a = @p0 where id = @p1 and c > 1 and b = @p0" + System.Environment.NewLine +
                            "sql:   @p0 => x'y" + System.Environment.NewLine + "sql:   @p1 => 5" + System.Environment.NewLine, ex.Message);
        }

        [Fact]
        public void PlaceholderOutsideTheArgumentsFails()
        {
            var db = new Db("", SqlClientFactory.Instance);
            // {1} points past the end of a one-argument list.
            var ex = Assert.Throws<TranslationException>(() => db.ExecuteNonQuery(new SqlConnection(), "select {1}", 1));
            Assert.Equal("UtilityError.ParameterTooLarge", ex.TranslatableMessage.LogMessageDescriptorName);
            // A negative index gets its own error, separate from one that is too large.
            ex = Assert.Throws<TranslationException>(() => db.ExecuteNonQuery(new SqlConnection(), "select {-1}", 1));
            Assert.Equal("UtilityError.ParameterMustBeMoreThanOrEqualZero", ex.TranslatableMessage.LogMessageDescriptorName);
        }

        [Fact]
        public void ScriptIsSplitOnGoAndIncludesFromItsDirectory()
        {
            // Mono's SQLite provider stands for the server: each batch runs as its own command.
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            try
            {
                File.WriteAllText(Path.Combine(dir, "main.sql"),
                    "create table t (a int) -- the table\nGO\ninsert into t values (1)\n  go  \ngo\n:r inc.sql\nGO\ninsert into t values (2)\n");
                File.WriteAllText(Path.Combine(dir, "inc.sql"), "insert into t values (3)\nGO\n");
                var db = new Db("Data Source=" + Path.Combine(dir, "db.sqlite"), DbProviderFactories.GetFactory("Mono.Data.Sqlite"));
                db.ExecuteScript(Path.Combine(dir, "main.sql"));
                // The filter on 4 changes nothing yet. It keeps later sums independent of whether
                // bad.sql's first batch ran before its include failed.
                Assert.Equal(6L, db.ExecuteScalar("select sum(a) from t where a <> {0}", 4));

                File.WriteAllText(Path.Combine(dir, "bad.sql"), "insert into t values (4)\nGO\n:r missing.sql\n");
                var ex = Assert.Throws<TranslationException>(() => db.ExecuteScript(Path.Combine(dir, "bad.sql")));
                Assert.Equal("UtilityError.CannotFindIncludeScript", ex.TranslatableMessage.LogMessageDescriptorName);

                // Each include of a block runs, also through the reader-only overload.
                var inc = ":r " + Path.Combine(dir, "inc.sql") + "\n";
                db.ExecuteScript(new StringReader(inc + inc));
                // Both includes add 3, so 6 + 6 = 12: a file included a second time is not
                // skipped.
                Assert.Equal(12L, db.ExecuteScalar("select sum(a) from t where a <> {0}", 4));
            }
            finally
            {
                // Runs even when an assertion fails, so the scripts and database file do not stay
                // behind.
                Directory.Delete(dir, true);
            }
        }
    }
}
