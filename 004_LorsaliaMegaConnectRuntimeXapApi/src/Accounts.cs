/*
 * Declares four serializable property-set types, one each for remote agents, remote hosts, remote
 * host groups and remote host group status, all derived from SpacePropertySet. Each class exposes
 * typed static keys, each made from a string name and an allowed computation kind. Each class also
 * holds one static definition, built once during type initialization from a named XML file lookup
 * plus either custom type info or group evaluation variables. Definition() and the static
 * PropertySetDefinition property both return that same object. The agent and host classes answer
 * GetImplicitVariableBindings, and both bind "GlobalResourceList" to the single ResourcesToCheck
 * object held in a static field of the agent class, so that object is state shared by both.
 */
using System;
using System.Collections.Generic;
using Lorsalia.Utilities.Generic;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    /// <summary>
    /// Property set for remote agent settings. Every instance shares the one static definition, so
    /// what an instance reports through Definition() does not depend on its constructor arguments.
    /// </summary>
    [Serializable]
    [RequiresBackwardCompatibility]
    public class RemoteAgentConfigurationProperties : SpacePropertySet
    {
        /// <summary>
        /// Forwards everything to the base constructor and does no work of its own. The container
        /// pair is passed twice, so a call with type T and id "c1" reaches the base as (name,
        /// rootOfInheritanceTree, T, "c1", T, "c1").
        /// </summary>
        public RemoteAgentConfigurationProperties(LogMessageDescriptorNoArgs name, bool rootOfInheritanceTree, PropertySetContainerType containerType, string containerId)
            : base(name, rootOfInheritanceTree, containerType, containerId, containerType, containerId)
        {
        }

        /// <summary>
        /// Returns the static field rather than building anything, so repeated calls and calls on
        /// different instances all yield the identical definition object.
        /// </summary>
        public override PropertySetDefinition Definition()
        {
            return sm_PropertySetDefinition;
        }

        /// <summary>
        /// Gives callers without an instance the same object that Definition() returns on an
        /// instance. Both read the one static field.
        /// </summary>
        public static PropertySetDefinition PropertySetDefinition
        {
            get { return sm_PropertySetDefinition; }
        }

        /// <summary>
        /// Each key is created once when the type initializes. The string literal, not the field
        /// name, is the name handed to Create, so renaming a field leaves the key name unchanged,
        /// while editing the literal changes it.
        /// </summary>
        public static readonly PropertySetKey<int> StandaloneServerKeepAliveFrequencySeconds = PropertySetKey<int>.Create("StandaloneServerKeepAliveFrequencySeconds", AllowablePropertyComputation.ConstantOrDerived);
        public static readonly PropertySetKey<bool> LorsaliaTeamEnabled = PropertySetKey<bool>.Create("LorsaliaTeamEnabled", AllowablePropertyComputation.ConstantOrDerived);
        public static readonly PropertySetKey<int> LorsaliaTeamServiceSessionLoginTimeoutSec = PropertySetKey<int>.Create("LorsaliaTeamServiceSessionLoginTimeoutSec", AllowablePropertyComputation.ConstantOrDerived);
        public static readonly PropertySetKey<int> LorsaliaTeamClientStartAfterServiceSessionLoginTimeoutSec = PropertySetKey<int>.Create("LorsaliaTeamClientStartAfterServiceSessionLoginTimeoutSec", AllowablePropertyComputation.ConstantOrDerived);
        public static readonly PropertySetKey<int> LorsaliaTeamServerToClientModeChangeDelaySec = PropertySetKey<int>.Create("LorsaliaTeamServerToClientModeChangeDelaySec", AllowablePropertyComputation.ConstantOrDerived);
        public static readonly PropertySetKey<int> LorsaliaTeamServerToClientMessageRetryIntervalSec = PropertySetKey<int>.Create("LorsaliaTeamServerToClientMessageRetryIntervalSec", AllowablePropertyComputation.ConstantOrDerived);
        public static readonly PropertySetKey<int> LorsaliaTeamServerLogoffDisconnectedClientSessionsTimeoutSec = PropertySetKey<int>.Create("LorsaliaTeamServerLogoffDisconnectedClientSessionsTimeoutSec", AllowablePropertyComputation.ConstantOrDerived);
        public static readonly PropertySetKey<int> ResourceSamplingRateSec = PropertySetKey<int>.Create("ResourceSamplingRateSec", AllowablePropertyComputation.ConstantOrDerived);
        public static readonly PropertySetKey<string> CredentialsProviderConfiguration = PropertySetKey<string>.Create("CredentialsProviderConfiguration", AllowablePropertyComputation.ConstantOrDerived);
        public static readonly PropertySetKey<int> MinResourceSampleSeparationSendTimeSec = PropertySetKey<int>.Create("MinResourceSampleSeparationSendTimeSec", AllowablePropertyComputation.ConstantOrDerived);
        public static readonly PropertySetKey<int> AccessServerSamplingRateSec = PropertySetKey<int>.Create("AccessServerSamplingRateSec", AllowablePropertyComputation.ConstantOrDerived);
        public static readonly PropertySetKey<int> ResourceSamplingNum = PropertySetKey<int>.Create("ResourceSamplingNum", AllowablePropertyComputation.ConstantOrDerived);
        public static readonly PropertySetKey<int> NotificationThresholdPercent = PropertySetKey<int>.Create("NotificationThresholdPercent", AllowablePropertyComputation.ConstantOrDerived);
        /// <summary>
        /// This is the only key in this class created with AssignedAspect. Every other key here
        /// uses ConstantOrDerived.
        /// </summary>
        public static readonly PropertySetKey<ResourcesToCheck> ResourcesToCheck = PropertySetKey<ResourcesToCheck>.Create("ResourcesToCheck", AllowablePropertyComputation.AssignedAspect);
        public static readonly PropertySetKey<CcLogFilter> LoggingConfiguration = PropertySetKey<CcLogFilter>.Create("LoggingConfiguration", AllowablePropertyComputation.ConstantOrDerived);
        public static readonly PropertySetKey<int> CheckResourcesExistanceSamplingRateSec = PropertySetKey<int>.Create("CheckResourcesExistanceSamplingRateSec", AllowablePropertyComputation.ConstantOrDerived);
        /// <summary>
        /// The key's value type is a mutable List&lt;string&gt;. The key is shared by all
        /// instances, but whatever list is stored for it is not protected by the readonly field.
        /// </summary>
        public static readonly PropertySetKey<List<string>> WebServerAddressList = PropertySetKey<List<string>>.Create("WebServerAddressList", AllowablePropertyComputation.ConstantOrDerived);
        public static readonly PropertySetKey<int> KeepAliveFrequencySecondsT1 = PropertySetKey<int>.Create("KeepAliveFrequencySecondsT1", AllowablePropertyComputation.ConstantOrDerived);

        /// <summary>
        /// Static field initializers run in textual order, so all the keys above exist before this
        /// definition is built. Moving this declaration above them would change that order. The
        /// definition is built from the lookup of "RemoteAgentPropertyDefinition.xml" with the flag
        /// true, plus the two custom type infos for ResourcesToCheck and CcLogFilter.
        /// </summary>
        private static PropertySetDefinition sm_PropertySetDefinition = new PropertySetDefinition(FileUtilities.FindInCurrentAssemblyDirectory("RemoteAgentPropertyDefinition.xml",
             true),
             new PropertySetTypeInfo[] { ResourcesToCheckCustomType.CustomType, CcLogFilterCustomType.CustomType }
             );
        /// <summary>
        /// This field is public, static and not readonly, and the host class reads it too.
        /// Reassigning it changes what both classes bind as "GlobalResourceList" from then on.
        /// </summary>
        public static ResourcesToCheck s_CurrentResourcesToCheck = new ResourcesToCheck();

        /// <summary>
        /// Builds a fresh dictionary on every call and does not read propertyName, so every
        /// property gets the same two bindings.
        /// </summary>
        public override IDictionary<string, object> GetImplicitVariableBindings(string propertyName)
        {
            // LocalHostDnsName is computed anew on each call. GlobalResourceList captures whatever
            // object s_CurrentResourcesToCheck references at that moment. For example, if the
            // field is reassigned to X, dictionaries returned earlier still hold the old object
            // and later calls hold X.
            return new Dictionary<string, object>
            {
                { "LocalHostDnsName", NetworkUtilities.LocalhostDomainQualifiedName(true) },
                { "GlobalResourceList", s_CurrentResourcesToCheck },
            };
        }
    }

    /// <summary>
    /// Property set for a single remote host. The structure matches the agent class: static keys,
    /// one shared static definition, and implicit bindings.
    /// </summary>
    [Serializable]
    [RequiresBackwardCompatibility]
    public class RemoteHostConfigurationProperties : SpacePropertySet
    {
        /// <summary>
        /// Pure pass-through to the base constructor. containerType and containerId fill both
        /// container pairs of the six-argument base call.
        /// </summary>
        public RemoteHostConfigurationProperties(LogMessageDescriptorNoArgs name, bool isRoot, PropertySetContainerType containerType, string containerId)
            : base(name, isRoot, containerType, containerId, containerType, containerId)
        {
        }

        /// <summary>
        /// Returns the class-wide definition, so all host instances share it.
        /// </summary>
        public override PropertySetDefinition Definition()
        {
            return s_PropertySetDefinition;
        }

        /// <summary>
        /// Static access to the same definition that Definition() returns, for use without an
        /// instance.
        /// </summary>
        public static PropertySetDefinition PropertySetDefinition
        {
            get { return s_PropertySetDefinition; }
        }

        /// <summary>
        /// Several key names here, such as Enabled, LoggingConfiguration and
        /// ResourceSamplingRateSec, repeat names used in the agent or group classes. Each class
        /// still creates its own key objects from its own Create calls.
        /// </summary>
        public static readonly PropertySetKey<bool> Enabled = PropertySetKey<bool>.Create("Enabled", AllowablePropertyComputation.ConstantOrDerived);
        /// <summary>
        /// Keys created with Constant differ only in that computation kind from the
        /// ConstantOrDerived ones. Which kind a key gets is fixed here at creation.
        /// </summary>
        public static readonly PropertySetKey<string> DomainQualifiedHostName = PropertySetKey<string>.Create("DomainQualifiedHostName", AllowablePropertyComputation.Constant);
        public static readonly PropertySetKey<string> HostName = PropertySetKey<string>.Create("HostName", AllowablePropertyComputation.Constant);
        public static readonly PropertySetKey<string> IpAddress = PropertySetKey<string>.Create("IpAddress", AllowablePropertyComputation.Constant);
        public static readonly PropertySetKey<string> NameInBlazeFile = PropertySetKey<string>.Create("NameInBlazeFile", AllowablePropertyComputation.Constant);
        public static readonly PropertySetKey<RemoteHostResourceBindingStatus> BindingStatus = PropertySetKey<RemoteHostResourceBindingStatus>.Create("BindingStatus", AllowablePropertyComputation.ConstantOrDerived);
        public static readonly PropertySetKey<RemoteHostConnectWith> RemoteHostConnectWith = PropertySetKey<RemoteHostConnectWith>.Create("RemoteHostConnectWith", AllowablePropertyComputation.ConstantOrDerived);
        public static readonly PropertySetKey<bool> IsClientless = PropertySetKey<bool>.Create("IsClientless", AllowablePropertyComputation.Constant);
        public static readonly PropertySetKey<string> HostNameShownToUser = PropertySetKey<string>.Create("HostNameShownToUser", AllowablePropertyComputation.ConstantOrDerived);
        public static readonly PropertySetKey<int> DefaultAccessServerPort = PropertySetKey<int>.Create("DefaultAccessServerPort", AllowablePropertyComputation.ConstantOrDerived);
        public static readonly PropertySetKey<int> DefaultRdpServerPort = PropertySetKey<int>.Create("DefaultRdpServerPort", AllowablePropertyComputation.ConstantOrDerived);
        public static readonly PropertySetKey<CcLogFilter> LoggingConfiguration = PropertySetKey<CcLogFilter>.Create("LoggingConfiguration", AllowablePropertyComputation.ConstantOrDerived);
        public static readonly PropertySetKey<int> ResourceSamplingRateSec = PropertySetKey<int>.Create("ResourceSamplingRateSec", AllowablePropertyComputation.ConstantOrDerived);
        public static readonly PropertySetKey<int> MinResourceSampleSeparationSendTimeSec = PropertySetKey<int>.Create("MinResourceSampleSeparationSendTimeSec", AllowablePropertyComputation.ConstantOrDerived);
        public static readonly PropertySetKey<int> AccessServerSamplingRateSec = PropertySetKey<int>.Create("AccessServerSamplingRateSec", AllowablePropertyComputation.ConstantOrDerived);
        public static readonly PropertySetKey<int> ResourceSamplingNum = PropertySetKey<int>.Create("ResourceSamplingNum", AllowablePropertyComputation.ConstantOrDerived);
        public static readonly PropertySetKey<int> NotificationThresholdPercent = PropertySetKey<int>.Create("NotificationThresholdPercent", AllowablePropertyComputation.ConstantOrDerived);
        public static readonly PropertySetKey<int> KeepAliveFrequencySecondsT1 = PropertySetKey<int>.Create("KeepAliveFrequencySecondsT1", AllowablePropertyComputation.ConstantOrDerived);
        public static readonly PropertySetKey<int> KeepAliveFrequencySecondsServer = PropertySetKey<int>.Create("KeepAliveFrequencySecondsServer", AllowablePropertyComputation.ConstantOrDerived);
        public static readonly PropertySetKey<int> KeepAliveFrequencySeconds = PropertySetKey<int>.Create("KeepAliveFrequencySeconds", AllowablePropertyComputation.ConstantOrDerived);
        /// <summary>
        /// As in the agent class, ResourcesToCheck is the only key here created with
        /// AssignedAspect.
        /// </summary>
        public static readonly PropertySetKey<ResourcesToCheck> ResourcesToCheck = PropertySetKey<ResourcesToCheck>.Create("ResourcesToCheck", AllowablePropertyComputation.AssignedAspect);
        public static readonly PropertySetKey<int> CheckResourcesExistanceSamplingRateSec = PropertySetKey<int>.Create("CheckResourcesExistanceSamplingRateSec", AllowablePropertyComputation.ConstantOrDerived);
        public static readonly PropertySetKey<string> BuildVersion = PropertySetKey<string>.Create("BuildVersion", AllowablePropertyComputation.Constant);
        public static readonly PropertySetKey<HostType> AgentType = PropertySetKey<HostType>.Create("AgentType", AllowablePropertyComputation.Constant);
        public static readonly PropertySetKey<HostOsType> HostOsType = PropertySetKey<HostOsType>.Create("HostOsType", AllowablePropertyComputation.Constant);
        public static readonly PropertySetKey<HostApplicationBrowseMode> IsBrowsable = PropertySetKey<HostApplicationBrowseMode>.Create("IsBrowsable", AllowablePropertyComputation.ConstantOrDerived);
        public static readonly PropertySetKey<HostApplicationLaunchMode> ApplicationLaunchMode = PropertySetKey<HostApplicationLaunchMode>.Create("ApplicationLaunchMode", AllowablePropertyComputation.ConstantOrDerived);
        public static readonly PropertySetKey<HostIgnoreConditionsMode> IgnoreLaunchConditionsMode = PropertySetKey<HostIgnoreConditionsMode>.Create("IgnoreLaunchConditionsMode", AllowablePropertyComputation.ConstantOrDerived);
        /// <summary>
        /// Both an override key of type string and a list key of type List&lt;string&gt; exist for
        /// the web server addresses. Nothing in this class relates the two; any link between them
        /// lies outside it.
        /// </summary>
        public static readonly PropertySetKey<string> WebServerAddressListOverride = PropertySetKey<string>.Create("WebServerAddressListOverride", AllowablePropertyComputation.ConstantOrDerived);
        public static readonly PropertySetKey<List<string>> WebServerAddressList = PropertySetKey<List<string>>.Create("WebServerAddressList", AllowablePropertyComputation.ConstantOrDerived);
        public static readonly PropertySetKey<string> AutoAssignToGroup = PropertySetKey<string>.Create("AutoAssignToGroup", AllowablePropertyComputation.ConstantOrDerived);
        public static readonly PropertySetKey<string> AssignedToUser = PropertySetKey<string>.Create("AssignedToUser", AllowablePropertyComputation.Constant);
        public static readonly PropertySetKey<string> NlaUserForSSO = PropertySetKey<string>.Create("NlaUserForSSO", AllowablePropertyComputation.ConstantOrDerived);
        /// <summary>
        /// These SSO keys hold plain strings of kind ConstantOrDerived, so they can be computed
        /// like any other string key.
        /// </summary>
        public static readonly PropertySetKey<string> NlaPasswordForSSO = PropertySetKey<string>.Create("NlaPasswordForSSO", AllowablePropertyComputation.ConstantOrDerived);
        public static readonly PropertySetKey<string> NlaPasswordForSSOEncoded = PropertySetKey<string>.Create("NlaPasswordForSSOEncoded", AllowablePropertyComputation.ConstantOrDerived);
        public static readonly PropertySetKey<string> KerberosLoginSPN = PropertySetKey<string>.Create("KerberosLoginSPN", AllowablePropertyComputation.ConstantOrDerived);
        public static readonly PropertySetKey<string> MacAddress = PropertySetKey<string>.Create("MacAddress", AllowablePropertyComputation.Constant);
        public static readonly PropertySetKey<string> SubnetMask = PropertySetKey<string>.Create("SubnetMask", AllowablePropertyComputation.Constant);
        public static readonly PropertySetKey<int> WakeOnLanPort = PropertySetKey<int>.Create("WakeOnLanPort", AllowablePropertyComputation.ConstantOrDerived);
        public static readonly PropertySetKey<string> WakeOnLanOverride = PropertySetKey<string>.Create("WakeOnLanOverride", AllowablePropertyComputation.Constant);
        public static readonly PropertySetKey<string> CredentialsProviderConfiguration = PropertySetKey<string>.Create("CredentialsProviderConfiguration", AllowablePropertyComputation.ConstantOrDerived);

        /// <summary>
        /// Built after all keys above because of textual static initialization order. The
        /// definition uses the lookup of "RemoteHostConfigurationPropertyDefinition.xml" with true,
        /// plus the same two custom type infos as the agent class.
        /// </summary>
        private static PropertySetDefinition s_PropertySetDefinition = new PropertySetDefinition(FileUtilities.FindInCurrentAssemblyDirectory("RemoteHostConfigurationPropertyDefinition.xml", true),
            new PropertySetTypeInfo[] { ResourcesToCheckCustomType.CustomType, CcLogFilterCustomType.CustomType }
        );

        /// <summary>
        /// Returns one binding for any propertyName, which is not read. A new dictionary is
        /// allocated per call.
        /// </summary>
        public override IDictionary<string, object> GetImplicitVariableBindings(string propertyName)
        {
            // This reads a static field of RemoteAgentConfigurationProperties, so the agent type's
            // static initializers run first, including building its definition, if they have not
            // already run. The bound object is the same reference the agent class binds, so
            // changes made through one are seen by the other.
            return new Dictionary<string, object>
            {
                { "GlobalResourceList", RemoteAgentConfigurationProperties.s_CurrentResourcesToCheck },
            };
        }
    }

    /// <summary>
    /// Property set for remote host group settings. Unlike the agent and host classes, this one
    /// defines no implicit variable bindings of its own.
    /// </summary>
    [Serializable]
    [RequiresBackwardCompatibility]
    public class RemoteHostGroupConfigurationProperties : SpacePropertySet
    {
        /// <summary>
        /// Hands all arguments to the base constructor unchanged, with the container type and id
        /// repeated for the second pair.
        /// </summary>
        public RemoteHostGroupConfigurationProperties(LogMessageDescriptorNoArgs name, bool isRoot, PropertySetContainerType containerType, string containerId)
            : base(name, isRoot, containerType, containerId, containerType, containerId)
        {
        }

        /// <summary>
        /// Returns the single definition built for this class during type initialization.
        /// </summary>
        public override PropertySetDefinition Definition()
        {
            return s_PropertySetDefinition;
        }

        /// <summary>
        /// Static route to the same definition object, usable without an instance.
        /// </summary>
        public static PropertySetDefinition PropertySetDefinition
        {
            get { return s_PropertySetDefinition; }
        }

        public static readonly PropertySetKey<bool> Enabled = PropertySetKey<bool>.Create("Enabled", AllowablePropertyComputation.ConstantOrDerived);
        public static readonly PropertySetKey<string> GroupName = PropertySetKey<string>.Create("GroupName", AllowablePropertyComputation.Constant);
        public static readonly PropertySetKey<RemoteHostMembershipComputation> MembershipComputation = PropertySetKey<RemoteHostMembershipComputation>.Create("MembershipComputation", AllowablePropertyComputation.ConstantOrDerived);
        public static readonly PropertySetKey<string> EsgHostAddress = PropertySetKey<string>.Create("EsgHostAddress", AllowablePropertyComputation.Constant);
        public static readonly PropertySetKey<AutoDisconnectMode> AutoMarkAsDisconnected = PropertySetKey<AutoDisconnectMode>.Create("AutoMarkAsDisconnected", AllowablePropertyComputation.Constant);
        public static readonly PropertySetKey<bool> AutoRemoveDisconnected = PropertySetKey<bool>.Create("AutoRemoveDisconnected", AllowablePropertyComputation.Constant);
        public static readonly PropertySetKey<HostGroupEnrollmentType> HostGroupEnrollment = PropertySetKey<HostGroupEnrollmentType>.Create("HostGroupEnrollment", AllowablePropertyComputation.Constant);
        public static readonly PropertySetKey<UserAffinityMode> UserAffinity = PropertySetKey<UserAffinityMode>.Create("UserAffinity", AllowablePropertyComputation.Constant);
        public static readonly PropertySetKey<HostNotRunningMode> HostNotRunningAction = PropertySetKey<HostNotRunningMode>.Create("HostNotRunningAction", AllowablePropertyComputation.Constant);
        public static readonly PropertySetKey<UserLogoutActionMode> UserLogoutAction = PropertySetKey<UserLogoutActionMode>.Create("UserLogoutAction", AllowablePropertyComputation.Constant);
        public static readonly PropertySetKey<string> RemoteAccessServerFarm = PropertySetKey<string>.Create("RemoteAccessServerFarm", AllowablePropertyComputation.Constant);
        /// <summary>
        /// Integer keys such as MinIdlePercent and the pool sizes carry no range check at creation.
        /// Any limits they obey are not enforced here.
        /// </summary>
        public static readonly PropertySetKey<int> MinIdlePercent = PropertySetKey<int>.Create("MinIdlePercent", AllowablePropertyComputation.ConstantOrDerived);
        /// <summary>
        /// Key names are the exact literals passed to Create. Here they differ from the field names
        /// in case and form, so code that looks keys up by string must use the literal, not the C#
        /// identifier.
        /// </summary>
        public static readonly PropertySetKey<string> Farmname = PropertySetKey<string>.Create("farmname", AllowablePropertyComputation.ConstantOrDerived);
        /// <summary>
        /// The literal "use_S_redirection_S_server_S_name" is the stored key name and must stay
        /// byte-for-byte the same for lookups by that name to match.
        /// </summary>
        public static readonly PropertySetKey<bool> UseRedirectionServerName = PropertySetKey<bool>.Create("use_S_redirection_S_server_S_name", AllowablePropertyComputation.ConstantOrDerived);
        public static readonly PropertySetKey<string> Loadbalanceinfo = PropertySetKey<string>.Create("loadbalanceinfo", AllowablePropertyComputation.ConstantOrDerived);
        public static readonly PropertySetKey<string> VdiPlatformType = PropertySetKey<string>.Create("VdiPlatformType", AllowablePropertyComputation.Constant);
        public static readonly PropertySetKey<string> VdiPlatformName = PropertySetKey<string>.Create("VdiPlatformName", AllowablePropertyComputation.Constant);
        public static readonly PropertySetKey<int> PoolMinFree = PropertySetKey<int>.Create("PoolMinFree", AllowablePropertyComputation.Constant);
        public static readonly PropertySetKey<int> PoolMaxFree = PropertySetKey<int>.Create("PoolMaxFree", AllowablePropertyComputation.Constant);
        public static readonly PropertySetKey<int> TimeToWaitForRemoteAgentMin = PropertySetKey<int>.Create("TimeToWaitForRemoteAgentMin", AllowablePropertyComputation.Constant);
        public static readonly PropertySetKey<string> VDITemplate = PropertySetKey<string>.Create("VDITemplate", AllowablePropertyComputation.Constant);
        public static readonly PropertySetKey<string> VDILaunchInstanceNameTemplate = PropertySetKey<string>.Create("VDILaunchInstanceNameTemplate", AllowablePropertyComputation.Constant);
        public static readonly PropertySetKey<string> VDILaunchHardwareProfile = PropertySetKey<string>.Create("VDILaunchHardwareProfile", AllowablePropertyComputation.Constant);
        public static readonly PropertySetKey<string> VDILaunchHyperVName = PropertySetKey<string>.Create("VDILaunchHyperVName", AllowablePropertyComputation.Constant);

        /// <summary>
        /// Instead of custom type infos, this definition takes the result of
        /// RemoteHostGroup.AttributeEvaluationVariables called once with a fixed display context,
        /// Unmanaged group type, true, false and Unmanaged VDI platform type. Those fixed arguments
        /// are evaluated at type initialization and are not affected by any instance's settings.
        /// </summary>
        private static PropertySetDefinition s_PropertySetDefinition = new PropertySetDefinition(
            FileUtilities.FindInCurrentAssemblyDirectory("RemoteHostGroupConfigurationPropertyDefinition.xml", true),
            RemoteHostGroup.AttributeEvaluationVariables(PropertySetDisplayContext.ResourceDefinition, MegaConnect.Runtime.XapApi.RemoteHostGroupType.Unmanaged, true, false, MegaConnect.Runtime.XapApi.VdiPlatformType.Unmanaged)
        );
    }


    /// <summary>
    /// Property set for remote host group status. Its attribute is given the argument false,
    /// whereas the three classes above use the attribute with no argument.
    /// </summary>
    [Serializable]
    [RequiresBackwardCompatibility(false)]
    public class RemoteHostGroupStatusProperties : SpacePropertySet
    {
        /// <summary>
        /// Same pass-through constructor shape as the other classes: the base receives the
        /// container type and id in both positions.
        /// </summary>
        public RemoteHostGroupStatusProperties(LogMessageDescriptorNoArgs name, bool isRoot, PropertySetContainerType containerType, string containerId)
            : base(name, isRoot, containerType, containerId, containerType, containerId)
        {
        }

        /// <summary>
        /// Returns the status class's own static definition, which is shared by all instances.
        /// </summary>
        public override PropertySetDefinition Definition()
        {
            return s_PropertySetDefinition;
        }

        /// <summary>
        /// Exposes that same definition statically.
        /// </summary>
        public static PropertySetDefinition PropertySetDefinition
        {
            get { return s_PropertySetDefinition; }
        }

        /// <summary>
        /// Every key in this class is created with Constant; none here uses ConstantOrDerived or
        /// AssignedAspect.
        /// </summary>
        public static readonly PropertySetKey<bool> Enabled = PropertySetKey<bool>.Create("Enabled", AllowablePropertyComputation.Constant);
        public static readonly PropertySetKey<bool> ProviderAccessible = PropertySetKey<bool>.Create("ProviderAccessible", AllowablePropertyComputation.Constant);
        /// <summary>
        /// The counts are separate int keys. Nothing in this class checks that they agree with one
        /// another or sum to any total.
        /// </summary>
        public static readonly PropertySetKey<int> NumberAvailable = PropertySetKey<int>.Create("NumberAvailable", AllowablePropertyComputation.Constant);
        public static readonly PropertySetKey<int> NumberRunning = PropertySetKey<int>.Create("NumberRunning", AllowablePropertyComputation.Constant);
        public static readonly PropertySetKey<int> NumberStopped = PropertySetKey<int>.Create("NumberStopped", AllowablePropertyComputation.Constant);
        public static readonly PropertySetKey<int> NumberLostContact = PropertySetKey<int>.Create("NumberLostContact", AllowablePropertyComputation.Constant);
        public static readonly PropertySetKey<int> NumberPermanentlyDisconnected = PropertySetKey<int>.Create("NumberPermanentlyDisconnected", AllowablePropertyComputation.Constant);
        public static readonly PropertySetKey<int> NumberTemporarilyDisconnected = PropertySetKey<int>.Create("NumberTemporarilyDisconnected", AllowablePropertyComputation.Constant);
        public static readonly PropertySetKey<int> NumberNone = PropertySetKey<int>.Create("NumberNone", AllowablePropertyComputation.Constant);
        public static readonly PropertySetKey<int> NumberRegistered = PropertySetKey<int>.Create("NumberRegistered", AllowablePropertyComputation.Constant);
        /// <summary>
        /// Pending operations are kept as a single string key rather than a list type.
        /// </summary>
        public static readonly PropertySetKey<string> PendingOperations = PropertySetKey<string>.Create("PendingOperations", AllowablePropertyComputation.Constant);

        /// <summary>
        /// Built exactly like the group configuration definition, with the same
        /// AttributeEvaluationVariables arguments but its own XML file name. The result is
        /// therefore computed separately for each class and stored separately.
        /// </summary>
        private static PropertySetDefinition s_PropertySetDefinition = new PropertySetDefinition(
            FileUtilities.FindInCurrentAssemblyDirectory("RemoteHostGroupStatusPropertyDefinition.xml", true),
            RemoteHostGroup.AttributeEvaluationVariables(PropertySetDisplayContext.ResourceDefinition, MegaConnect.Runtime.XapApi.RemoteHostGroupType.Unmanaged, true, false, MegaConnect.Runtime.XapApi.VdiPlatformType.Unmanaged)
        );
    }
}
