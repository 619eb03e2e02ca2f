/*
 * Declares the typed keys for system-wide settings held in a SpacePropertySet. These include
 * logging, licensing, keep-alive and lost-contact thresholds, session timeouts, reporting limits
 * and remote host group update intervals. The definition is loaded once, when the type is
 * initialized, from SystemConfigurationPropertyDefinition.xml in the assembly directory. The
 * custom types for CcLogFilter, ActiveDirectoryList and LoginRolesList are registered with it.
 * Every instance shares that definition, through both Definition() and the static property. Each
 * key uses AllowablePropertyComputation.Min and takes its name from its field through nameof.
 */
using System;
using Lorsalia.Utilities.Generic;
// ReSharper disable ArrangeAccessorOwnerBody

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [Serializable, RequiresBackwardCompatibility]
    public class SystemConfigurationProperties : SpacePropertySet
    {
        /// <summary>
        /// Passes the same container type and id to both base parameter pairs, so an instance is
        /// its own container on both sides.
        /// </summary>
        public SystemConfigurationProperties(LogMessageDescriptorNoArgs name, bool rootOfInheritanceTree, PropertySetContainerType containerType, string containerId)
            : base(name, rootOfInheritanceTree, containerType, containerId, containerType, containerId)
        {
            // rootOfInheritanceTree must be true; a false value fails this assertion.
            Debugging.AlwaysAssert(RuntimeClientServerInterfaceError.RootOfInheritanceTreeMustBeTrueForRadiusConfigurationProperties, rootOfInheritanceTree);
        }

        public override PropertySetDefinition Definition()
        {
            return sm_PropertySetDefinition;
        }

        public static PropertySetDefinition PropertySetDefinition => sm_PropertySetDefinition;

        /// <summary>
        /// The custom type arguments let the definition handle values that are not plain
        /// primitives. LoggingConfiguration, typed CcLogFilter, depends on this registration.
        /// </summary>
        private static readonly PropertySetDefinition sm_PropertySetDefinition = new PropertySetDefinition(FileUtilities.FindInCurrentAssemblyDirectory("SystemConfigurationPropertyDefinition.xml", true), CcLogFilterCustomType.CustomType, ActiveDirectoryListCustomType.CustomType, LoginRolesListCustomType.CustomType);

        /// <summary>
        /// Field names are key names through nameof, so renaming a field changes the key it reads
        /// and writes.
        /// </summary>
        public static readonly PropertySetKey<string> OrganizationName = PropertySetKey<string>.Create(nameof(OrganizationName), AllowablePropertyComputation.Min);
        public static readonly PropertySetKey<string> DefaultLanguage = PropertySetKey<string>.Create(nameof(DefaultLanguage), AllowablePropertyComputation.Min);
        public static readonly PropertySetKey<string> EsgHostAddress = PropertySetKey<string>.Create(nameof(EsgHostAddress), AllowablePropertyComputation.Min);
        /// <summary>
        /// A plain integer factor, unlike the keys beside it whose names state a unit such as Sec,
        /// Kb or Mb.
        /// </summary>
        public static readonly PropertySetKey<int> EndUserSessionTimeoutKaMultiplier = PropertySetKey<int>.Create(nameof(EndUserSessionTimeoutKaMultiplier), AllowablePropertyComputation.Min);
        public static readonly PropertySetKey<int> LicenseStatusCheckIntervalSec = PropertySetKey<int>.Create(nameof(LicenseStatusCheckIntervalSec), AllowablePropertyComputation.Min);
        /// <summary>
        /// The keep-alive keys count missed keep-alives.
        /// RemoteHostTransitionToLostContactIntervalSec is in seconds, so the remote-host pair
        /// mixes a time and a count.
        /// </summary>
        public static readonly PropertySetKey<int> StandaloneServerTransitionToLostContactNumberMissedKeepAlives = PropertySetKey<int>.Create(nameof(StandaloneServerTransitionToLostContactNumberMissedKeepAlives), AllowablePropertyComputation.Min);
        public static readonly PropertySetKey<int> RemoteHostTransitionToLostContactIntervalSec = PropertySetKey<int>.Create(nameof(RemoteHostTransitionToLostContactIntervalSec), AllowablePropertyComputation.Min);
        public static readonly PropertySetKey<int> RemoteHostTransitionToLostContactNumberMissedKeepAlives = PropertySetKey<int>.Create(nameof(RemoteHostTransitionToLostContactNumberMissedKeepAlives), AllowablePropertyComputation.Min);
        public static readonly PropertySetKey<int> LaunchRequestExpirationSec = PropertySetKey<int>.Create(nameof(LaunchRequestExpirationSec), AllowablePropertyComputation.Min);
        public static readonly PropertySetKey<int> EndUserSessionIdleTimeoutSec = PropertySetKey<int>.Create(nameof(EndUserSessionIdleTimeoutSec), AllowablePropertyComputation.Min);
        public static readonly PropertySetKey<string> LicensedToActiveDirectory = PropertySetKey<string>.Create(nameof(LicensedToActiveDirectory), AllowablePropertyComputation.Min);
        public static readonly PropertySetKey<int> TimeAcceleration = PropertySetKey<int>.Create(nameof(TimeAcceleration), AllowablePropertyComputation.Min);
        public static readonly PropertySetKey<int> OfferPasswordChangeWithinExpirationDays = PropertySetKey<int>.Create(nameof(OfferPasswordChangeWithinExpirationDays), AllowablePropertyComputation.Min);
        /// <summary>
        /// Typed CcLogFilter rather than string, so its value goes through the custom type
        /// registered in the definition above.
        /// </summary>
        public static readonly PropertySetKey<CcLogFilter> LoggingConfiguration = PropertySetKey<CcLogFilter>.Create(nameof(LoggingConfiguration), AllowablePropertyComputation.Min);
        /// <summary>
        /// The two bool keys turn console output and debug-stream output on or off separately from
        /// the filter above.
        /// </summary>
        public static readonly PropertySetKey<bool> LoggingToConsole = PropertySetKey<bool>.Create(nameof(LoggingToConsole), AllowablePropertyComputation.Min);
        public static readonly PropertySetKey<bool> LoggingToDebugStream = PropertySetKey<bool>.Create(nameof(LoggingToDebugStream), AllowablePropertyComputation.Min);
        public static readonly PropertySetKey<string> LicenseDetails = PropertySetKey<string>.Create(nameof(LicenseDetails), AllowablePropertyComputation.Min);
        public static readonly PropertySetKey<string> InstallationSettings = PropertySetKey<string>.Create(nameof(InstallationSettings), AllowablePropertyComputation.Min);
        public static readonly PropertySetKey<bool> DebugTranslation = PropertySetKey<bool>.Create(nameof(DebugTranslation), AllowablePropertyComputation.Min);
        /// <summary>
        /// Sized per partition, so the total history held grows with the number of partitions.
        /// </summary>
        public static readonly PropertySetKey<int> RecentLaunchHistorySizePerPartition = PropertySetKey<int>.Create(nameof(RecentLaunchHistorySizePerPartition), AllowablePropertyComputation.Min);
        public static readonly PropertySetKey<string> AnalyticsUrl = PropertySetKey<string>.Create(nameof(AnalyticsUrl), AllowablePropertyComputation.Min);
        /// <summary>
        /// The units are in the names: seconds for the query timeout, kilobytes for the XLSX size
        /// and megabytes for the database limit.
        /// </summary>
        public static readonly PropertySetKey<int> ReportSqlQueryTimeoutSeconds = PropertySetKey<int>.Create(nameof(ReportSqlQueryTimeoutSeconds), AllowablePropertyComputation.Min);
        public static readonly PropertySetKey<int> MaximumReportXlsxSizeKb = PropertySetKey<int>.Create(nameof(MaximumReportXlsxSizeKb), AllowablePropertyComputation.Min);
        public static readonly PropertySetKey<int> SoftDbSizeLimitMb = PropertySetKey<int>.Create(nameof(SoftDbSizeLimitMb), AllowablePropertyComputation.Min);
        public static readonly PropertySetKey<int> ActiveDirectoryConnectionMaxPoolSize = PropertySetKey<int>.Create(nameof(ActiveDirectoryConnectionMaxPoolSize), AllowablePropertyComputation.Min);
        public static readonly PropertySetKey<bool> SecureBlazeFileEnabled = PropertySetKey<bool>.Create(nameof(SecureBlazeFileEnabled), AllowablePropertyComputation.Min);
        /// <summary>
        /// The lease length is in seconds, like the other keys ending in Sec.
        /// </summary>
        public static readonly PropertySetKey<int> SsoSettingsLeaseSec = PropertySetKey<int>.Create(nameof(SsoSettingsLeaseSec), AllowablePropertyComputation.Min);
        public static readonly PropertySetKey<bool> PreserveClientName = PropertySetKey<bool>.Create(nameof(PreserveClientName), AllowablePropertyComputation.Min);
        /// <summary>
        /// This is an int with no unit in its name; the definition file decides how it is read.
        /// </summary>
        public static readonly PropertySetKey<int> AutoMarkAsDisconnectedDelay = PropertySetKey<int>.Create(nameof(AutoMarkAsDisconnectedDelay), AllowablePropertyComputation.Min);
        public static readonly PropertySetKey<string> KerberosAuthenticationSPN = PropertySetKey<string>.Create(nameof(KerberosAuthenticationSPN), AllowablePropertyComputation.Min);
        /// <summary>
        /// Managed and unmanaged remote host groups each have their own update interval in seconds,
        /// so each can be tuned alone.
        /// </summary>
        public static readonly PropertySetKey<int> RemoteHostGroupManagedUpdateIntervalSec = PropertySetKey<int>.Create(nameof(RemoteHostGroupManagedUpdateIntervalSec), AllowablePropertyComputation.Min);
        public static readonly PropertySetKey<int> RemoteHostGroupUnmanagedUpdateIntervalSec = PropertySetKey<int>.Create(nameof(RemoteHostGroupUnmanagedUpdateIntervalSec), AllowablePropertyComputation.Min);
    }
}
