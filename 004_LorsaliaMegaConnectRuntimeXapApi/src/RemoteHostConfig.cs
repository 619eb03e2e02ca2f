/*
 * Describes a remote host as a versioned GigaSpaces entry keyed by a caller-supplied RemoteHostId.
 * Most host details are not stored separately but read on demand from ConfigProperties with
 * GetLocalValueNoInheritanceCheck, yielding null when no property set is attached. Several of
 * these are space-indexed so the space can query by them. VersionStatus grades the host's build
 * against per-OS thresholds, and two excluded flags test the build for feature support.
 * RemoteAgentConfig follows the same standalone-server pattern as the other server configs.
 * ResourcesToCheckCustomType supplies a property-set type descriptor exposed through one static
 * instance.
 */
using System;
using System.Collections.Generic;
using GigaSpaces.Core.Metadata;
using Lorsalia.Utilities.Generic;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [SpaceClass, Serializable]
    [RequiresBackwardCompatibility]
    public class RemoteHostConfig : IDeepComparable
    {
        #region Properties
        /// <summary>
        /// With AutoGenerate off, the space uses the value set here as the entry's id, so it must
        /// be assigned before the entry is written.
        /// </summary>
        [SpaceID(AutoGenerate = false)]
        public virtual string RemoteHostId { get; set; }

        [SpaceVersion]
        public virtual int Version { get; set; }

        /// <summary>
        /// The getter is fixed at true and has no setter, so every RemoteHostConfig is marked for
        /// persistence.
        /// </summary>
        [SpacePersist]
        public virtual bool PersistAlways
        {
            get
            {
                return true;
            }
        }

        public virtual string VDIinstanceId { get; set; }

        public virtual string VDIremoteHostGroupId { get; set; }

        public virtual RemoteHostConfigurationProperties ConfigProperties { get; set; }

        public virtual RemoteHostState? LastRecordedState { get; set; }

        [SpaceIndex(Type = SpaceIndexType.Basic)]
        public virtual DateTime? LastRecordedStateTime { get; set; }

        [SpaceIndex(Type = SpaceIndexType.Basic)]
        public virtual string HostName
        {
            // Reads only the value set locally on ConfigProperties, and returns null when no
            // property set is attached.
            get
            {
                if (ConfigProperties != null)
                {
                    return ConfigProperties.GetLocalValueNoInheritanceCheck<string>(RemoteHostConfigurationProperties.HostName);
                }
                return null;
            }
        }

        [SpaceIndex(Type = SpaceIndexType.Basic)]
        public string AssignedToUserLc
        {
            // The stored user name is lower-cased with the invariant culture, for example "ADMIN"
            // becomes "admin", so index lookups can match regardless of case; an unset user stays
            // null through the ?. operator.
            get
            {
                if (ConfigProperties != null)
                {
                    return ConfigProperties.GetLocalValueNoInheritanceCheck<string>(RemoteHostConfigurationProperties.AssignedToUser)?.ToLowerInvariant();
                }
                return null;
            }
        }

        [SpaceIndex(Type = SpaceIndexType.Basic)]
        public virtual string DomainQualifiedHostName
        {
            get
            {
                if (ConfigProperties != null)
                {
                    return ConfigProperties.GetLocalValueNoInheritanceCheck<string>(RemoteHostConfigurationProperties.DomainQualifiedHostName);
                }
                return null;
            }
        }

        public bool? IsClientless
        {
            // When ConfigProperties is null the whole expression is null; otherwise the bool read
            // is lifted to bool?.
            get { return ConfigProperties?.GetLocalValueNoInheritanceCheck<bool>(RemoteHostConfigurationProperties.IsClientless); }
        }

        [SpaceIndex(Type = SpaceIndexType.Basic)]
        public virtual string IpAddress
        {
            get
            {
                if (ConfigProperties != null)
                {
                    return ConfigProperties.GetLocalValueNoInheritanceCheck<string>(RemoteHostConfigurationProperties.IpAddress);
                }
                return null;
            }
        }

        public HostType? HostType
        {
            get
            {
                if (ConfigProperties != null)
                {
                    // The host type comes from the AgentType key of the property set.
                    return ConfigProperties.GetLocalValueNoInheritanceCheck<HostType>(RemoteHostConfigurationProperties.AgentType);
                }
                return null;
            }
        }

        [SpaceIndex(Type = SpaceIndexType.Basic)]
        public HostOsType? HostOperatingSystemType
        {
            get
            {
                if (ConfigProperties != null)
                {
                    return ConfigProperties.GetLocalValueNoInheritanceCheck<HostOsType>(RemoteHostConfigurationProperties.HostOsType);
                }
                return null;
            }
        }

        [SpaceIndex(Type = SpaceIndexType.Basic)]
        public RemoteHostVersionStatus? VersionStatus
        {
            // Checks run in order: a stopped or lost-contact host is None whatever its build, a
            // missing build is UpdateRequired, then the build is compared with the two thresholds
            // for its OS. For example, a non-Windows build "7.5.1.9000" is below 7.5.1.9573 and
            // needs an update, "10.2" is below 11.0 and gets a recommendation, and "11.0" is up to
            // date.
            get
            {
                if (ConfigProperties != null)
                {
                    if (LastRecordedState == RemoteHostState.Stopped ||
                        LastRecordedState == RemoteHostState.LostContact)
                    {
                        return RemoteHostVersionStatus.None;
                    }

                    var strVersion = ConfigProperties.GetLocalValueNoInheritanceCheck<string>(RemoteHostConfigurationProperties.BuildVersion);
                    // A host that has not reported a build version is treated as needing an
                    // update.
                    if (string.IsNullOrEmpty(strVersion)) return RemoteHostVersionStatus.UpdateRequired;

                    // The Version constructor throws for a string that is not a dotted numeric
                    // version, so a malformed build value makes this getter throw.
                    var version = new Version(strVersion);
                    // Any OS value other than Windows takes the non-Windows thresholds.
                    if (ConfigProperties.GetLocalValueNoInheritanceCheck<HostOsType>(RemoteHostConfigurationProperties.HostOsType) == HostOsType.Windows)
                    {
                        if (version < WINDOWS_RH_PRIOR_TO_THIS_VERSION_UPDATE_IS_REQUIRED)
                            return RemoteHostVersionStatus.UpdateRequired;

                        if (version < WINDOWS_RH_PRIOR_TO_THIS_VERSION_UPDATE_IS_RECOMMENDED)
                            return RemoteHostVersionStatus.UpdateRecommended;
                    }
                    else
                    {
                        if (version < LINUX_RH_PRIOR_TO_THIS_VERSION_UPDATE_IS_REQUIRED)
                            return RemoteHostVersionStatus.UpdateRequired;

                        if (version < LINUX_RH_PRIOR_TO_THIS_VERSION_UPDATE_IS_RECOMMENDED)
                            return RemoteHostVersionStatus.UpdateRecommended;
                    }

                    return RemoteHostVersionStatus.UpToDate;
                }

                return null;
            }
        }

        [SpaceIndex(Type = SpaceIndexType.Basic)]
        public virtual string TenantId { get; set; }

        public virtual List<string> HostClassificationTags { get; set; }

        /// <summary>
        /// Null and false both make IfEnabled return null.
        /// </summary>
        public virtual bool? InUse { get; set; }
        #endregion Properties

        public RemoteHostConfig()
        {
        }

        public override string ToString()
        {
            return string.Format(
                "<RemoteHostConfig RemoteHostId={0}, Version={1}, PersistAlways={2}, HostName='{3}', InUse={4}, DomainQualifiedHostName='{5}', IpAddress='{6}', TenantId='{7}', HostClassificationTags='{8}'>",
                RemoteHostId, Version, PersistAlways, HostName, InUse, DomainQualifiedHostName, IpAddress, TenantId,
                HostClassificationTags?.CslString());
        }

        public virtual bool DeepCompare(object compareTo)
        {
            // The class declares 21 properties, so this literal has to change whenever a property
            // is added or removed.
            DeepCompareUtils.AssertPropertyCount<RemoteHostConfig>(this, 21);
            var r = compareTo as RemoteHostConfig;
            // The same instance matches at once; otherwise property sets and tag lists go through
            // DeepCompareUtils, and the other fields, including computed ones such as HostName and
            // AssignedToUserLc, are compared by value.
            return DeepCompareUtils.Result(
                ReferenceEquals(this, compareTo) ||
                (
                    r != null &&
                    RemoteHostId == r.RemoteHostId &&
                    Version == r.Version &&
                    DeepCompareUtils.DeepCompare(ConfigProperties, r.ConfigProperties) &&
                    HostName == r.HostName &&
                    DomainQualifiedHostName == r.DomainQualifiedHostName &&
                    IpAddress == r.IpAddress &&
                    TenantId == r.TenantId &&
                    DeepCompareUtils.DeepCompare(HostClassificationTags, r.HostClassificationTags) &&
                    InUse == r.InUse &&
                    LastRecordedState == r.LastRecordedState &&
                    HostType == r.HostType &&
                    LastRecordedStateTime == r.LastRecordedStateTime &&
                    AssignedToUserLc == r.AssignedToUserLc &&
                    SupportsAppLaunch == r.SupportsAppLaunch &&
                    VDIinstanceId == r.VDIinstanceId &&
                    VDIremoteHostGroupId == r.VDIremoteHostGroupId &&
                    IsClientless == r.IsClientless
                )
            );
        }

        public RemoteHostConfig IfEnabled()
        {
            // Returns this only when InUse is true, so a caller can discard disabled hosts with a
            // single null check.
            return InUse != null && (bool)InUse ? this : null;
        }

        /// <summary>
        /// System.Version compares component by component, with an undefined component ranking
        /// below zero, so Windows "7.4.9" is below 7.5 and requires an update, while "7.5" and
        /// "7.5.0" do not.
        /// </summary>
        private static readonly System.Version WINDOWS_RH_PRIOR_TO_THIS_VERSION_UPDATE_IS_REQUIRED = new Version("7.5");
        private static readonly Version WINDOWS_RH_PRIOR_TO_THIS_VERSION_UPDATE_IS_RECOMMENDED = new Version("11.0");
        private static readonly Version LINUX_RH_PRIOR_TO_THIS_VERSION_UPDATE_IS_REQUIRED = new Version("7.5.1.9573");
        private static readonly Version LINUX_RH_PRIOR_TO_THIS_VERSION_UPDATE_IS_RECOMMENDED = new Version("11.0");

        /// <summary>
        /// Minimum non-Windows builds for launching applications and for long command-line
        /// arguments, used by the two flags below.
        /// </summary>
        private static readonly Version LINUX_RA_SUPPORTS_APP_LAUNCH = new Version("7.6.1.0");
        private static readonly Version LINUX_RA_SUPPORTS_LONG_ARGS = new Version("8.2.0.0");

        [SpaceExclude]
        public bool SupportsAppLaunch => ConfigProperties != null &&
                                         (ConfigProperties.GetValue<HostOsType>(RemoteHostConfigurationProperties.HostOsType) ==
                                          HostOsType.Windows ||
                                          (!string.IsNullOrEmpty(ConfigProperties.GetValue<string>(RemoteHostConfigurationProperties.BuildVersion)) &&
                                          new Version(ConfigProperties.GetValue<string>(RemoteHostConfigurationProperties.BuildVersion)) >=
                                          LINUX_RA_SUPPORTS_APP_LAUNCH));

        [SpaceExclude]
        public bool SupportsLongCmdLine => ConfigProperties != null &&
                                         (ConfigProperties.GetValue<HostOsType>(RemoteHostConfigurationProperties.HostOsType) ==
                                          HostOsType.Windows ||
                                          (!string.IsNullOrEmpty(ConfigProperties.GetValue<string>(RemoteHostConfigurationProperties.BuildVersion)) &&
                                          new Version(ConfigProperties.GetValue<string>(RemoteHostConfigurationProperties.BuildVersion)) >=
                                          LINUX_RA_SUPPORTS_LONG_ARGS));
    }

    [SpaceClass, Serializable]
    [RequiresBackwardCompatibility]
    public class RemoteAgentConfig : StandaloneServerConfig, IDeepComparable
    {
        public virtual RemoteAgentConfigurationProperties ConfigProperties { get; set; }

       
        #region Constructors

        public RemoteAgentConfig()
        {
        }
        #endregion Constructors

        public override string ToString()
        {
            return string.Format(
                "<RemoteAgentConfig ServerId {0}, Version {1}, PersistAlways {2}, ConfigProperties {3}, InUse {4} HostName='{5}', DomainQualifiedHostName='{6}', IpAddress='{7}'>",
                StandaloneServerId,
                Version,
                PersistAlways,
                ConfigProperties,
                InUse, HostName, DomainQualifiedHostName, IpAddress);
        }

        public override bool DeepCompare(object compareTo)
        {
            // The expected count is the base class's count plus one, for ConfigProperties declared
            // here.
            DeepCompareUtils.AssertPropertyCount<RemoteAgentConfig>(this, BasePropertyCount + 1);
            var r = compareTo as RemoteAgentConfig;
            // The same instance matches at once; otherwise the other object must be a
            // RemoteAgentConfig with deep-equal ConfigProperties that also passes the base
            // comparison.
            return DeepCompareUtils.Result(
                ReferenceEquals(this, compareTo) ||
                (
                    r != null &&
                    DeepCompareUtils.DeepCompare(ConfigProperties, r.ConfigProperties) &&
                    base.DeepCompare(r)
                )
            );
        }

        public override StandaloneServerType StandaloneServerType
        {
            get { return StandaloneServerType.RemoteAgent; }
        }

        public RemoteAgentConfig IfEnabled()
        {
            // A null InUse counts as disabled, and the cast only runs once a value is known to
            // exist.
            return InUse != null && (bool)InUse ? this : null;
        }
    }

    [Serializable]
    [RequiresBackwardCompatibility]
    public class ResourcesToCheckCustomType : SimpleTypeInfo<ResourcesToCheck>
    {
        /// <summary>
        /// The constructor is private and passes null for both base arguments, so other code uses
        /// the descriptor through the static CustomType field.
        /// </summary>
        private ResourcesToCheckCustomType()
            : base(null, null)
        {
        }

        public override Object Parse(String value)
        {
            return null;
        }

        public override String Render(Object value)
        {
            return "";
        }

        // Deep copy utility methods for properties which are reference types 
        public override Object DeepCopy(Object val)
        {
            return DeepCopyWithSerialization(val);
        }

        /// <summary>
        /// This single instance is the descriptor that other code uses, typed as
        /// PropertySetTypeInfo.
        /// </summary>
        public static readonly PropertySetTypeInfo CustomType = new ResourcesToCheckCustomType();
    }
}
