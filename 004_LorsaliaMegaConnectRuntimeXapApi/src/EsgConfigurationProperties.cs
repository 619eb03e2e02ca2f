/*
 * Declares the typed settings keys of one property set and binds them to a definition loaded from
 * an XML file in the assembly's directory. Each key is a static readonly PropertySetKey<T> built
 * from a $-separated name and an AllowablePropertyComputation value. The keys and then the
 * definition are created once, during type initialization, in the order they appear. An instance
 * holds only the container type and id it passes to the base SpacePropertySet and an
 * EsgComponentId, while Definition() and the static PropertySetDefinition property return the same
 * shared definition object. GetImplicitVariableBindings adds one OID variable binding for any
 * property name.
 */
using Lorsalia.CloudConnect.Utilities;
using Lorsalia.Utilities.Generic;
using System;
using System.Collections.Generic;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    /// <summary>
    /// Nearly all members are static, so every instance shares the same keys, definition and
    /// s_CurrentEndUserWebServers object. Static fields are not part of an instance's serialized
    /// state; only instance data such as EsgComponentId and whatever the base class holds travels
    /// with a serialized object.
    /// </summary>
    [Serializable]
    [RequiresBackwardCompatibility()]
    public class EsgConfigurationProperties : SpacePropertySet
    {
        /// <summary>
        /// The one container type and id given by the caller are passed to the base constructor
        /// twice, filling both pairs of container parameters with the same values. The constructor
        /// sets nothing itself, so EsgComponentId starts as null.
        /// </summary>
        public EsgConfigurationProperties(LogMessageDescriptorNoArgs name, bool rootOfInheritanceTree,
            PropertySetContainerType containerType, string containerId)
            : base(name, rootOfInheritanceTree, containerType, containerId,
                containerType, containerId)
        {
        }

        /// <summary>
        /// Only code in this assembly can assign it, and nothing in this class does, so it stays
        /// null until such code sets it after construction.
        /// </summary>
        public string EsgComponentId { get; internal set; }

        /// <summary>
        /// Returns the static definition rather than a per-instance one, so every instance reports
        /// the same definition object; a change made through that object is seen by all instances.
        /// </summary>
        public override PropertySetDefinition Definition()
        {
            return sm_PropertySetDefinition;
        }

        /// <summary>
        /// Gives the same object as Definition() without needing an instance, for code that works
        /// with the key layout before any property set exists.
        /// </summary>
        public static PropertySetDefinition PropertySetDefinition
        {
            get { return sm_PropertySetDefinition; }
        }

        /// <summary>
        /// Gives the same single binding whatever propertyName is passed, so every property path
        /// built from this set can use the extension OID variable. The value is the OID string for
        /// the LorsaliaServer component certificate suffix, taken through .Value. A new dictionary
        /// is built on each call, so callers may change it without touching other callers.
        /// </summary>
        public override IDictionary<string, object> GetImplicitVariableBindings(string propertyName)
        {
            // CertificateUtilities.GetCertificateExtensionOid is called afresh on every call and
            // its result is not cached here, so each binding dictionary reflects that call's
            // current answer.
            return new Dictionary<string, object>()
            {
                {CloudConnectDefaultSettings.LorsaliaConnectExtensionOidVariableName, CertificateUtilities.GetCertificateExtensionOid(CertificateUtilities.ComponentCertificateOidSuffix.LorsaliaServer).Value},
            };
        }

        /// <summary>
        /// Key strings use $ to split section from setting, and each field name is its key string
        /// with every $ turned into an underscore: "Admin$InactivityTimeoutMinutes" becomes
        /// Admin_InactivityTimeoutMinutes. The Int32 type only fixes how the value is read; the
        /// unit in the name is not enforced or converted by the key.
        /// </summary>
        public static readonly PropertySetKey<Int32> Admin_InactivityTimeoutMinutes = PropertySetKey<Int32>.Create("Admin$InactivityTimeoutMinutes", AllowablePropertyComputation.FromPolicy);

        /// <summary>
        /// The boolean switch and the two address keys below are separate entries, so turning the
        /// switch on does not by itself supply addresses; each list key holds one string, and this
        /// class does not split or parse it.
        /// </summary>
        public static readonly PropertySetKey<Boolean> Admin_WhitelistByIPAddressesEnabled = PropertySetKey<Boolean>.Create("Admin$WhitelistByIPAddressesEnabled", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<String> Admin_WhitelistAllowedIPv4Addresses = PropertySetKey<String>.Create("Admin$WhitelistAllowedIPv4Addresses", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<String> Admin_WhitelistAllowedIPv6Addresses = PropertySetKey<String>.Create("Admin$WhitelistAllowedIPv6Addresses", AllowablePropertyComputation.FromPolicy);

        /// <summary>
        /// The Advanced keys mix two booleans and one Int32; like the rest created with FromPolicy,
        /// they differ from each other only in name and value type.
        /// </summary>
        public static readonly PropertySetKey<Boolean> Advanced_EnhancedSsl = PropertySetKey<Boolean>.Create("Advanced$EnhancedSsl", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<Boolean> Advanced_ConfigureNetworkInternalBufferSize = PropertySetKey<Boolean>.Create("Advanced$ConfigureNetworkInternalBufferSize", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<Int32> Advanced_GCCollectFreqSeconds = PropertySetKey<Int32>.Create("Advanced$GCCollectFreqSeconds", AllowablePropertyComputation.FromPolicy);

        /// <summary>
        /// The AuthenticationServer keys are independent entries: the Enabled flag, the address
        /// string, the port and the two timing values are each read on their own, and nothing here
        /// keeps them consistent with each other.
        /// </summary>
        public static readonly PropertySetKey<Boolean> AuthenticationServer_Enabled = PropertySetKey<Boolean>.Create("AuthenticationServer$Enabled", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<String> AuthenticationServer_Address = PropertySetKey<String>.Create("AuthenticationServer$Address", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<Int32> AuthenticationServer_Port = PropertySetKey<Int32>.Create("AuthenticationServer$Port", AllowablePropertyComputation.FromPolicy);

        /// <summary>
        /// A plain string key; no DNS-name format is checked when the key is created, since Create
        /// receives only the name and the computation mode.
        /// </summary>
        public static readonly PropertySetKey<String> AuthenticationServer_CertificateDnsIdentity = PropertySetKey<String>.Create("AuthenticationServer$CertificateDnsIdentity", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<Int32> AuthenticationServer_MaxClockSkewMinutes = PropertySetKey<Int32>.Create("AuthenticationServer$MaxClockSkewMinutes", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<Int32> AuthenticationServer_KeepAliveFreqSeconds = PropertySetKey<Int32>.Create("AuthenticationServer$KeepAliveFreqSeconds", AllowablePropertyComputation.FromPolicy);

        /// <summary>
        /// X509FindType is the framework enum that says how a certificate search value is matched,
        /// for example FindByThumbprint or FindBySubjectName, and it is meant to be read together
        /// with Security_CertificateFindValue.
        /// </summary>
        public static readonly PropertySetKey<X509FindType> Security_CertificateFindBy = PropertySetKey<X509FindType>.Create("Security$CertificateFindBy", AllowablePropertyComputation.FromPolicy);

        /// <summary>
        /// This is the only key in the class created with FromContainerAndBelow; every other key
        /// except InternalWebServer_FolderList uses FromPolicy, so changing this mode changes where
        /// the find value may be computed from.
        /// </summary>
        public static readonly PropertySetKey<String> Security_CertificateFindValue = PropertySetKey<String>.Create("Security$CertificateFindValue", AllowablePropertyComputation.FromContainerAndBelow);

        public static readonly PropertySetKey<Boolean> Security_ConnectionBrokerOnlyMode = PropertySetKey<Boolean>.Create("Security$ConnectionBrokerOnlyMode", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<Boolean> Security_IgnoreClientCertificateErrors = PropertySetKey<Boolean>.Create("Security$IgnoreClientCertificateErrors", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<Boolean> Security_IgnoreHostCertificateErrors = PropertySetKey<Boolean>.Create("Security$IgnoreHostCertificateErrors", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<Boolean> Security_IgnoreHttpWebHostCertificateErrors = PropertySetKey<Boolean>.Create("Security$IgnoreHttpWebHostCertificateErrors", AllowablePropertyComputation.FromPolicy);

        /// <summary>
        /// SslProtocols is a flags enum, so one stored value can name several protocols at once:
        /// Tls12 | Tls13 is a single value with both bits set. The client-side and host-side keys
        /// are separate, so each side can carry a different set.
        /// </summary>
        public static readonly PropertySetKey<SslProtocols> Security_SslProtocolsWithClient = PropertySetKey<SslProtocols>.Create("Security$SslProtocolsWithClient", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<SslProtocols> Security_SslProtocolsWithHost = PropertySetKey<SslProtocols>.Create("Security$SslProtocolsWithHost", AllowablePropertyComputation.FromPolicy);

        /// <summary>
        /// Plain string keys that sit beside the two SslProtocols keys; they are typed as String,
        /// not SslProtocols, so nothing in the key ties their text to the enum values above.
        /// </summary>
        public static readonly PropertySetKey<String> Security_SslProtocolsWithHostAdminUIHelper = PropertySetKey<String>.Create("Security$SslProtocolsWithHostAdminUIHelper", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<String> Security_SslProtocolsWithClientAdminUIHelper = PropertySetKey<String>.Create("Security$SslProtocolsWithClientAdminUIHelper", AllowablePropertyComputation.FromPolicy);

        /// <summary>
        /// Each listening endpoint is split into an Int32 port key and a string bind-address key,
        /// so the port and the address are stored and resolved separately.
        /// </summary>
        public static readonly PropertySetKey<Int32> Network_SecuredPort = PropertySetKey<Int32>.Create("Network$SecuredPort", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<String> Network_SecuredPortBindAddress = PropertySetKey<String>.Create("Network$SecuredPortBindAddress", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<Int32> Network_NonSecuredPort = PropertySetKey<Int32>.Create("Network$NonSecuredPort", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<String> Network_NonSecuredPortBindAddress = PropertySetKey<String>.Create("Network$NonSecuredPortBindAddress", AllowablePropertyComputation.FromPolicy);

        /// <summary>
        /// The redirect switch and the two host strings that follow are independent keys; none of
        /// them is derived from the secured or non-secured port values.
        /// </summary>
        public static readonly PropertySetKey<Boolean> Network_EnableNonSecuredPortForHttpsAutoRedirect = PropertySetKey<Boolean>.Create("Network$EnableNonSecuredPortForHttpsAutoRedirect", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<String> Network_AutoRedirectAllowedHost = PropertySetKey<String>.Create("Network$AutoRedirectAllowedHost", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<String> Network_AutoRedirectHttpToHost = PropertySetKey<String>.Create("Network$AutoRedirectHttpToHost", AllowablePropertyComputation.FromPolicy);

        /// <summary>
        /// An Int32 key for the listen queue length; no range is set here, so bounds, if any, come
        /// from the XML definition or the code that reads the value.
        /// </summary>
        public static readonly PropertySetKey<Int32> Network_ListenBacklog = PropertySetKey<Int32>.Create("Network$ListenBacklog", AllowablePropertyComputation.FromPolicy);

        /// <summary>
        /// A single boolean key; like every FromPolicy key here, its value is resolved through the
        /// property-set machinery rather than stored in this class.
        /// </summary>
        public static readonly PropertySetKey<Boolean> Network_DrainingMode = PropertySetKey<Boolean>.Create("Network$DrainingMode", AllowablePropertyComputation.FromPolicy);

        /// <summary>
        /// An Int32 key in the Visitor section; the Seconds suffix is part of the name only, and
        /// the key itself does no conversion.
        /// </summary>
        public static readonly PropertySetKey<Int32> Visitor_HandshakeTimeoutSeconds = PropertySetKey<Int32>.Create("Visitor$HandshakeTimeoutSeconds", AllowablePropertyComputation.FromPolicy);

        /// <summary>
        /// The client whitelist repeats the Admin pattern of one boolean switch plus one IPv4
        /// string and one IPv6 string, each stored as its own key.
        /// </summary>
        public static readonly PropertySetKey<Boolean> Visitor_ClientWhitelistByIPAddressesEnabled = PropertySetKey<Boolean>.Create("Visitor$ClientWhitelistByIPAddressesEnabled", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<String> Visitor_ClientWhitelistAllowedIPv4Addresses = PropertySetKey<String>.Create("Visitor$ClientWhitelistAllowedIPv4Addresses", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<String> Visitor_ClientWhitelistAllowedIPv6Addresses = PropertySetKey<String>.Create("Visitor$ClientWhitelistAllowedIPv6Addresses", AllowablePropertyComputation.FromPolicy);

        /// <summary>
        /// The relay-server whitelist is a third copy of the same three-key pattern under its own
        /// names, so its values are separate from the client and Admin lists.
        /// </summary>
        public static readonly PropertySetKey<Boolean> Visitor_RelayServerWhitelistByIPAddressesEnabled = PropertySetKey<Boolean>.Create("Visitor$RelayServerWhitelistByIPAddressesEnabled", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<String> Visitor_RelayServerWhitelistAllowedIPv4Addresses = PropertySetKey<String>.Create("Visitor$RelayServerWhitelistAllowedIPv4Addresses", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<String> Visitor_RelayServerWhitelistAllowedIPv6Addresses = PropertySetKey<String>.Create("Visitor$RelayServerWhitelistAllowedIPv6Addresses", AllowablePropertyComputation.FromPolicy);

        /// <summary>
        /// Two boolean switches for target hosts; they are separate keys, so both can be true or
        /// false at once, and this class does not rule out any combination.
        /// </summary>
        public static readonly PropertySetKey<Boolean> Visitor_TargetHostRestrictedToRelayServerIPEnabled = PropertySetKey<Boolean>.Create("Visitor$TargetHostRestrictedToRelayServerIPEnabled", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<Boolean> Visitor_TargetHostWhitelistByIPAddressesEnabled = PropertySetKey<Boolean>.Create("Visitor$TargetHostWhitelistByIPAddressesEnabled", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<String> Visitor_TargetHostWhitelistAllowedIPv4Addresses = PropertySetKey<String>.Create("Visitor$TargetHostWhitelistAllowedIPv4Addresses", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<String> Visitor_TargetHostWhitelistAllowedIPv6Addresses = PropertySetKey<String>.Create("Visitor$TargetHostWhitelistAllowedIPv6Addresses", AllowablePropertyComputation.FromPolicy);

        /// <summary>
        /// Header whitelists are kept as single strings like the IP lists; how several entries are
        /// packed into one string is not fixed by the key.
        /// </summary>
        public static readonly PropertySetKey<String> Visitor_OriginHttpHeaderWhitelistAddresses = PropertySetKey<String>.Create("Visitor$OriginHttpHeaderWhitelistAddresses", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<String> Visitor_HostHttpHeaderWhitelistAddresses = PropertySetKey<String>.Create("Visitor$HostHttpHeaderWhitelistAddresses", AllowablePropertyComputation.FromPolicy);

        /// <summary>
        /// Typed with the custom UrlServicePointsFilter, which is why
        /// UrlServicePointsFilterCustomType.CustomType has to be registered in the definition's
        /// type list below.
        /// </summary>
        public static readonly PropertySetKey<UrlServicePointsFilter> ExternalWebServer_UrlServicePointsFilter = PropertySetKey<UrlServicePointsFilter>.Create("ExternalWebServer$UrlServicePointsFilter", AllowablePropertyComputation.FromPolicy);

        /// <summary>
        /// Typed as List&lt;string&gt;, so the resolved value is a mutable list object rather than
        /// a single string; callers that change the list are working with a reference, not text.
        /// </summary>
        public static readonly PropertySetKey<List<string>> ExternalWebServer_UrlDefaultServicePoints = PropertySetKey<List<string>>.Create("ExternalWebServer$UrlDefaultServicePoints", AllowablePropertyComputation.FromPolicy);

        /// <summary>
        /// The InternalWebServer switches are plain booleans, each resolved on its own through
        /// FromPolicy.
        /// </summary>
        public static readonly PropertySetKey<Boolean> InternalWebServer_Enabled = PropertySetKey<Boolean>.Create("InternalWebServer$Enabled", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<Boolean> InternalWebServer_ForwardOriginalHostHeader = PropertySetKey<Boolean>.Create("InternalWebServer$ForwardOriginalHostHeader", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<Boolean> InternalWebServer_ForwardFaviconRequest = PropertySetKey<Boolean>.Create("InternalWebServer$ForwardFaviconRequest", AllowablePropertyComputation.FromPolicy);

        /// <summary>
        /// The next four keys are strings typed plainly as String; no header syntax is checked when
        /// the keys are created.
        /// </summary>
        public static readonly PropertySetKey<String> InternalWebServer_XFrameOptions = PropertySetKey<String>.Create("InternalWebServer$XFrameOptions", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<String> InternalWebServer_ContentSecurityPolicy = PropertySetKey<String>.Create("InternalWebServer$ContentSecurityPolicy", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<String> InternalWebServer_AccessControlAllowOrigin = PropertySetKey<String>.Create("InternalWebServer$AccessControlAllowOrigin", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<String> InternalWebServer_StrictTransportSecurity = PropertySetKey<String>.Create("InternalWebServer$StrictTransportSecurity", AllowablePropertyComputation.FromPolicy);

        /// <summary>
        /// A boolean key alongside the header string keys; it is resolved separately and does not
        /// alter those string values.
        /// </summary>
        public static readonly PropertySetKey<Boolean> InternalWebServer_ExcludeServerHeader = PropertySetKey<Boolean>.Create("InternalWebServer$ExcludeServerHeader", AllowablePropertyComputation.FromPolicy);

        /// <summary>
        /// An Int32 key; the Minutes suffix is only part of the name.
        /// </summary>
        public static readonly PropertySetKey<Int32> InternalWebServer_ClientSessionCookieTimeoutMinutes = PropertySetKey<Int32>.Create("InternalWebServer$ClientSessionCookieTimeoutMinutes", AllowablePropertyComputation.FromPolicy);

        /// <summary>
        /// A boolean key paired by name with the folder keys below; it and
        /// InternalWebServer_FolderList are separate entries with different computation modes.
        /// </summary>
        public static readonly PropertySetKey<Boolean> InternalWebServer_AllowAccessForNonListedFolders = PropertySetKey<Boolean>.Create("InternalWebServer$AllowAccessForNonListedFolders", AllowablePropertyComputation.FromPolicy);

        /// <summary>
        /// A single string key, separate from the folder list; nothing here requires it to match an
        /// entry in InternalWebServer_FolderList.
        /// </summary>
        public static readonly PropertySetKey<String> InternalWebServer_DefaultFolder = PropertySetKey<String>.Create("InternalWebServer$DefaultFolder", AllowablePropertyComputation.FromPolicy);

        /// <summary>
        /// The only key created with FromPcsAndAbove. Its List&lt;WebServerFolder&gt; type needs
        /// both WebServerFolderTypeInfo.CustomType and CustomTypeList, which are placed first in
        /// the type list of the definition.
        /// </summary>
        public static readonly PropertySetKey<List<WebServerFolder>> InternalWebServer_FolderList =
            PropertySetKey<List<WebServerFolder>>.Create("InternalWebServer$FolderList", AllowablePropertyComputation.FromPcsAndAbove);

        /// <summary>
        /// The EventLog section has two boolean keys; each uses FromPolicy like most keys here.
        /// </summary>
        public static readonly PropertySetKey<Boolean> EventLog_Enabled = PropertySetKey<Boolean>.Create("EventLog$Enabled", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<Boolean> EventLog_UseOldEventLogSourceName = PropertySetKey<Boolean>.Create("EventLog$UseOldEventLogSourceName", AllowablePropertyComputation.FromPolicy);

        /// <summary>
        /// Nesting goes deeper here: "Log$Level$HttpDataWatch$AccessPortal" has four $-separated
        /// parts and becomes Log_Level_HttpDataWatch_AccessPortal. Each key is typed as TraceLevel,
        /// so one level is stored per area.
        /// </summary>
        public static readonly PropertySetKey<TraceLevel> Log_Level_HttpDataWatch_AccessPortal = PropertySetKey<TraceLevel>.Create("Log$Level$HttpDataWatch$AccessPortal", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<TraceLevel> Log_Level_HttpDataWatch_Admin = PropertySetKey<TraceLevel>.Create("Log$Level$HttpDataWatch$Admin", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<TraceLevel> Log_Level_HttpDataWatch_LorsaliaWebServer = PropertySetKey<TraceLevel>.Create("Log$Level$HttpDataWatch$LorsaliaWebServer", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<TraceLevel> Log_Level_HttpDataWatch_ExternalWebServer = PropertySetKey<TraceLevel>.Create("Log$Level$HttpDataWatch$ExternalWebServer", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<TraceLevel> Log_Level_HttpDataWatch_FileTransfer = PropertySetKey<TraceLevel>.Create("Log$Level$HttpDataWatch$FileTransfer", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<TraceLevel> Log_Level_HttpDataWatch_HttpProxy = PropertySetKey<TraceLevel>.Create("Log$Level$HttpDataWatch$HttpProxy", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<TraceLevel> Log_Level_HttpDataWatch_HttpSession = PropertySetKey<TraceLevel>.Create("Log$Level$HttpDataWatch$HttpSession", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<TraceLevel> Log_Level_HttpDataWatch_InternalWebServer = PropertySetKey<TraceLevel>.Create("Log$Level$HttpDataWatch$InternalWebServer", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<TraceLevel> Log_Level_HttpDataWatch_Sso = PropertySetKey<TraceLevel>.Create("Log$Level$HttpDataWatch$Sso", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<TraceLevel> Log_Level_HttpDataWatch_VMwareView = PropertySetKey<TraceLevel>.Create("Log$Level$HttpDataWatch$VMwareView", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<TraceLevel> Log_Level_HttpDataWatch_WebSocketHandshake = PropertySetKey<TraceLevel>.Create("Log$Level$HttpDataWatch$WebSocketHandshake", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<TraceLevel> Log_Level_HttpDataWatch_Other = PropertySetKey<TraceLevel>.Create("Log$Level$HttpDataWatch$Other", AllowablePropertyComputation.FromPolicy);

        /// <summary>
        /// Per-role levels follow the same four-part Log$Level$Role$ naming and TraceLevel type as
        /// the HttpDataWatch keys above, but they are separate keys, so a role and an HTTP area can
        /// carry different levels.
        /// </summary>
        public static readonly PropertySetKey<TraceLevel> Log_Level_Role_Visitor = PropertySetKey<TraceLevel>.Create("Log$Level$Role$Visitor", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<TraceLevel> Log_Level_Role_Session = PropertySetKey<TraceLevel>.Create("Log$Level$Role$Session", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<TraceLevel> Log_Level_Role_WebServer = PropertySetKey<TraceLevel>.Create("Log$Level$Role$WebServer", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<TraceLevel> Log_Level_Role_Statistics = PropertySetKey<TraceLevel>.Create("Log$Level$Role$Statistics", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<TraceLevel> Log_Level_Role_Admin = PropertySetKey<TraceLevel>.Create("Log$Level$Role$Admin", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<TraceLevel> Log_Level_Role_ASKeepAlive = PropertySetKey<TraceLevel>.Create("Log$Level$Role$ASKeepAlive", AllowablePropertyComputation.FromPolicy);

        /// <summary>
        /// The Report keys end with an Enabled segment and are typed bool, unlike the TraceLevel
        /// keys above that share the Log$Level prefix.
        /// </summary>
        public static readonly PropertySetKey<bool> Log_Level_Report_Sessions_Enabled = PropertySetKey<bool>.Create("Log$Level$Report$Sessions$Enabled", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<bool> Log_Level_Report_Http_Enabled = PropertySetKey<bool>.Create("Log$Level$Report$Http$Enabled", AllowablePropertyComputation.FromPolicy);

        /// <summary>
        /// In these threshold keys the last segment keeps an underscore inside the key string:
        /// "Log$Level$Report$Http$AccessPortal_GetThresholdMs". The field name therefore cannot be
        /// turned back into the key by changing every underscore to $, and a lookup must use the
        /// exact string given here.
        /// </summary>
        public static readonly PropertySetKey<int> Log_Level_Report_Http_AccessPortal_GetThresholdMs = PropertySetKey<int>.Create("Log$Level$Report$Http$AccessPortal_GetThresholdMs", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<int> Log_Level_Report_Http_AccessPortal_PostThresholdMs = PropertySetKey<int>.Create("Log$Level$Report$Http$AccessPortal_PostThresholdMs", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<int> Log_Level_Report_Http_FileTransfer_GetThresholdMs = PropertySetKey<int>.Create("Log$Level$Report$Http$FileTransfer_GetThresholdMs", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<int> Log_Level_Report_Http_FileTransfer_PostThresholdMs = PropertySetKey<int>.Create("Log$Level$Report$Http$FileTransfer_PostThresholdMs", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<int> Log_Level_Report_Http_LorsaliaWebServer_GetThresholdMs = PropertySetKey<int>.Create("Log$Level$Report$Http$LorsaliaWebServer_GetThresholdMs", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<int> Log_Level_Report_Http_LorsaliaWebServer_PostThresholdMs = PropertySetKey<int>.Create("Log$Level$Report$Http$LorsaliaWebServer_PostThresholdMs", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<int> Log_Level_Report_Http_ExternalWebServer_GetThresholdMs = PropertySetKey<int>.Create("Log$Level$Report$Http$ExternalWebServer_GetThresholdMs", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<int> Log_Level_Report_Http_ExternalWebServer_PostThresholdMs = PropertySetKey<int>.Create("Log$Level$Report$Http$ExternalWebServer_PostThresholdMs", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<int> Log_Level_Report_Http_InternalWebServer_GetThresholdMs = PropertySetKey<int>.Create("Log$Level$Report$Http$InternalWebServer_GetThresholdMs", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<int> Log_Level_Report_Http_InternalWebServer_PostThresholdMs = PropertySetKey<int>.Create("Log$Level$Report$Http$InternalWebServer_PostThresholdMs", AllowablePropertyComputation.FromPolicy);

        /// <summary>
        /// A bool key following the same Report$...$Enabled naming as the Sessions and Http report
        /// switches.
        /// </summary>
        public static readonly PropertySetKey<bool> Log_Level_Report_SystemInformation_Enabled = PropertySetKey<bool>.Create("Log$Level$Report$SystemInformation$Enabled", AllowablePropertyComputation.FromPolicy);

        /// <summary>
        /// An Int32 key under Log$Settings, a separate branch from Log$Level; the Seconds suffix is
        /// only in the name.
        /// </summary>
        public static readonly PropertySetKey<int> Log_Settings_StatisticsFreqSeconds = PropertySetKey<int>.Create("Log$Settings$StatisticsFreqSeconds", AllowablePropertyComputation.FromPolicy);

        /// <summary>
        /// One bool key per alert kind under MailAlert$Alerts, so each alert can be switched on or
        /// off on its own.
        /// </summary>
        public static readonly PropertySetKey<bool> MailAlert_Alerts_GatewayStarted = PropertySetKey<bool>.Create("MailAlert$Alerts$GatewayStarted", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<bool> MailAlert_Alerts_GatewayStopped = PropertySetKey<bool>.Create("MailAlert$Alerts$GatewayStopped", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<bool> MailAlert_Alerts_GatewayCrashed = PropertySetKey<bool>.Create("MailAlert$Alerts$GatewayCrashed", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<bool> MailAlert_Alerts_GatewayFailedBindToPort = PropertySetKey<bool>.Create("MailAlert$Alerts$GatewayFailedBindToPort", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<bool> MailAlert_Alerts_UnableToConnectToHost = PropertySetKey<bool>.Create("MailAlert$Alerts$UnableToConnectToHost", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<bool> MailAlert_Alerts_UnableToContactWebConnectServer = PropertySetKey<bool>.Create("MailAlert$Alerts$UnableToContactWebConnectServer", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<bool> MailAlert_Alerts_UnableToContactVMwareViewServer = PropertySetKey<bool>.Create("MailAlert$Alerts$UnableToContactVMwareViewServer", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<bool> MailAlert_Alerts_UnableToContactWebServer = PropertySetKey<bool>.Create("MailAlert$Alerts$UnableToContactWebServer", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<bool> MailAlert_Alerts_UnableToContactAuthenticationServer = PropertySetKey<bool>.Create("MailAlert$Alerts$UnableToContactAuthenticationServer", AllowablePropertyComputation.FromPolicy);

        /// <summary>
        /// The mail header values are strings; several recipients, if any, share the one To string,
        /// since the key holds a single value.
        /// </summary>
        public static readonly PropertySetKey<string> MailAlert_Mail_From = PropertySetKey<string>.Create("MailAlert$Mail$From", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<string> MailAlert_Mail_To = PropertySetKey<string>.Create("MailAlert$Mail$To", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<string> MailAlert_Mail_SubjectPrefix = PropertySetKey<string>.Create("MailAlert$Mail$SubjectPrefix", AllowablePropertyComputation.FromPolicy);

        /// <summary>
        /// The SMTP endpoint is split into an address string, an Int32 port and a boolean flag,
        /// each resolved separately like the other server endpoints in this class.
        /// </summary>
        public static readonly PropertySetKey<string> MailAlert_SmtpServer_Address = PropertySetKey<string>.Create("MailAlert$SmtpServer$Address", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<Int32> MailAlert_SmtpServer_Port = PropertySetKey<Int32>.Create("MailAlert$SmtpServer$Port", AllowablePropertyComputation.FromPolicy);

        /// <summary>
        /// The user name and password are plain string keys created with FromPolicy, the same way
        /// as the other strings in this class.
        /// </summary>
        public static readonly PropertySetKey<string> MailAlert_SmtpServer_UserName = PropertySetKey<string>.Create("MailAlert$SmtpServer$UserName", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<string> MailAlert_SmtpServer_Password = PropertySetKey<string>.Create("MailAlert$SmtpServer$Password", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<Boolean> MailAlert_SmtpServer_SecuredConnection = PropertySetKey<Boolean>.Create("MailAlert$SmtpServer$SecuredConnection", AllowablePropertyComputation.FromPolicy);

        /// <summary>
        /// A single string key with no parent section beyond Misc.
        /// </summary>
        public static readonly PropertySetKey<string> Misc_ProductName = PropertySetKey<string>.Create("Misc$ProductName", AllowablePropertyComputation.FromPolicy);

        /// <summary>
        /// Four separate bool keys, one per direction and side, so recording can be turned on for
        /// any combination of them.
        /// </summary>
        public static readonly PropertySetKey<bool> SessionRecording_ClientRecv = PropertySetKey<bool>.Create("SessionRecording$ClientRecv", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<bool> SessionRecording_ClientSend = PropertySetKey<bool>.Create("SessionRecording$ClientSend", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<bool> SessionRecording_ServerRecv = PropertySetKey<bool>.Create("SessionRecording$ServerRecv", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<bool> SessionRecording_ServerSend = PropertySetKey<bool>.Create("SessionRecording$ServerSend", AllowablePropertyComputation.FromPolicy);

        /// <summary>
        /// An Int32 key; the MB suffix is in the name only and the key does no unit handling.
        /// </summary>
        public static readonly PropertySetKey<int> SessionRecording_RecordingMaxSizeMB = PropertySetKey<int>.Create("SessionRecording$RecordingMaxSizeMB", AllowablePropertyComputation.FromPolicy);

        /// <summary>
        /// The Sessions keys nest three levels deep:
        /// "Sessions$Gateway$Common$ReconnectOpportunitySeconds" becomes
        /// Sessions_Gateway_Common_ReconnectOpportunitySeconds.
        /// </summary>
        public static readonly PropertySetKey<Int32> Sessions_Gateway_Common_ReconnectOpportunitySeconds = PropertySetKey<Int32>.Create("Sessions$Gateway$Common$ReconnectOpportunitySeconds", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<Int32> Sessions_Gateway_Common_RedirectOpportunitySeconds = PropertySetKey<Int32>.Create("Sessions$Gateway$Common$RedirectOpportunitySeconds", AllowablePropertyComputation.FromPolicy);

        /// <summary>
        /// Keep-alive timing is held as two Int32 values per side, a first-probe time and a probe
        /// interval, for the client side and for the host side, giving four keys.
        /// </summary>
        public static readonly PropertySetKey<Int32> Sessions_Gateway_Common_ClientSocketKeepAliveFirstProbeTimeMs = PropertySetKey<Int32>.Create("Sessions$Gateway$Common$ClientSocketKeepAliveFirstProbeTimeMs", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<Int32> Sessions_Gateway_Common_ClientSocketKeepAliveProbesIntervalMs = PropertySetKey<Int32>.Create("Sessions$Gateway$Common$ClientSocketKeepAliveProbesIntervalMs", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<Int32> Sessions_Gateway_Common_HostSocketKeepAliveFirstProbeTimeMs = PropertySetKey<Int32>.Create("Sessions$Gateway$Common$HostSocketKeepAliveFirstProbeTimeMs", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<Int32> Sessions_Gateway_Common_HostSocketKeepAliveProbesIntervalMs = PropertySetKey<Int32>.Create("Sessions$Gateway$Common$HostSocketKeepAliveProbesIntervalMs", AllowablePropertyComputation.FromPolicy);

        /// <summary>
        /// The Http gateway has its own Enabled switch and two Int32 timeouts, each resolved
        /// separately.
        /// </summary>
        public static readonly PropertySetKey<Boolean> Sessions_Gateway_Http_Enabled = PropertySetKey<Boolean>.Create("Sessions$Gateway$Http$Enabled", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<Int32> Sessions_Gateway_Http_ClientPullDataTimeoutSeconds = PropertySetKey<Int32>.Create("Sessions$Gateway$Http$ClientPullDataTimeoutSeconds", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<Int32> Sessions_Gateway_Http_ServerPushDataTimeoutSeconds = PropertySetKey<Int32>.Create("Sessions$Gateway$Http$ServerPushDataTimeoutSeconds", AllowablePropertyComputation.FromPolicy);

        /// <summary>
        /// Buffer sizes are kept per gateway kind and per side, client and host, for Native and
        /// WebConnect, giving four Int32 keys; the KB suffix is not applied by the key.
        /// </summary>
        public static readonly PropertySetKey<Int32> Sessions_Gateway_Native_ClientBufferSizeKB = PropertySetKey<Int32>.Create("Sessions$Gateway$Native$ClientBufferSizeKB", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<Int32> Sessions_Gateway_Native_HostBufferSizeKB = PropertySetKey<Int32>.Create("Sessions$Gateway$Native$HostBufferSizeKB", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<Int32> Sessions_Gateway_WebConnect_ClientBufferSizeKB = PropertySetKey<Int32>.Create("Sessions$Gateway$WebConnect$ClientBufferSizeKB", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<Int32> Sessions_Gateway_WebConnect_HostBufferSizeKB = PropertySetKey<Int32>.Create("Sessions$Gateway$WebConnect$HostBufferSizeKB", AllowablePropertyComputation.FromPolicy);

        /// <summary>
        /// Three Int32 size keys for the internal web server, kept apart from the gateway buffer
        /// sizes above.
        /// </summary>
        public static readonly PropertySetKey<Int32> Sessions_InternalWebServer_BufferSizeKB = PropertySetKey<Int32>.Create("Sessions$InternalWebServer$BufferSizeKB", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<Int32> Sessions_InternalWebServer_RequestHeaderMaxSizeKB = PropertySetKey<Int32>.Create("Sessions$InternalWebServer$RequestHeaderMaxSizeKB", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<Int32> Sessions_InternalWebServer_RequestPayloadMaxSizeKB = PropertySetKey<Int32>.Create("Sessions$InternalWebServer$RequestPayloadMaxSizeKB", AllowablePropertyComputation.FromPolicy);

        /// <summary>
        /// Three Int32 keys for the external web server; the per-service-point values are plain
        /// integers with no limits set here.
        /// </summary>
        public static readonly PropertySetKey<Int32> Sessions_ExternalWebServer_RespondTimeoutSeconds = PropertySetKey<Int32>.Create("Sessions$ExternalWebServer$RespondTimeoutSeconds", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<Int32> Sessions_ExternalWebServer_MaxConnectionsPerServicePoint = PropertySetKey<Int32>.Create("Sessions$ExternalWebServer$MaxConnectionsPerServicePoint", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<Int32> Sessions_ExternalWebServer_MaxServicePointsTriesPerRequest = PropertySetKey<Int32>.Create("Sessions$ExternalWebServer$MaxServicePointsTriesPerRequest", AllowablePropertyComputation.FromPolicy);

        /// <summary>
        /// GridSettings keys are Int32 timeouts and frequencies, each an independent entry resolved
        /// through FromPolicy.
        /// </summary>
        public static readonly PropertySetKey<int> GridSettings_StandaloneServerKeepAliveFrequencySeconds = PropertySetKey<int>.Create("GridSettings$StandaloneServerKeepAliveFrequencySeconds", AllowablePropertyComputation.FromPolicy);

        /// <summary>
        /// New-connection, reconnect and redirect each get their own response-timeout key, so one
        /// can change without the others.
        /// </summary>
        public static readonly PropertySetKey<int> GridSettings_NewConnectionAuthenticationResponseTimeoutSeconds =
            PropertySetKey<int>.Create("GridSettings$NewConnectionAuthenticationResponseTimeoutSeconds", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<int> GridSettings_ReconnectAuthenticationResponseTimeoutSeconds =
            PropertySetKey<int>.Create("GridSettings$ReconnectAuthenticationResponseTimeoutSeconds", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<int> GridSettings_RedirectAuthenticationResponseTimeoutSeconds =
            PropertySetKey<int>.Create("GridSettings$RedirectAuthenticationResponseTimeoutSeconds", AllowablePropertyComputation.FromPolicy);

        /// <summary>
        /// Typed with the custom CcLogFilter, which is why CcLogFilterCustomType.CustomType must be
        /// registered in the definition's type list below.
        /// </summary>
        public static readonly PropertySetKey<CcLogFilter> GridSettings_LoggingConfiguration =
            PropertySetKey<CcLogFilter>.Create("GridSettings$LoggingConfiguration", AllowablePropertyComputation.FromPolicy);

        /// <summary>
        /// The VMwareView server endpoint follows the same address-string, Int32-port and
        /// boolean-flag pattern as the SMTP server.
        /// </summary>
        public static readonly PropertySetKey<string> VMwareViewServer_Address = PropertySetKey<string>.Create("VMwareViewServer$Address", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<Int32> VMwareViewServer_Port = PropertySetKey<Int32>.Create("VMwareViewServer$Port", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<Boolean> VMwareViewServer_SecuredConnection = PropertySetKey<Boolean>.Create("VMwareViewServer$SecuredConnection", AllowablePropertyComputation.FromPolicy);

        /// <summary>
        /// The WebConnectServer endpoint has only an address and a port; unlike the VMwareView and
        /// SMTP endpoints, it has no boolean flag key.
        /// </summary>
        public static readonly PropertySetKey<string> WebConnectServer_Address = PropertySetKey<string>.Create("WebConnectServer$Address", AllowablePropertyComputation.FromPolicy);

        public static readonly PropertySetKey<Int32> WebConnectServer_Port = PropertySetKey<Int32>.Create("WebConnectServer$Port", AllowablePropertyComputation.FromPolicy);

        /// <summary>
        /// Declared after every key, and static initializers run in the order they appear, so all
        /// keys exist before this definition is built. Each custom type in the array matches a
        /// key's value type in this class: WebServerFolder for the folder list, CcLogFilter for
        /// logging configuration and UrlServicePointsFilter for the service-points filter.
        /// </summary>
        private static PropertySetDefinition sm_PropertySetDefinition = new PropertySetDefinition(
                FileUtilities.FindInCurrentAssemblyDirectory("ESGConfigurationPropertyDefinition.xml", true),
                // the order is important here. All custom type element mappings must appear before the definitions that use them
                new PropertySetTypeInfo[]
                {
                    WebServerFolderTypeInfo.CustomType,
                    WebServerFolderTypeInfo.CustomTypeList,
                    CcLogFilterCustomType.CustomType,
                    UrlServicePointsFilterCustomType.CustomType
                }
            );

        /// <summary>
        /// Not readonly, so any code can replace this shared instance; it is created once during
        /// type initialization and is shared by every property set of this class.
        /// </summary>
        public static EndUserWebServicesAvailable s_CurrentEndUserWebServers = new EndUserWebServicesAvailable();
    }
}
