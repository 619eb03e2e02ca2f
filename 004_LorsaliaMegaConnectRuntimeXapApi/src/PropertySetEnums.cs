using Lorsalia.Utilities.Generic;
using System;
using System.Linq;
using System.ComponentModel;


namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    public enum PropertySetContainerType
    {
        System, Tenant, ResourceDefinition, ResourceGroup, RemoteHostGroup, RemoteHost, EsgConfig, EuwsConfig, CloudConnectBLConfig,
        AwsConfig, RemoteAgentConfig, BindingGroup, RemoteAgentWebServiceConfig, EndUserConfig, VdiPlatformConfig
    }

    public enum InitialScreenSizeModeKind
    {
        UseScreenMode, AutoMaximizeSingleScreen
    }

    [NeedsTranslation]
    public enum MsRdpScreenModeId
    {
        /// <summary>
        /// DisplayOrder starts at 0 while the stored values start at 1, so the two are kept
        /// separate on purpose.
        /// </summary>
        [DisplayOrder(0)]
        Normal = 1,
        [DisplayOrder(1)]
        FullScreen = 2,
        [DisplayOrder(2)]
        AutoMaximize = 3
    }

    [NeedsTranslation]
    public enum RdpClientPreference
    {
        /// <summary>
        /// Display order differs from numeric value. LorsaliaRdpSeamless (2) shows first, Blaze
        /// second, LorsaliaRdpAlways third, and LorsaliaRdp last through int.MaxValue.
        /// </summary>
        [DisplayOrder(1)]
        Blaze = 0,
        [DisplayOrder(int.MaxValue)]
        LorsaliaRdp = 1,
        [DisplayOrder(0)]
        LorsaliaRdpSeamless = 2,
        [DisplayOrder(2)]
        LorsaliaRdpAlways = 3
    }

    [NeedsTranslation]
    public enum RdpExperienceFeatureMode
    {
        Auto, On, Off
    }

    [NeedsTranslation]
    public enum RdpRedirectClipboard
    {
        Off, Enabled, ToHostOnly, FromHostOnly
    }

    [NeedsTranslation]
    public enum RdpRedirectPrinters
    {
        Off, Native, Universal, Both
    }

    [NeedsTranslation]
    public enum SendClientNameMode
    {
        Classic, SendXForwardedForOrClientIp, SendClientIp,
        /// <summary>
        /// The value is fixed at 99 so that values inserted before it keep their numbers.
        /// DisplayOrder int.MaxValue sorts it last.
        /// </summary>
        [DisplayOrder(int.MaxValue)]
        SendHardwiredValue = 99
    }

    [NeedsTranslation]
    public enum RadiusUseConditionType
    {
        Always, Never, WhenViaEsg, UseFormula
    }

    [NeedsTranslation]
    public enum UserAffinityMode
    {
        None, StaticPersistent, DynamicPersistent
    }

    [NeedsTranslation]
    public enum MonitorForRemoteSession
    {
        /// <summary>
        /// Negative values pick a specific monitor, so Monitor2 is -2. Zero means the current
        /// monitor, and positive values are whole-screen modes.
        /// </summary>
        Monitor1 = -1,
        Monitor2 = -2,
        Monitor3 = -3,
        Current = 0,

        // Added for RdClient
        UseAll = 1,

        // Added for RdClient
        SpanAll = 2
    }

    [NeedsTranslation]
    public enum SeamlessType
    {
        /// <summary>
        /// The Description strings are lower-case names, separate from the member names.
        /// </summary>
        [Description("microsoft")]
        Microsoft,
        [Description("lorsalia")]
        Lorsalia
    }

    [NeedsTranslation]
    public enum UserLogoutActionMode
    {
        None, Shutdown
    }

    [NeedsTranslation]
    public enum VdiPlatformType
    {
        Unmanaged = 0,
        SystemCenter2016 = 1,
        /// <summary>
        /// The value is far from the others, so new platform types can take low numbers without
        /// clashing.
        /// </summary>
        Potato = 10000
    }

    /// <summary>
    /// RemoteHostStateSearch is used to search for remote hosts meeting certain criteria.  The search
    /// is done as to whether the remote host is in the requested state currently (it is a state filter).
    /// Transient conditions of Starting and Stopping are disregarded in this evaluation.
    /// </summary>
    [Flags]
    public enum RemoteHostStateSearch
    {
        /// <summary>
        /// True to return hosts that are in the None state
        /// </summary>
        None = 1,
        /// <summary>
        /// Each state is its own bit, so a search can combine them, for example Running | Stopped =
        /// 12 matches either state.
        /// </summary>
        Registered = 2,
        Running = 4,
        Stopped = 8,
        LostContact = 16,
        PermanentlyDisconnected = 32,
        TemporarilyDisconnected = 64
    }

    [Flags]
    [NeedsTranslation]
    public enum SystemRoles : uint
    {
        /// <summary>
        /// None is zero, so it cannot be tested with HasFlag. Every value satisfies HasFlag(None).
        /// </summary>
        None = 0x0,

        // A system role that is marked BuiltIn is equal to one that it 
        // declares in its Includes() list
        BuiltIn = 0x1,

        /// <summary>
        /// Each role is one bit of a uint. Ro and Rw for the same area are adjacent bits, for
        /// example 0x40 and 0x80.
        /// </summary>
        TenantDashboard = 0x2,
        SysadminDiagnostics = 0x4,
        TenantReports = 0x8,
        SysadminSystemConfigurationRo = 0x10,
        SysadminSystemConfigurationRw = 0x20,
        TenantResourcePublishingRo = 0x40,
        TenantResourcePublishingRw = 0x80,
        SysadminComponentConfigurationRo = 0x100,
        SysadminComponentConfigurationRw = 0x200,
        TenantEndUserConfigurationRo = 0x400,
        TenantEndUserConfigurationRw = 0x800,
        SysadminGridConfigurationRo = 0x1000,
        SysadminGridConfigurationRw = 0x2000,
        SysadminTenantManagementRo = 0x4000,
        SysadminTenantManagementRw = 0x8000,
        TenantRemoteHostManagementRo = 0x10000,
        TenantRemoteHostManagementRw = 0x20000,
        TenantTenantConfigurationRo = 0x40000,
        /// <summary>
        /// This is the highest bit in use, 0x80000. New roles must take unused higher bits to keep
        /// existing masks valid.
        /// </summary>
        TenantTenantConfigurationRw = 0x80000
    }

    public enum ResourceGroupMemberComputationMode
    {
        Explicit, AllResources
    }

    /// <summary>
    /// ResourceLaunchMode is an optional mode input to FindResourceBinding that can affect which bindings are available
    /// after remote host and resource group filters are used.
    /// </summary>
    [NeedsTranslation]
    public enum ResourceLaunchMode
    {
        /// <summary>
        /// Standard.	Any resource can be instantiated via the standard future request 
        /// route, specifying an Id for a resource group and resource.
        /// </summary>
        Standard,

        /// <summary>
        /// EncodedIds.	The request presents encoded resource group and resource ids as the route
        /// and whoever actually issues the launch action with a resource binding returned by FindResourceBinding
        /// presents unmodified encoded resource ids to 
        /// </summary>
        EncodedIds,

        /// <summary>
        /// EncodedNamesOrIds.  The request usage is the same as for Standard or EncodedIds.  If the resource group input route
        /// is present and is an encoded name, activate it by looking it up as an Id.  If found, project the query
        /// as an Id match.  If not found, continue to use it as a name.  If the route is present for resource name
        /// as an encoded name and not found as Id, project it and query for it by name.
        /// </summary>
        EncodedNamesOrIds,

        /// <summary>
        /// StandardOrEncodedIds
        /// </summary>
        StandardOrEncodedIds,

        /// <summary>
        /// Any.  The request can be made with or without the route information.
        /// </summary>
        Any
    }

    [Flags]
    public enum ResourceBindingFlags
    {
        /// <summary>
        /// None is zero, so test with equality rather than HasFlag.
        /// </summary>
        None = 0x0,
        LaunchAnalysis = 0x1,
        ReturnMessages = 0x2
    }

    public enum ResourceType
    {
        Unknown,
        RdpDesktop,
        RdpApplication,
        TerminalEmulation
    }

    [Flags]
    public enum RdpSessionStateSearch
    {
        Connected = 1,
        Disconnected = 2,
        /// <summary>
        /// Any is 3, the two bits together, the same as Connected | Disconnected.
        /// </summary>
        Any = Connected + Disconnected
    }

    [Flags]
    public enum PortalSessionStateSearch
    {
        LoggedIn = 1,
        NotLoggedIn = 2,
        /// <summary>
        /// Any is 3, the two bits together, so it matches both login states.
        /// </summary>
        Any = LoggedIn + NotLoggedIn
    }

    [Flags]
    public enum StandaloneServerStateSearch
    {
        /// <summary>
        /// These values are one bit each, but they are not the same as RemoteHostStateSearch. Here
        /// Registered is 2 and Running is 4, while Stopped is 16 rather than 8.
        /// </summary>
        Uninitialized = 1,
        Registered = 2,
        Running = 4,
        UnableToFunction = 8,
        Stopped = 16,
        LostContact = 32,
        PermanentlyDisconnected = 64,
        TemporarilyDisconnected = 128
    }

    public enum StatusIndicatorCondition
    {
        Red, Yellow, Green, Neutral
    }

    [NeedsTranslation]
    public enum PortalClientExitNotification
    {
        AskForConfirmation, NeverAskForConfirmation, AskForConfirmationExceptAtSystemShutdown
    }

    [NeedsTranslation]
    public enum MsRdpAudioMode
    {
        PlayOnClient, PlayOnServer, DontPlay
    }

    [NeedsTranslation]
    public enum MsRdpAudioCaptureMode
    {
        DontRecord, RecordLocal
    }


    [NeedsTranslation]
    public enum MultiTouchActionType
    {
        NoAction,
        DisplayError, DisplayErrorAndDisconnect, Confirm
    }

    [NeedsTranslation]
    public enum MsRdpKbdHookMode
    {
        Local, Remote, FullScreen
    }
    [NeedsTranslation]
    public enum RdpNetworkTypes
    {
        None,
        Modem,
        BroadbandLow,
        Satellite,
        BroadbandHigh,
        Wan,
        Lan
    }

    [NeedsTranslation]
    public enum MsRdpSessionBpp
    {
        /// <summary>
        /// The values equal the color depth in bits, so a cast to int gives bits per pixel, for
        /// example 24.
        /// </summary>
        HighColor15Bit = 15, HighColor16Bit = 16, TrueColor24Bit = 24, HighestQuality32Bit = 32
    }

    [NeedsTranslation]
    public enum MsRdpDisplayConnectionBar
    {
        No, Yes, Pinned
    }

    [NeedsTranslation]
    public enum MsRdpAuthFailMode
    {
        /// <summary>
        /// The values are not in declaration order. DontConnect is 1 and Warn is 2, so persisted
        /// integers must be mapped by value, not by position.
        /// </summary>
        DontWarn = 0, Warn = 2, DontConnect = 1
    }

    [NeedsTranslation]
    public enum MouseDelayType
    {
        /// <summary>
        /// The values are delays, with 0x3c being 60. Lower sensitivity means a larger value.
        /// </summary>
        HighSensitivity = 0, MediumSensitivity = 30, LowSensitivity = 0x3c
    }

    /// <summary>
    /// Left mouse click can be set to either the standard left mouse or the RDP right mouse click.
    /// AlwaysOn allows the administrator to set a global setting for all clients, end users and resources.
    /// </summary>
    [NeedsTranslation]
    public enum LongPressRightButtonMode
    {
        MicrosoftIETouch = 0,
        MacSupport = 1,
        AlwaysOn = 2
    }

    [NeedsTranslation]
    public enum PortalClientType
    {
        /// <summary>
        /// Unknown and Testing sit at 1000 and up, away from the real client kinds numbered 2 to 7.
        /// </summary>
        Unknown = 1000,
        /// <summary>
        /// The Description text differs from the member name, so lookups by name and by description
        /// do not agree.
        /// </summary>
        [Description("AccessTest")]
        Testing = 1001,
        [Description("AccessPortal")]
        AccessPortal = 2,
        [Description("AccessPad")]
        AccessPad = 3,
        [Description("AccessToGo")]
        AccessToGo = 4,
        [Description("AccessNowSso")]
        AccessNowSso = 5,
        [Description("AccessPortalSso")]
        AccessPortalSso = 6,
        [Description("NativeClientSso")]
        NativeClientSso = 7
    }

    [NeedsTranslation]
    public enum RemoteHostResourceBindingStatus
    {
        None = 0, Enabled = 1, Disabled = 2
    }

    /// <summary>
    /// RemoteHostGroupType is the type of a remote host group
    /// </summary>
    public enum RemoteHostGroupType
    {
        /// <summary>
        /// A remote host group that the user enters remote host names into.  No special processing is done when accessing the group.
        /// </summary>
        Unmanaged,
        /// <summary>
        /// A remote host group that is managed.  It is backed by logic that determines the current membership when it is accessed.
        /// </summary>
        Managed
    }

    [NeedsTranslation]
    /// <summary>
    /// RemoteHostMembershipComputation is an element of a managed remote host group that determines the membership of the group.
    /// </summary>
    public enum RemoteHostMembershipComputation
    {
        /// <summary>
        /// Explicit means that RemoteHostTagsToInclude determines which remote host tags to include.  If a remote host has any one or more of them, it is in the host group.
        /// </summary>
        Explicit,
        /// <summary>
        /// AllRemoteHosts means that all of the tenant's remote hosts that have been deployed are included.
        /// </summary>
        AllRemoteHosts
    }

    [NeedsTranslation]
    public enum SessionEndReason
    {
        ClientLogoff,
        LostContact,
        KilledByAdministrator,
        IdleTimeout
    }

    public enum PropertySetDisplayContext
    {
        /// <summary>
        /// It is resource definition to display
        /// </summary>
        ResourceDefinition,

        /// <summary>
        /// It is a resource group to display
        /// </summary>
        ResourceGroup,

        /// <summary>
        /// It is a tenant setting to display
        /// </summary>
        TenantSettings,
        /// <summary>
        /// It is a system setting to display
        /// </summary>
        SystemSettings,
        /// <summary>
        /// It is a remote host to display
        /// </summary>
        RemoteHost,
        /// <summary>
        /// It is a standalone server to display
        /// </summary>
        StandaloneServer,
        /// <summary>
        /// It is a host group to display
        /// </summary>
        HostGroup,
        /// <summary>
        /// Display properties for existing platform
        /// </summary>
        VdiPlatformDetails,
        /// <summary>
        /// Display properties for platform creation
        /// </summary>
        VdiPlatformCreation,
        /// <summary>
        /// Display properties specifically for an end user
        /// </summary>
        EndUser
    };


    [NeedsTranslation]
    public enum ShowWindowType
    {
        Minimized, Normal, Maximized
    }

    [NeedsTranslation]
    public enum IpRestrictionMode
    {
        ClientIp, ClientIpOrXForwardedFor
    }

    [NeedsTranslation]
    /// <summary>
    /// RemoteHostConnectWith specifies how connection requests should specify the remote host.
    /// Figure 21-2 of the Admin Guide, RemoteHostConnectWithDialog, depicts the logic as follows:
    /// --- RdpClientDraft.vsd
    /// Description of RemoteHostConnectWith
    /// Cc can operate in the following way as far as locating the remote host necessary to satisfy a connection request:
    /// DomainQualifiedRemoteHostName:
    /// Cc sends a request to Cc Dns to look it up and expects a reply.  If the reply is res == Resolved, 
    /// the request is returned to the client as an http redirect request to the Ip address.  The rationale
    /// for doing this is that Cc's cache will eventually be used for every connection request and it is
    /// more efficient to allow DNS cached to be used on demand by the client on page refresh.  This is
    /// slightly less stable.
    ///     Otherwise, the state of the remote host is checked.  It must be Running.  If it is not, the
    ///     requestor is returned to the initial page.
    /// RemoteHostName:
    /// Cc checks to see if a remote host with that name exists.  It must be Running.  If it is not, or doesn't exist,
    /// the requestor is returned to the initial page.
    /// StaticIpAddress:
    /// Cc checks for this IP address.  If not found, the client is returned the initial page.  Otherwise the ipaddress in the remote host
    /// is used without recourse to any cache.  The IP address must be reachable from the server.  If the mode is set for static Ip address,
    /// there is no check that the remote host is running.  The premise is that you know what you are doing.
    /// Dynamic:
    /// 1.  Cc checks to see if the name could be an IP address or not.  If not, it requests DNS for it.  If DNS responds with unresolved,
    /// it then determines if there is a remote host registered with that non-ip name.
    /// 2.  If there is a DNS answer, it then checks to see if the remote host is registered and running.  If the name and ip address match
    /// and it is Running, it returns an http redirect to the ip address.  Otherwise, it returns to the initial page.
    /// NOTE: While the nomenclature is terrible, Remote Host name is the short hostname, e.g.Server1 and
    /// Host Name is the full hostname, e.g. Server1.corp.example.
    /// </summary>
    public enum RemoteHostConnectWith
    {
        /// <summary>
        /// The DomainQualifiedHostName mode now uses the Name property.  It is
        /// basically the same as before, but it is the Name rather than the DomainQualifiedHostName.
        /// This is because the Name is no longer constrained to be short anyway, so the DomainQualifiedHostName
        /// is the same.  Since this works though, it is not redundant to have it and makes the system backwards
        /// compatible.
        /// </summary>
        [DisplayOrder(0)]
        DomainQualifiedHostName = 0,
        /// <summary>
        /// HostName takes value 1 by position. Inserting a member before it would renumber stored
        /// values.
        /// </summary>
        [DisplayOrder(1)]
        HostName,
        /// <summary>
        /// The StaticIpAddress mode is modified to use the property IpAddress rather than Name for when
        /// the mode is set.  Names are now unconstrained.  So using the property IpAddress but so long as
        /// the user chooses not to input the IP address as the name, this is backwards compatible.
        /// </summary>
        [DisplayOrder(Int32.MaxValue)]
        StaticIpAddress,
        /// <summary>
        /// Dynamic is numerically 3 but has display order 2. StaticIpAddress, at 2, is shown last.
        /// </summary>
        [DisplayOrder(2)]
        Dynamic
    };

    [Flags]
    [NeedsTranslation]
    public enum TraceLevel : byte
    {
        /// <summary>
        /// Off is a bit (0x01) rather than zero, so a mask can include Off together with other
        /// levels. The byte base limits the values to 8 bits.
        /// </summary>
        Off = 0x01, Fatal = 0x02, Error = 0x04, Warn = 0x08, Info = 0x10, Debug = 0x20, Verbose = 0x40
    }

    public enum PasswordEncryption
    {
        None, ConnectSSO
    }

    /// <summary>
    /// Defines be way of computing login name and password.
    /// </summary>
    [NeedsTranslation]
    public enum LoginNameStyle
    {
        /// <summary>
        /// The values are numbered by position, so new styles must go at the end to keep stored
        /// values valid.
        /// </summary>
        AsLoggedIn, UserPrincipalName, DownLevelLogonName, OmitCredentials,
        OmitDomain, CustomCredentials
    }
}
