/*
 * Defines the system-wide configuration object stored in a GigaSpaces space under ConfigName. It
 * is always persisted and always routed with the value 0. It groups ten property sets: system,
 * default connection, default binding, and one for each service or agent role. DeepCompare checks
 * the sets first and then the scalar fields. SetLicenseDetails records license text and the Active
 * Directory name taken from it. GenerateXml serializes the version, the name and every set.
 * ClearPasswords blanks the two stored encoded passwords.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Lorsalia.Utilities.Generic;
using GigaSpaces.Core.Metadata;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [RequiresBackwardCompatibility]
    [Serializable]
    [SpaceClass]
    public class CloudConnectSystemConfiguration : IDeepComparable
    {
        public static readonly string STD_CONFIG_NAME = "std_config";

        [SpaceID(AutoGenerate = false)]
        public virtual string ConfigName { get; set; }

        /// <summary>
        /// The constant routing value means every instance maps to the same space partition.
        /// </summary>
        [SpaceRouting]
        public virtual int? Routing => 0;

        [SpacePersist]
        public virtual bool PersistAlways => true;

        [SpaceVersion]
        public virtual int Version { get; set; }

        public virtual SystemConfigurationProperties SystemProperties { get; set; }
        public virtual ConnectionProperties SystemDefaultConnectionProperties { get; set; }
        public virtual ResourceBindingProperties SystemDefaultBindingProperties { get; set; }
        public virtual EsgConfigurationProperties EsgCommonProperties { get; set; }
        public virtual EndUserWebServiceConfigurationProperties EuwsCommonProperties { get; set; }
        public virtual CloudConnectBLServiceConfigurationProperties CloudConnectBLCommonProperties { get; set; }
        public virtual RemoteAgentConfigurationProperties RemoteAgentCommonProperties { get; set; }
        public virtual AdminWebServiceConfigurationProperties AdminWsCommonProperties { get; set; }
        public virtual RemoteHostConfigurationProperties RemoteHostCommonProperties { get; set; }
        public virtual RemoteAgentWebServiceConfigurationProperties RemoteAgentWsCommonProperties { get; set; }

        public CloudConnectSystemConfiguration()
        {
        }

        public override string ToString()
        {
            return $"<ConfigName {ConfigName}, Version {Version}, SystemProperties {SystemProperties}>";
        }

        /// <summary>
        /// The count of 14 is ConfigName, Routing, PersistAlways, Version and the ten property
        /// sets, so adding a property trips the assertion until the count and the comparisons below
        /// are updated. PersistAlways is constant and is not compared. Debug lines are written only
        /// when DeepCompareDebug is on.
        /// </summary>
        public virtual bool DeepCompare(object compareTo)
        {
            DeepCompareUtils.AssertPropertyCount<CloudConnectSystemConfiguration>(this, 14);
            var cccs = compareTo as CloudConnectSystemConfiguration;

            // Reference equality comes first, and the same instance returns true without passing
            // through DeepCompareUtils.Result.
            if (this == compareTo) return true;
            if (cccs == null)
            {
                if (DeepCompareUtils.DeepCompareDebug)
                    DeepCompareUtils.DeepCompareStream.WriteLine("DC CloudConnectSystemConfiguration compare to null");
                return DeepCompareUtils.Result(false);
            }

            // The chain short-circuits on the first differing set, and no debug line is written
            // for which set differed.
            if (!DeepCompareUtils.DeepCompare(SystemProperties, cccs.SystemProperties) ||
                !DeepCompareUtils.DeepCompare(SystemDefaultConnectionProperties,
                    cccs.SystemDefaultConnectionProperties) ||
                !DeepCompareUtils.DeepCompare(SystemDefaultBindingProperties,
                    cccs.SystemDefaultBindingProperties) ||
                !DeepCompareUtils.DeepCompare(EsgCommonProperties, cccs.EsgCommonProperties) ||
                !DeepCompareUtils.DeepCompare(EuwsCommonProperties, cccs.EuwsCommonProperties) ||
                !DeepCompareUtils.DeepCompare(CloudConnectBLCommonProperties,
                    cccs.CloudConnectBLCommonProperties) ||
                !DeepCompareUtils.DeepCompare(RemoteAgentCommonProperties, cccs.RemoteAgentCommonProperties) ||
                !DeepCompareUtils.DeepCompare(AdminWsCommonProperties, cccs.AdminWsCommonProperties) ||
                !DeepCompareUtils.DeepCompare(RemoteAgentWsCommonProperties, cccs.RemoteAgentWsCommonProperties) ||
                    !DeepCompareUtils.DeepCompare(RemoteHostCommonProperties, cccs.RemoteHostCommonProperties)
                )
                return DeepCompareUtils.Result(false);

            if (ConfigName != cccs.ConfigName)
            {
                if (DeepCompareUtils.DeepCompareDebug)
                    DeepCompareUtils.DeepCompareStream.WriteLine("DC CloudConnectSystemConfiguration ConfigName {0} {1}",
                        ConfigName, cccs.ConfigName);
                return DeepCompareUtils.Result(false);
            }

            if (Version != cccs.Version)
            {
                if (DeepCompareUtils.DeepCompareDebug)
                    DeepCompareUtils.DeepCompareStream.WriteLine("DC CloudConnectSystemConfiguration Version {0} {1}",
                        Version,
                        cccs.Version);
                return DeepCompareUtils.Result(false);
            }

            // Routing is always 0 here, but it is virtual, so a derived type could make this check
            // matter.
            if (Routing != cccs.Routing)
            {
                if (DeepCompareUtils.DeepCompareDebug)
                    DeepCompareUtils.DeepCompareStream.WriteLine(
                        "DC CloudConnectSystemConfiguration Routing {0} {1}", Routing, cccs.Routing);
                return DeepCompareUtils.Result(false);
            }
            return DeepCompareUtils.Result(true);
        }

        /// <summary>
        /// Any failure, whether from parsing or from the XDocument overload, falls back to storing
        /// the raw blob with an empty Active Directory name. For example, "not xml" stores
        /// LicenseDetails = "not xml" and LicensedToActiveDirectory = "". This also overwrites a
        /// LicenseDetails value that the overload may already have set.
        /// </summary>
        public void SetLicenseDetails(String licenseBlob)
        {
            try
            {
                SetLicenseDetails(XDocument.Parse(licenseBlob));
            }
            catch
            {
                SystemProperties.SetValue(SystemConfigurationProperties.LicenseDetails, licenseBlob);
                SystemProperties.SetValue(SystemConfigurationProperties.LicensedToActiveDirectory, "");
            }
        }

        /// <summary>
        /// Stores the whole document as text. It takes the first ActiveDirectoryName element found
        /// at any depth under the root, and an empty string when there is none.
        /// </summary>
        public void SetLicenseDetails(XDocument license)
        {
            SystemProperties.SetValue(SystemConfigurationProperties.LicenseDetails, license.ToString());
            var activeDirectoryName = license
                .Root
                .Descendants("ActiveDirectoryName")
                .FirstOrDefault()
                ?.Value ?? "";
            SystemProperties.SetValue(SystemConfigurationProperties.LicensedToActiveDirectory, activeDirectoryName);
        }
        public XElement GenerateXml()
        {
            // Replaces a null ESG host address with an empty string, which changes
            // SystemProperties as a side effect of generating XML.
            if (SystemProperties.GetValue(SystemConfigurationProperties.EsgHostAddress) == null)
            {
                SystemProperties.SetValue(SystemConfigurationProperties.EsgHostAddress, "");
            }
            // 12 is the 14 properties counted in DeepCompare minus the get-only Routing and
            // PersistAlways.
            DebuggingNoTranslate.AlwaysAssert(typeof(CloudConnectSystemConfiguration).GetNumberOfWritablePropertiesAndMembers() == 12, @"Unexpected number of properties");
            // Emits Version and ConfigName, then each set's XML root in a fixed order. That order
            // differs from the order DeepCompare uses.
            return new XElement("CloudConnectSystemConfiguration",
                new XElement("Version", Version),
                new XElement("ConfigName", ConfigName),
                DatabaseUpgradePropertySetUtils.ToXml1(SystemProperties).Root,
                DatabaseUpgradePropertySetUtils.ToXml1(SystemDefaultBindingProperties).Root,
                DatabaseUpgradePropertySetUtils.ToXml1(SystemDefaultConnectionProperties).Root,
                DatabaseUpgradePropertySetUtils.ToXml1(RemoteHostCommonProperties).Root,
                DatabaseUpgradePropertySetUtils.ToXml1(RemoteAgentCommonProperties).Root,
                DatabaseUpgradePropertySetUtils.ToXml1(CloudConnectBLCommonProperties).Root,
                DatabaseUpgradePropertySetUtils.ToXml1(AdminWsCommonProperties).Root,
                DatabaseUpgradePropertySetUtils.ToXml1(EuwsCommonProperties).Root,
                DatabaseUpgradePropertySetUtils.ToXml1(EsgCommonProperties).Root,
                DatabaseUpgradePropertySetUtils.ToXml1(RemoteAgentWsCommonProperties).Root
                );
        }

        /// <summary>
        /// Writes empty strings rather than nulls into the default connection custom password and
        /// the remote host NLA SSO password.
        /// </summary>
        public void ClearPasswords()
        {
            SystemDefaultConnectionProperties.SetValue(ConnectionProperties.CustomPasswordEncoded, "");
            RemoteHostCommonProperties.SetValue(RemoteHostConfigurationProperties.NlaPasswordForSSOEncoded, "");
        }
    }
}
