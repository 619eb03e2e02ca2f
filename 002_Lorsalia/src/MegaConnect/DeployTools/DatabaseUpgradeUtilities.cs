using System;
using System.Linq;
using NHibernate;
using NHibernate.SqlCommand;
using Lorsalia.Utilities;
using System.Security.Cryptography;
using Lorsalia.CloudConnect.Utilities;

namespace Lorsalia.MegaConnect.DeployTools
{
    /// <summary>
    /// Each setting is one row in CloudConnectSystemProperties, keyed by PropertyName, with its
    /// value in PropertyValue.
    /// </summary>
    public static class DatabaseUpgradeUtilities
    {
        static string s_updateInProgressAttr = "UpdateInProgress";
        /// <summary>
        /// Deleting before inserting keeps a single UpgradedToVersion row, so a repeated call
        /// replaces the value rather than adding a second row.
        /// </summary>
        public static void SetDbUpdatedTo(ISessionFactory factory, string versionNumber)
        {
            using (var s = factory.OpenStatelessSession())
            {
                s.CreateSQLQuery("delete from CloudConnectSystemProperties where PropertyName = 'UpgradedToVersion'").ExecuteUpdate();
                s.CreateSQLQuery("insert into  CloudConnectSystemProperties(PropertyName,PropertyValue) values(:prop, :val)")
                    .SetString("prop", "UpgradedToVersion")
                    .SetString("val", versionNumber)
                    .ExecuteUpdate();
            }
        }

        /// <summary>
        /// The presence of this row, with a non-empty value, is what GetDbVersionInfo reports as
        /// InUpgrade.
        /// </summary>
        public static void MarkUpdateInProgress(ISessionFactory factory, string upgradingTo)
        {
            using (var s = factory.OpenStatelessSession())
            {
                s.CreateSQLQuery("delete from CloudConnectSystemProperties where PropertyName = :prop").SetString("prop", s_updateInProgressAttr).ExecuteUpdate();
                s.CreateSQLQuery("insert into  CloudConnectSystemProperties(PropertyName,PropertyValue) values(:prop, :val)")
                    .SetString("prop", s_updateInProgressAttr)
                    .SetString("val", upgradingTo)
                    .ExecuteUpdate();
            }
        }

        /// <summary>
        /// Only the in-progress row is removed. UpgradedToVersion is left as it was, so it has to
        /// be set separately. If no row exists, the delete affects zero rows.
        /// </summary>
        public static void MarkUpdateComplete(ISessionFactory factory)
        {
            using (var s = factory.OpenStatelessSession())
            {
                s.CreateSQLQuery("delete from CloudConnectSystemProperties where PropertyName = :prop").SetString("prop", s_updateInProgressAttr).ExecuteUpdate();
            }
        }

        public static DbVersionInfo GetDbVersionInfo(ISessionFactory factory)
        {
            DbVersionInfo info = new DbVersionInfo();
            using (var s = factory.OpenStatelessSession())
            {
                info.CreationBuild = s.CreateSQLQuery("select PropertyValue from CloudConnectSystemProperties where PropertyName = 'DbCreationBuild'").ExecuteScalar<string>(true);
                info.UpgradedToBuild = s.CreateSQLQuery("select PropertyValue from CloudConnectSystemProperties where PropertyName = 'UpgradedToVersion'").ExecuteScalar<string>(true);
                //optional 
                info.UgradingBuild = s.CreateSQLQuery("select PropertyValue from CloudConnectSystemProperties where PropertyName = :prop").SetString("prop", s_updateInProgressAttr).ExecuteScalar<string>(true);
            }
            // The upgraded version takes precedence over the creation build. For example,
            // UpgradedToBuild "9.1.5" with CreationBuild "7.6.2" gives Version910. If neither is
            // stored, the "unknown" string matches no prefix and gives VersionUnknown.
            info.VersionString = info.UpgradedToBuild ?? info.CreationBuild ?? "unknown";
            // Each prefix includes its trailing dot, so "7.1." does not match "7.10.x". Builds
            // without a listed prefix, such as 7.4 or 8.3, fall through to VersionUnknown.
            if (info.VersionString.StartsWith("7.1."))
            {
                info.CurrentVersion = DatabaseVersion.Version710;
            }
            else if (info.VersionString.StartsWith("7.2."))
            {
                info.CurrentVersion = DatabaseVersion.Version720;
            }
            else if (info.VersionString.StartsWith("7.3."))
            {
                info.CurrentVersion = DatabaseVersion.Version730;
            }
            else if (info.VersionString.StartsWith("7.5."))
            {
                info.CurrentVersion = DatabaseVersion.Version750;
            }
            else if (info.VersionString.StartsWith("7.6."))
            {
                info.CurrentVersion = DatabaseVersion.Version760;
            }
            else if (info.VersionString.StartsWith("8.0."))
            {
                info.CurrentVersion = DatabaseVersion.Version800;
            }
            else if (info.VersionString.StartsWith("8.1."))
            {
                info.CurrentVersion = DatabaseVersion.Version810;
            }
            else if (info.VersionString.StartsWith("8.2."))
            {
                info.CurrentVersion = DatabaseVersion.Version820;
            }
            else if (info.VersionString.StartsWith("8.4."))
            {
                info.CurrentVersion = DatabaseVersion.Version840;
            }
            else if (info.VersionString.StartsWith("8.5."))
            {
                info.CurrentVersion = DatabaseVersion.Version850;
            }
            else if (info.VersionString.StartsWith("9.0."))
            {
                info.CurrentVersion = DatabaseVersion.Version900;
            }
            else if (info.VersionString.StartsWith("9.1."))
            {
                info.CurrentVersion = DatabaseVersion.Version910;
            }
            else if (info.VersionString.StartsWith("9.2."))
            {
                info.CurrentVersion = DatabaseVersion.Version920;
            }
            else if (info.VersionString.StartsWith("10.0."))
            {
                info.CurrentVersion = DatabaseVersion.Version1000;
            }
            else if (info.VersionString.StartsWith("11.0."))
            {
                info.CurrentVersion = DatabaseVersion.Version1100;
            }
            else
            {
                info.CurrentVersion = DatabaseVersion.VersionUnknown;
            }

            // A stored empty string counts as not upgrading, the same as a missing row.
            info.InUpgrade = !String.IsNullOrEmpty(info.UgradingBuild);
            return info;
        }
    }

    /// <summary>
    /// Holds the raw stored build strings together with the version and upgrade flag derived from
    /// them.
    /// </summary>
    public class DbVersionInfo
    {
        public DatabaseVersion CurrentVersion { get; set; }
        public bool InUpgrade { get; set; }
        public string VersionString { get; set; }
        public string CreationBuild { get; set; }
        public string UpgradedToBuild { get; set; }
        public string UgradingBuild { get; set; }
    }
}
