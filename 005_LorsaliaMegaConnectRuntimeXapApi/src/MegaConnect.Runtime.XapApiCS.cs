/*
 * Declares the remoting contracts and shared value sets through which remote hosts and standalone
 * servers talk to a GigaSpaces XAP grid. The two interfaces are service contracts: hosts and
 * standalone servers register, report state or keep-alives, and read configuration through them.
 * Within a method, the parameter marked with the service routing attribute is the one whose value
 * XAP uses to route the remote call. The enums are the vocabulary those calls carry, such as host
 * and server states, request types and license results. LogModuleNames supplies fixed labels for
 * log modules.
 */
namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    /// <summary>
    /// Contract for remote hosts. Several methods come in pairs, where the later variant adds
    /// parameters or returns a response object instead of a string or nothing, so both shapes stay
    /// callable side by side.
    /// </summary>
    public interface IRemoteHostProcessingUnit
    {
        /// <summary>
        /// Routes on remoteAgentId and returns a plain string, where RegisterRemoteHost75 takes an
        /// extra hostType and returns a structured response.
        /// </summary>
        string RegisterRemoteHost([GigaSpaces.XAP.Remoting.Routing.ServiceRoutingAttribute()] string remoteAgentId, string disambiguationId, string previousRemoteHostId, Lorsalia.Utilities.Generic.SystemInformation systemInformation, Lorsalia.MegaConnect.Runtime.XapApi.RemoteHostInfo remoteHostInfo, Lorsalia.MegaConnect.Runtime.XapApi.AccessServerInfo accessServerInfo);
        Lorsalia.MegaConnect.Runtime.XapApi.RegisterRemoteHost75Response RegisterRemoteHost75([GigaSpaces.XAP.Remoting.Routing.ServiceRoutingAttribute()] string remoteAgentId, string disambiguationId, string previousRemoteHostId, Lorsalia.Utilities.Generic.SystemInformation systemInformation, Lorsalia.MegaConnect.Runtime.XapApi.RemoteHostInfo remoteHostInfo, Lorsalia.MegaConnect.Runtime.XapApi.AccessServerInfo accessServerInfo, Lorsalia.MegaConnect.Runtime.XapApi.HostType hostType);
        /// <summary>
        /// Unlike most host calls, this one routes on remoteHostId, not remoteAgentId. Omitted
        /// optional arguments become null at the call site, and it adds the start menu application
        /// list that SetRemoteHostStatus lacks.
        /// </summary>
        Lorsalia.MegaConnect.Runtime.XapApi.SetRemoteHostResponse SetRemoteHostStatus75(string remoteAgentId, [GigaSpaces.XAP.Remoting.Routing.ServiceRoutingAttribute()] string remoteHostId, Lorsalia.MegaConnect.Runtime.XapApi.RemoteHostState currentStatus, Lorsalia.Utilities.Generic.SystemInformation systemInformation = null, Lorsalia.MegaConnect.Runtime.XapApi.ResourcesToCheckReply availableResources = null, Lorsalia.MegaConnect.Runtime.XapApi.AccessServerInfo accessServerInfo = null, System.Collections.Generic.IList<Lorsalia.MegaConnect.Runtime.XapApi.BrowsingApplication> allStartMenuApps = null);
        void SetRemoteHostStatus(string remoteAgentId, [GigaSpaces.XAP.Remoting.Routing.ServiceRoutingAttribute()] string remoteHostId, Lorsalia.MegaConnect.Runtime.XapApi.RemoteHostState currentStatus, Lorsalia.Utilities.Generic.SystemInformation systemInformation = null, Lorsalia.MegaConnect.Runtime.XapApi.ResourcesToCheckReply availableResources = null, Lorsalia.MegaConnect.Runtime.XapApi.AccessServerInfo accessServerInfo = null);
        void KeepAliveResponse(string remoteAgentId, [GigaSpaces.XAP.Remoting.Routing.ServiceRoutingAttribute()] string remoteHostId, string messageId, Lorsalia.MegaConnect.Runtime.XapApi.ServerResponse serverResponse);
        /// <summary>
        /// Callers get a compiler warning pointing them to NewRdpSessionCcId.
        /// </summary>
        [System.ObsoleteAttribute("Use NewRdpSessionCcId")]
        string FindEndUserForNewRdpSession(string remoteAgentId, [GigaSpaces.XAP.Remoting.Routing.ServiceRoutingAttribute()] string remoteHostId, string userId, string clientName);
        Lorsalia.MegaConnect.Runtime.XapApi.NewSessionInfo NewRdpSession([GigaSpaces.XAP.Remoting.Routing.ServiceRoutingAttribute()] string endUserId, string remoteAgentId, string remoteHostId, Lorsalia.Utilities.Generic.RdpSessionInfo rdpSessionInfo);
        /// <summary>
        /// Same inputs as NewRdpSession, but the call is routed by the integer ccId instead of
        /// endUserId.
        /// </summary>
        Lorsalia.MegaConnect.Runtime.XapApi.NewSessionInfo NewRdpSessionCcId([GigaSpaces.XAP.Remoting.Routing.ServiceRoutingAttribute()] int ccId, string remoteAgentId, string remoteHostId, Lorsalia.Utilities.Generic.RdpSessionInfo rdpSessionInfo);
        /// <summary>
        /// Takes only the routed ccId, with no agent, host or RDP session details.
        /// </summary>
        Lorsalia.MegaConnect.Runtime.XapApi.NewSessionInfo NewRdpSessionUnmonitored([GigaSpaces.XAP.Remoting.Routing.ServiceRoutingAttribute()] int ccId);
        string NewProcess([GigaSpaces.XAP.Remoting.Routing.ServiceRoutingAttribute()] string endUserId, string remoteSessionId, int rdpSessionId, string remoteAgentId, string remoteHostId, string[] resourceDefinitionId);
        bool RdpSessionStatusChanged([GigaSpaces.XAP.Remoting.Routing.ServiceRoutingAttribute()] string endUserId, string remoteSessionId, Lorsalia.Utilities.Generic.WTS_CONNECTSTATE_CLASS rdpState);
        /// <summary>
        /// Neither parameter carries the routing attribute, unlike the host-specific calls around
        /// it.
        /// </summary>
        void CloseRemoteSessionsOnHost(string remoteHostId, string tenantId);
        Lorsalia.MegaConnect.Runtime.XapApi.RemoteHostState GetRemoteHostStatus(string remoteAgentId, [GigaSpaces.XAP.Remoting.Routing.ServiceRoutingAttribute()] string remoteHostId);
        System.Collections.Generic.IDictionary<string, object> GetConfiguration([GigaSpaces.XAP.Remoting.Routing.ServiceRoutingAttribute()] string remoteHostId);
        string GetServerVersion();
        string GetGridName();
        /// <summary>
        /// Routed by remoteHostId, with maxAllowed passed alongside it to the lock request.
        /// </summary>
        string CreateRemoteHostRequestLock([GigaSpaces.XAP.Remoting.Routing.ServiceRoutingAttribute()] string remoteHostId, int maxAllowed);
        Lorsalia.MegaConnect.Runtime.XapApi.SecureBlazeInfo GetSecuredBlazeFile([GigaSpaces.XAP.Remoting.Routing.ServiceRoutingAttribute()] string endUserId, string connectionId);
        Lorsalia.MegaConnect.Runtime.XapApi.SecureBlazeFilePropertyInfo SecureBlazeFilePropertyInfo();
    }
    /// <summary>
    /// Contract for standalone servers, all keyed by serverUid where a key is taken.
    /// </summary>
    public interface IStandaloneServerProcessingUnit
    {
        Lorsalia.Utilities.Generic.StandaloneServerId Register([GigaSpaces.XAP.Remoting.Routing.ServiceRoutingAttribute()] string serverUid, string instanceName, Lorsalia.MegaConnect.Runtime.XapApi.StandaloneServerType serverType, Lorsalia.Utilities.Generic.SystemInformation systemInfo, object additionalInfo, string description, string ipAddress);
        /// <summary>
        /// Register2 is Register plus buildVersion.
        /// </summary>
        Lorsalia.Utilities.Generic.StandaloneServerId Register2([GigaSpaces.XAP.Remoting.Routing.ServiceRoutingAttribute()] string serverUid, string instanceName, Lorsalia.MegaConnect.Runtime.XapApi.StandaloneServerType serverType, Lorsalia.Utilities.Generic.SystemInformation systemInfo, object additionalInfo, string description, string ipAddress, string buildVersion);
        /// <summary>
        /// Register3 replaces the description, ipAddress and buildVersion arguments with a single
        /// registrationInfo object.
        /// </summary>
        Lorsalia.Utilities.Generic.StandaloneServerId Register3([GigaSpaces.XAP.Remoting.Routing.ServiceRoutingAttribute()] string serverUid, string instanceName, Lorsalia.MegaConnect.Runtime.XapApi.StandaloneServerType serverType, Lorsalia.Utilities.Generic.SystemInformation systemInfo, object additionalInfo, Lorsalia.MegaConnect.Runtime.XapApi.StandaloneServerRegistrationInfo registrationInfo);
        /// <summary>
        /// Returns an untyped object, whereas GetConfigurationDict returns the configuration as a
        /// string-keyed dictionary.
        /// </summary>
        object GetConfigurationProperties([GigaSpaces.XAP.Remoting.Routing.ServiceRoutingAttribute()] string serverUid, Lorsalia.MegaConnect.Runtime.XapApi.StandaloneServerType serverType);
        System.Collections.Generic.IDictionary<string, object> GetConfigurationDict([GigaSpaces.XAP.Remoting.Routing.ServiceRoutingAttribute()] string serverUid, Lorsalia.MegaConnect.Runtime.XapApi.StandaloneServerType serverType);
        void SetState([GigaSpaces.XAP.Remoting.Routing.ServiceRoutingAttribute()] string serverUid, Lorsalia.MegaConnect.Runtime.XapApi.StandaloneServerState newState);
        /// <summary>
        /// systemInfo and additionalInfo may be left out, in which case null is sent.
        /// </summary>
        void KeepAlive([GigaSpaces.XAP.Remoting.Routing.ServiceRoutingAttribute()] string serverUid, Lorsalia.MegaConnect.Runtime.XapApi.StandaloneServerState serverState, Lorsalia.Utilities.Generic.SystemInformation systemInfo = null, object additionalInfo = null);
        void VerifyCloudConnectAvailable();
    }
    /// <summary>
    /// The default value of this enum, as of any uninitialized field of its type, is 0, which here
    /// is LicenseValid.
    /// </summary>
    [Lorsalia.Utilities.Generic.NeedsTranslationAttribute()]
    public enum LicenseStatus
    {
        LicenseValid = 0,
        LicenseInvalidGridName = 1,
        LicenseInvalidDemoExpired = 2,
        LicenseInvalidDemoMaxSessions = 3,
        LicenseInvalidTestExpiration = 4,
        LicenseCorrupted = 5,
        LicenseExpired = 6,
        LicenseUnlicensed = 7,
        LicenseCannotBeVerified = 8,
        LicenseInvalidProduct = 9,
    }
    [Lorsalia.Utilities.Generic.NeedsTranslationAttribute()]
    public enum LicenseType
    {
        Demo = 0,
        Issued = 1,
        Test = 2,
        Unknown = 3,
    }
    public static class LogModuleNames
    {
        /// <summary>
        /// These are const, so their string values are copied into every referencing assembly at
        /// compile time. Changing one needs those assemblies rebuilt before they see the new text.
        /// </summary>
        public const string AdminLogModule = "Admininstration Mgmt";
        
        public const string AdminWebServiceModule = "Admin Web Service";
        
        public const string AuthenticationLogModule = "Authentication Mgmt";
        
        public const string CloudConnectBLServiceModule = "Business Logic Service";
        
        public const string EndUserLogModule = "End User Mgmt";
        
        public const string EndUserWebServiceModule = "End User Web Service";
        
        public const string EsgClientLogModule = "ESG Service";
        
        public const string EsgServerLogModule = "Token Mgmt";
        
        public const string HostGroupModule = "Host Group Mgmt";
        
        public const string LoggingLogModule = "Logging Mgmt";
        
        public const string RemoteAgentLogModule = "Remote Agent Service";
        
        public const string RemoteAgentWebServiceModule = "Remote Agent Web Service";
        
        public const string RemoteHostLogModule = "Remote Host Mgmt";
        
        public const string RuntimeLogModule = "Runtime Mgmt";
        
        public const string SecurityLogModule = "Security Mgmt";
        
        public const string StandaloneServerLogModule = "Service Mgmt";
        
        public const string TestingLogModule = "Testing";
    }
    [Lorsalia.Utilities.Generic.NeedsTranslationAttribute()]
    public enum MechanismType
    {
        NamedUser = 0,
        ConcurrentUser = 1,
    }
    /// <summary>
    /// Declared out of numeric order. Compared by value, the order is Verbose 0 &lt; Debugging 1
    /// &lt; Info 2 &lt; Warning 3 &lt; Error 4 &lt; Reporting 5 &lt; Critical 6 &lt; Audit 7.
    /// </summary>
    [Lorsalia.Utilities.Generic.CppJsonQtAttribute()]
    public enum PriorityLevel
    {
        Audit = 7,
        Critical = 6,
        Debugging = 1,
        Error = 4,
        Info = 2,
        Reporting = 5,
        Verbose = 0,
        Warning = 3,
    }
    /// <summary>
    /// Declared out of numeric order, with Unknown = 0 as the value an unset field holds.
    /// </summary>
    public enum RemoteHostMachineStatus
    {
        Running = 3,
        ShutdownRequested = 4,
        Stopped = 1,
        StartRequested = 2,
        WakeOnLanRequested = 5,
        Unknown = 0,
    }
    [Lorsalia.Utilities.Generic.CppJsonQtAttribute()]
    public enum RemoteHostRequestType
    {
        None = 0,
        Shutdown = 1,
        Restart = 2,
        ConfigChanged = 3,
        HostAgentBrowse = 4,
        HostAgentApplications = 5,
        HostAgentFindApplication = 6,
        RestartXapLocal = 7,
        RestartXapGlobal = 8,
        HostSessionOperation = 9,
        HostApplicationSharing = 10,
    }
    [Lorsalia.Utilities.Generic.NeedsTranslationAttribute()]
    [Lorsalia.Utilities.Generic.CppJsonQtAttribute()]
    public enum RemoteHostState
    {
        None = 0,
        Registered = 1,
        Running = 2,
        Stopped = 3,
        LostContact = 4,
        PermanentlyDisconnected = 5,
        TemporarilyDisconnected = 6,
    }
    public enum RemoteHostVersionStatus
    {
        None = 0,
        UpToDate = 1,
        UpdateRequired = 2,
        UpdateRecommended = 3,
    }
    /// <summary>
    /// Values are distinct bits and can be combined. SessionLogOff | SendMessage is 2 + 8 = 10, and
    /// a value tests for ShadowControl with (value &amp; 32) != 0. None (0) means no operation is
    /// set.
    /// </summary>
    [System.FlagsAttribute()]
    [Lorsalia.Utilities.Generic.CppJsonQtAttribute()]
    public enum RemoteSessionOperationType
    {
        None = 0,
        SessionDisconnect = 1,
        SessionLogOff = 2,
        SessionReset = 4,
        SendMessage = 8,
        ShadowViewOnly = 16,
        ShadowControl = 32,
    }
    /// <summary>
    /// Not a flags enum: ReconnectAndShare is its own value 4, while Reconnect | Share would give
    /// 3, which is New.
    /// </summary>
    public enum ResourceBindingSessionType
    {
        None = 0,
        Reconnect = 1,
        Share = 2,
        New = 3,
        ReconnectAndShare = 4,
    }
    public enum SessionShadowMode
    {
        NotSupported = 0,
        ViewOrControl = 1,
        ControlOnly = 2,
    }
    /// <summary>
    /// Without the Flags attribute, Mixed is a separate case that merely equals Broadcast |
    /// Explicit numerically (1 | 2 = 3).
    /// </summary>
    public enum StandaloneServerLusMode
    {
        Unknown = 0,
        Broadcast = 1,
        Explicit = 2,
        Mixed = 3,
    }
    [Lorsalia.Utilities.Generic.CppJsonQtAttribute()]
    public enum StandaloneServerRequestType
    {
        None = 0,
        Shutdown = 1,
        Restart = 2,
        ConfigChanged = 3,
        HostAgentBrowse = 4,
        HostAgentApplications = 5,
        HostAgentFindApplication = 6,
        RestartXapLocal = 7,
        RestartXapGlobal = 8,
        HostSessionOperation = 9,
        HostApplicationSharing = 10,
    }
    [Lorsalia.Utilities.Generic.NeedsTranslationAttribute()]
    public enum StandaloneServerState
    {
        Uninitialized = 0,
        Registered = 1,
        Running = 2,
        UnableToFunction = 3,
        Stopped = 4,
        LostContact = 5,
        PermanentlyDisconnected = 6,
        TemporarilyDisconnected = 7,
    }
    /// <summary>
    /// None = 0 is the default. The other values name the kinds of standalone server passed to
    /// Register and the configuration calls.
    /// </summary>
    public enum StandaloneServerType
    {
        None = 0,
        ESG = 1,
        RemoteAgent = 2,
        EndUserWebService = 3,
        AdminWebService = 4,
        CloudConnectBLService = 5,
        RemoteAgentWebService = 6,
    }
}
