/*
 * Unit tests for the cloud-connect utilities: database configuration files and session-factory
 * building, SQL scripts run through an NHibernate stateless session, licence checks, and
 * deployment sizing. No database is reached: the session is a RealProxy that only records SQL, and
 * configuration tests write to a random temp directory. LicenseManager is found by name and its
 * methods are called through reflection. Renaming the type, Validate or the non-public static
 * InternalGetLicenseState therefore breaks these tests when they run, not when they compile.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Xml.Linq;
using Lorsalia.CloudConnect.Utilities;
using Lorsalia.MegaConnect.Runtime.XapApi;
using Lorsalia.Utilities.Generic;
using NHibernate;
using Xunit;

namespace Tests.CloudConnect
{
    public class DbConfigurationTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own random directory.
        /// The directory is only named here, not created.
        /// </summary>
        private readonly string m_File = Path.Combine(Path.GetTempPath(), "cc-" + Guid.NewGuid().ToString("N"), "DbConnection.xml");

        [Fact]
        public void SavedAndLoadedWithThePasswordEncrypted()
        {
            // Load must later give an object that DeepCompare finds equal to this one, so server,
            // database, user and timeout all have to survive the file, not only the password.
            var cfg = new DbConfiguration(@"tcp:127.0.0.1\SQLEXPRESS", "ConnectionBroker", "sa", "s3cret!", timeout: 60);
            // The directory does not exist yet, so this test expects Save to create it.
            cfg.Save(m_File);
            var text = File.ReadAllText(m_File);
            // The secret must appear nowhere in the file, while the element below must hold
            // exactly what GetEncryptedPassword returns.
            Assert.DoesNotContain("s3cret!", text);
            Assert.Contains("<EncryptedPassword>" + cfg.GetEncryptedPassword() + "</EncryptedPassword>", text);
            Assert.True(DbConfiguration.Load(m_File).DeepCompare(cfg));
        }

        [Fact]
        public void LoadingAPlainPasswordRewritesTheFileEncrypted()
        {
            // A file written by hand with a plain Password element, the form Load is expected to
            // migrate.
            Directory.CreateDirectory(Path.GetDirectoryName(m_File));
            File.WriteAllText(m_File, "<DatabaseConfiguration><Server>s</Server><Database>d</Database><User>u</User>"
                + "<Password>pw</Password><Timeout>30</Timeout></DatabaseConfiguration>");
            var loaded = DbConfiguration.Load(m_File);
            // Load must rewrite the file itself, leaving no plain Password element behind.
            Assert.DoesNotContain("<Password>", File.ReadAllText(m_File));
            // A configuration built fresh from the same password must give the same encrypted
            // text, so the test expects equal input to encrypt to equal output.
            Assert.Equal(new DbConfiguration("s", "d", "u", "pw", timeout: 30).GetEncryptedPassword(), loaded.GetEncryptedPassword());
        }

        [Fact]
        public void ADatabaseUserNeedsAPassword()
        {
            // A user without a password is refused when the object is built, before anything can
            // be saved.
            var e = Assert.Throws<ApplicationException>(() => new DbConfiguration("s", "d", "u"));
            // Only the start of the message is checked, so any text after it may change.
            Assert.StartsWith("User and password must be non-blank", e.Message);
        }

        [Fact]
        public void SessionFactoryIsBuiltFromHibernateCfgWithTheMappingAssembly()
        {
            // No user is given here, and the assertion below expects integrated security in that
            // case.
            var cfg = new DbConfiguration("127.0.0.1", "ConnectionBroker", assembly: typeof(DbConfiguration).Assembly);
            using (var factory = cfg.CreateFactory())
            {
                // The file's connection string is replaced by one built from the configuration.
                var provider = ((NHibernate.Engine.ISessionFactoryImplementor)factory).ConnectionProvider;
                // The provider's ConnectionString is read by reflection, with flags that find it
                // whether it is public or not.
                var connection = new SqlConnectionStringBuilder((string)provider.GetType()
                    .GetProperty("ConnectionString", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(provider));
                // The three values are compared as one tuple, so a failure shows all of them at
                // once.
                Assert.Equal(("127.0.0.1", "ConnectionBroker", true), (connection.DataSource, connection.InitialCatalog, connection.IntegratedSecurity));
            }
        }
    }

    public class NHibernateUtilsTests
    {
        // A session that records the SQL it is given (there is no SQL Server here).
        private class RecordingSession : RealProxy
        {
            private readonly List<string> m_Sql;
            public RecordingSession(Type type, List<string> sql) : base(type) { m_Sql = sql; }
            /// <summary>
            /// Every call made through the transparent proxy ends up here. Only CreateSQLQuery is
            /// recorded; every other method gets the boxed 0 back.
            /// </summary>
            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                object result = 0;
                if (call.MethodName == "CreateSQLQuery")
                {
                    m_Sql.Add((string)call.Args[0]);
                    // The nested proxy shares the same list and stands in for the ISQLQuery, so
                    // calls chained on the query also land in Invoke.
                    result = new RecordingSession(typeof(ISQLQuery), m_Sql).GetTransparentProxy();
                }
                // The reply has no out arguments (null, count 0), and the call context is passed
                // back unchanged.
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }

        [Fact]
        public void ScriptIsRunInBatchesSplitOnGoLines()
        {
            var script = Path.GetTempFileName();
            // The separators vary in case and spacing ('go', '  GO ', 'Go'), and two of them in a
            // row leave an empty batch. Only two SQL strings are expected, so an empty batch must
            // never reach CreateSQLQuery.
            File.WriteAllText(script, "create table T(x int)\r\ngo\r\n  GO \r\ninsert into T values(1)\r\nGo\r\n");
            var sql = new List<string>();
            ((IStatelessSession)new RecordingSession(typeof(IStatelessSession), sql).GetTransparentProxy()).ExecuteScript(script);
            // Each batch is trimmed before comparing, so line breaks left around it do not matter.
            Assert.Equal(new[] { "create table T(x int)", "insert into T values(1)" }, sql.Select(x => x.Trim()));
        }
    }

    // No test makes a licence: each one here is refused.
    public class LicenseManagerTests
    {
        /// <summary>
        /// Found through reflection by its full name. If the name does not resolve, every test here
        /// fails.
        /// </summary>
        private static readonly Type s_LicenseManager = typeof(DbConfiguration).Assembly.GetType("Lorsalia.CloudConnect.Utilities.LicenseManager");
        /// <summary>
        /// Both Validate calls below are expected to refuse the licence, so the exact salt bytes
        /// are not what is tested.
        /// </summary>
        private static readonly byte[] s_Salt = { 1, 2, 3, 4, 5, 6, 7, 8 };

        private static XDocument SiteInfo()
        {
            // The grid and directory names match those in the licence below, so that Restriction
            // fits the site.
            return new SiteLicenseInfo { ActiveDirectoryName = "corp", GridName = "grid1", SiteKey = "site-key", CreationDate = DateTime.UtcNow }.ToXml();
        }

        [Fact]
        public void ALicenceWithAWrongSignatureIsRefused()
        {
            // The Restriction fits the site and runs 30 days ahead, but its Signature is made-up
            // 48 bytes.
            var blob = new XDocument(new XElement("License",
                new XElement("Restriction",
                    new XElement("ProductName", "LorsaliaConnect"), new XElement("LicenseType", "Issued"),
                    new XElement("GridName", "grid1"), new XElement("ActiveDirectoryName", "corp"),
                    new XElement("ExpirationDate", DateTime.UtcNow.AddDays(30).ToUtcString()), new XElement("NumberOfSessions", 10)),
                new XElement("Signature", Convert.ToBase64String(new byte[48])))).ToString();
            // Validate is public and static and takes the licence text, the site XML, the salt and
            // a flag.
            var state = (LicenseOperationState)s_LicenseManager.GetMethod("Validate").Invoke(null, new object[] { blob, SiteInfo(), s_Salt, false });
            Assert.Equal(LicenseStatus.LicenseCorrupted, state.Status);
        }

        [Fact]
        public void AMissingLicenceIsRefused()
        {
            // The licence argument is null and the dictionary from licence type to bytes is empty.
            var state = (LicenseOperationState)s_LicenseManager.GetMethod("InternalGetLicenseState", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { SiteLicenseInfo.FromXml(SiteInfo()), null, new Dictionary<LicenseType, byte[]>(), false });
            Assert.Equal(LicenseStatus.LicenseUnlicensed, state.Status);
            Assert.Equal(LicenseType.Unknown, state.License.LicenseType);
            Assert.False(state.License.IsSsoEnabled);                  // no licence turns no feature on
            Assert.False(state.License.IsDelegatedAdminEnabled);
            // Licence text that cannot be read is reported as corrupted, not as unlicensed.
            var unreadable = (LicenseOperationState)s_LicenseManager.GetMethod("Validate").Invoke(null, new object[] { "", SiteInfo(), s_Salt, false });
            Assert.Equal(LicenseStatus.LicenseCorrupted, unreadable.Status);
        }
    }

    public class DeploymentUtilitiesTests
    {
        [Fact]
        public void DeploymentIsFeasibleWhenTheContainersSuffice()
        {
            // 2 partitions x (1 backup + 1) = 4 containers on 2 machines x 2; the mirror needs a fifth
            Assert.True(DeploymentUtilities.DeploymentIsFeasible(2, 2, 1, 2, 0, false));
            // The same counts with the last flag set must be refused.
            Assert.False(DeploymentUtilities.DeploymentIsFeasible(2, 2, 1, 2, 0, true));
        }

        [Fact]
        public void OneInstancePerMachineNeedsAMachinePerCopy()
        {
            var e = Assert.Throws<ApplicationExceptionNoStack>(() => DeploymentUtilities.AssertDeploymentIsFeasible(1, 1, 2, 8, 1, false));
            // The refusal is identified by its message descriptor name, so the check does not
            // depend on translated text.
            Assert.Equal("CloudConnectUtilitiesException.MachinesAreRequired", e.TranslatableMessage.LogMessageDescriptorName);
        }
    }
}
