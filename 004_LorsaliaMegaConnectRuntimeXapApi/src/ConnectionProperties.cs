using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Lorsalia.Utilities.Generic;


namespace Lorsalia.MegaConnect.Runtime.XapApi
{
	/// <summary>
	/// This class describes the complete set of properties that define 
	/// how a connection is performed - both the connection itself, which includes network parameters, and the 
	/// rendering environment that is quite complex on its own. A connection properties object exists within the context of a 
	/// connection, typically as child property set of one case in a host set, or it can be referenced from one. It can also be nested
	/// within an application set or group level property set.
	/// Connection properties objects contain information pertinent to connecting to a server by any of the fixed <see href="ResourceType.html">resource types</see>.
	/// 
	/// In addition, a set of <see href="vdef://XML_DefAliases.ExternalCustomRdpConfiguration">custom connection properties are definable through external definition files</see>.
	/// </summary>
	/// XSTAR_PROPERTY_GROUP:Connection
	/// XSTAR_PROPERTY_GROUP:External connection
	/// XSTAR_PROPERTY_GROUP:Advanced
	[Serializable, RequiresBackwardCompatibility]
	public class ConnectionProperties : SpacePropertySet
	{
		/// <summary>
		/// This overload passes containerType and containerId twice, so the parent object is the
		/// container itself. Use the six-argument overload when the set lives inside one object but
		/// its parent is a different one.
		/// </summary>
		public ConnectionProperties(LogMessageDescriptorNoArgs name,
			bool rootOfInheritanceTree, PropertySetContainerType containerType,
			string containerId)
			: base(name, rootOfInheritanceTree, containerType, containerId, containerType, containerId)
		{
		}

		/// <summary>
		/// parentObjectType and parentObjectId may differ from the container. This is the form for
		/// a set nested under an application or group while being stored in another container.
		/// </summary>
		public ConnectionProperties(LogMessageDescriptorNoArgs name,
			bool rootOfInheritanceTree, PropertySetContainerType containerType,
			string containerId, PropertySetContainerType parentObjectType, string parentObjectId)
			: base(name, rootOfInheritanceTree, containerType, containerId, parentObjectType, parentObjectId)
		{
		}

		/// @hide
		public override PropertySetDefinition Definition()
		{
			// This returns the shared static definition rather than one built per instance.
			// Callers must treat it as read-only, because any change is visible to every
			// ConnectionProperties object.
			return sm_PropertySetDefinition;
		}

		/// <summary>
		/// The new modifier hides the base class's static PropertySetDefinition member. Code that
		/// accesses it through the SpacePropertySet type gets the base member, not this one; only
		/// access through ConnectionProperties reaches the connection definition.
		/// </summary>
		public new static PropertySetDefinition PropertySetDefinition { get { return sm_PropertySetDefinition; } }

		/// <summary>
		/// This is a copy constructor. How much state is shared with the source and how much is
		/// duplicated is decided entirely by the base class according to the given mode; this class
		/// adds no fields of its own to copy.
		/// </summary>
		public ConnectionProperties(ConnectionProperties from, SpacePropertySet.ShareMode mode)
			: base(from, mode)
		{
		}


		/// <summary>User name. All connections</summary>
		public static readonly PropertySetKey<string> Username = PropertySetKey<string>.Create("username");

		/// <summary>All connections</summary>
		public static readonly PropertySetKey<string> WcPassword = PropertySetKey<string>.Create("wc_S_password");

		/// <summary>All connections</summary>
		public static readonly PropertySetKey<string> HtmlPassword = PropertySetKey<string>.Create("html_S_password");

		/// <summary>All connections</summary>
		public static readonly PropertySetKey<string> XPassword = PropertySetKey<string>.Create("x_S_password");

		/// <summary>All connections</summary>
		public static readonly PropertySetKey<string> SsoKerberosSpn = PropertySetKey<string>.Create("sso_S_kerberos_S_spn", AllowablePropertyComputation.None); 

		/// <summary>All connections</summary>
		public static readonly PropertySetKey<string> SsoKerberosT1 = PropertySetKey<string>.Create("sso_S_kerberos_S_t1", AllowablePropertyComputation.None); 

		/// <summary>All connections</summary>
		public static readonly PropertySetKey<string> SsoKerberosT2 = PropertySetKey<string>.Create("sso_S_kerberos_S_t2", AllowablePropertyComputation.None); 

		/// <summary>All connections</summary>
		public static readonly PropertySetKey<string> SsoOauthT1 = PropertySetKey<string>.Create("sso_S_oauth_S_t1", AllowablePropertyComputation.None);

		/// <summary>All connections</summary>
		public static readonly PropertySetKey<string> SsoOauthT2 = PropertySetKey<string>.Create("sso_S_oauth_S_t2", AllowablePropertyComputation.None);

		/// <summary>All connections</summary>
		public static readonly PropertySetKey<string> SsoOauthUsernameClaim = PropertySetKey<string>.Create("sso_S_oauth_S_username_S_claim", AllowablePropertyComputation.None);

		/// <summary>All connections</summary>
		public static readonly PropertySetKey<string> SsoSamlT1 = PropertySetKey<string>.Create("sso_S_saml_S_t1", AllowablePropertyComputation.None);

		/// <summary>All connections</summary>
		public static readonly PropertySetKey<string> SsoSamlT2 = PropertySetKey<string>.Create("sso_S_saml_S_t2", AllowablePropertyComputation.None);

		/// <summary>The RDP full address. A combination of all possible transport and endpoint parameters. Examples: tcp:10.11.1.11:3389, ssh:10.11.1.11, ericomhttp:10.11.1.11:443:n:http://10.11.1.11:8181, udp:127.0.0.1:5557</summary>
		public static readonly PropertySetKey<string> FullAddress = PropertySetKey<string>.Create("full_S_address");

		/// <summary>All connections</summary>
		public static readonly PropertySetKey<string> HostDnsName = PropertySetKey<string>.Create("host_S_dns_S_name");

		/// <summary>All connections</summary>
		public static readonly PropertySetKey<string> AccessServer = PropertySetKey<string>.Create("access_S_server");

		/// <summary>Name of the alternate shell to be started instead of the default users shell. MS RDP connections only.</summary>
		public static readonly PropertySetKey<string> AlternateShell = PropertySetKey<string>.Create("alternate_S_shell");

		//bool properties
		/// <summary>Application mode. In a launchpad URL, this parameters tells the MegaConnect Launchpad to only show the header of the connection so that the application occupies the whole screen.</summary>
		public static readonly PropertySetKey<bool> Remoteapplicationmode = PropertySetKey<bool>.Create("remoteapplicationmode");

		/// <summary>All connections.</summary>
		public static readonly PropertySetKey<bool> WcClient = PropertySetKey<bool>.Create("wc_S_client");

		/// <summary>Standalone resource control server. A Forwarded connection property that allows Lorsalia Access Server to send requests to an RC server that runs on a different machine, specifically a machine containing an individual endpoint + resource served by Lorsalia Shell. It should be used with a <see cref="AccessServer"/> endpoint.</summary>
		public static readonly PropertySetKey<bool> UseStandaloneAccessServer = PropertySetKey<bool>.Create("use_S_standalone_S_access_S_server");

		/// <summary>Identification value for the MegaConnect client asking for the connection. This client will be credited for the runtime license.</summary>
		public static readonly PropertySetKey<string> CcId = PropertySetKey<string>.Create("cc_S_id");

		//int
		/// <summary>RDP connections only. Indicative number that specifies the version of the MegaConnect client (optional)</summary>
		public static readonly PropertySetKey<int> ClientBuild = PropertySetKey<int>.Create("client_S_build");

		/// <summary>Connection profile signature: All connections.</summary>
		public static readonly PropertySetKey<string> DigitalSignature = PropertySetKey<string>.Create("digital_S_signature");

		/// <summary>Connection profile expiration time: All connections.</summary>
		public static readonly PropertySetKey<string> ExpirationTime = PropertySetKey<string>.Create("expiration_S_time");

		/// <summary>Connection profile signature version: All connections.</summary>
		public static readonly PropertySetKey<string> DigitalSignatureVersion = PropertySetKey<string>.Create("digital_S_signature_S_version");

		/// <summary>Total served signature hash: All connections.</summary>
		public static readonly PropertySetKey<string> DigitalSignature2 = PropertySetKey<string>.Create("digital_S_signature2");

		/// <summary>Closed encrypted remote host context data values:  1</summary>
		public static readonly PropertySetKey<string> BrokerData1 = PropertySetKey<string>.Create("BrokerData1");

		/// <summary>Closed encrypted remote host context data values:  2</summary>
		public static readonly PropertySetKey<string> BrokerData2 = PropertySetKey<string>.Create("BrokerData2");

		/// <summary>Closed encrypted remote host context data values: 3</summary>
		public static readonly PropertySetKey<string> BrokerData3 = PropertySetKey<string>.Create("BrokerData3");

		/// <summary>Closed encrypted remote host context data values: 4</summary>
		public static readonly PropertySetKey<string> BrokerData4 = PropertySetKey<string>.Create("BrokerData4");

		/// <summary>Closed encrypted remote host context data values: 5</summary>
		public static readonly PropertySetKey<string> BrokerData5 = PropertySetKey<string>.Create("BrokerData5");

		/// <summary>Name of the shell to be started instead of the default desktop environment. RDP connections only.</summary>
		public static readonly PropertySetKey<string> XrdpAlternateShell = PropertySetKey<string>.Create("xrdp_S_alternate_S_shell");

		/// <summary>RDP connections. TCP port for RDP connection.</summary>
		public static readonly PropertySetKey<int> RdpPort = PropertySetKey<int>.Create("rdp_S_port");

		//bool, fixed.
		/// <summary>RDP connections only.</summary>
		public static readonly PropertySetKey<bool> SendClientBuildInPerformanceFlags = PropertySetKey<bool>.Create("send_S_client_S_build_S_in_S_performance_S_flags", AllowablePropertyComputation.None);

		//LoginNameStyle
		/// <summary>All connections.</summary>
		public static readonly PropertySetKey<LoginNameStyle> LoginName = PropertySetKey<LoginNameStyle>.Create("LoginName");

		/// <summary>All connections. Only applicable if LoginName = Custom</summary>
		public static readonly PropertySetKey<string> CustomAccount = PropertySetKey<string>.Create("CustomAccount");

		/// <summary>All connections. Only applicable if LoginName = Custom</summary>
		public static readonly PropertySetKey<string> CustomPassword = PropertySetKey<string>.Create("CustomPassword");

		/// <summary>All connections. Only applicable if LoginName = Custom</summary>
		public static readonly PropertySetKey<string> CustomPasswordEncoded = PropertySetKey<string>.Create("CustomPasswordEncoded");

		/// <summary>Normally, usernames are sent as supplied to the MegaConnect connection. Setting this value to true will force the username to be transmitted to the server in lower case characters</summary>
		public static readonly PropertySetKey<bool> SendUserNameInLowerCase = PropertySetKey<bool>.Create("SendUserNameInLowerCase");

		/// <summary>MS RDP ActiveX connections only: Mode in which to display session. One-screen display, multi-monitor display, or automatic choice.</summary>
		public static readonly PropertySetKey<MsRdpScreenModeId> ScreenModeId = PropertySetKey<MsRdpScreenModeId>.Create("screen_S_mode_S_id");

		/// <summary>
		/// Desktop size selection method. When set to Custom, the desktopWidth and desktopHeight parameters are used to set the resolution.
		/// </summary>
		public static readonly PropertySetKey<InitialScreenSizeModeKind> InitialScreenSizeMode = PropertySetKey<InitialScreenSizeModeKind>.Create("InitialScreenSizeMode");

		/// <summary>MS RDP ActiveX connections <strong>only</strong>.</summary>
		public static readonly PropertySetKey<int> Desktopwidth = PropertySetKey<int>.Create("desktopwidth");

		/// <summary>MS RDP ActiveX connections <strong>only</strong>.</summary>
		public static readonly PropertySetKey<int> Desktopheight = PropertySetKey<int>.Create("desktopheight");

		/// <summary>Automatically resize desktop to fit the window</summary>
		public static readonly PropertySetKey<AccessNowAutoResizeMode> AutoResize = PropertySetKey<AccessNowAutoResizeMode>.Create("auto_S_resize");

		/// <summary>Scale the remote application to fit best into the AccessNow window</summary>
		public static readonly PropertySetKey<bool> ScaleToFit = PropertySetKey<bool>.Create("scale_S_to_S_fit");

		/// <summary>RDP only. Whether to scale the Microsoft RDP Client Control display to maintain aspect ratio.</summary>
		public static readonly PropertySetKey<bool> SmartSizing = PropertySetKey<bool>.Create("smart_S_sizing");

		/// <summary>If/how to display Microsoft RDP Client Control connection bars.</summary>
		public static readonly PropertySetKey<MsRdpDisplayConnectionBar> Displayconnectionbar = PropertySetKey<MsRdpDisplayConnectionBar>.Create("displayconnectionbar");

		///<summary>Specifies the set of monitors to be used with multi-monitor mode.  The first monitor is always index 0.</summary>
		public static readonly PropertySetKey<MonitorForRemoteSession> UseMultimon = PropertySetKey<MonitorForRemoteSession>.Create("use_S_multimon");

		///<summary>Color depth.  Default = 0, auto.</summary>
		public static readonly PropertySetKey<MsRdpSessionBpp> SessionBpp = PropertySetKey<MsRdpSessionBpp>.Create("session_S_bpp");

		///<summary>RDP Network type.  Default = Auto.</summary>
		public static readonly PropertySetKey<RdpNetworkTypes> ConnectionType = PropertySetKey<RdpNetworkTypes>.Create("connection_S_type");

		///<summary>Whether the session password is encrypted using the XTEA algorithm.</summary>
		public static readonly PropertySetKey<bool> XteaPasswordEnabled = PropertySetKey<bool>.Create("XteaPasswordEnabled");

		///<summary>Name of the working directory the shell will be started in when alternate shell is used. MS RDP connections only.</summary>
		public static readonly PropertySetKey<string> ShellWorkingDirectory = PropertySetKey<string>.Create("shell_S_working_S_directory");

		///<summary>Experience mode for disabling desktop wallpaper.</summary>
		public static readonly PropertySetKey<bool> DisableWallpaper = PropertySetKey<bool>.Create("disable_S_wallpaper", AllowablePropertyComputation.OverrideOnly);

		///<summary>Experience mode for desktop wallpaper.</summary>
		public static readonly PropertySetKey<RdpExperienceFeatureMode> WallpaperMode = PropertySetKey<RdpExperienceFeatureMode>.Create("wallpaper_S_mode");

		///<summary>Experience mode for allowing font smoothing.</summary>
		public static readonly PropertySetKey<bool> AllowFontSmoothing = PropertySetKey<bool>.Create("allow_S_font_S_smoothing", AllowablePropertyComputation.OverrideOnly);

		///<summary>Experience mode for font smoothing.</summary>
		public static readonly PropertySetKey<RdpExperienceFeatureMode> FontSmoothingMode = PropertySetKey<RdpExperienceFeatureMode>.Create("font_S_smoothing_S_mode");

		///<summary>Experience mode for disabling desktop full window drag.</summary>
		public static readonly PropertySetKey<bool> DisableFullWindowDrag = PropertySetKey<bool>.Create("disable_S_full_S_window_S_drag", AllowablePropertyComputation.OverrideOnly);

		///<summary>Experience mode for desktop full window drag.</summary>
		public static readonly PropertySetKey<RdpExperienceFeatureMode> FullWindowDragMode = PropertySetKey<RdpExperienceFeatureMode>.Create("full_S_window_S_drag_S_mode");

		///<summary>Experience mode for disabling desktop menu animations.</summary>
		public static readonly PropertySetKey<bool> DisableMenuAnims = PropertySetKey<bool>.Create("disable_S_menu_S_anims", AllowablePropertyComputation.OverrideOnly);

		///<summary>Experience mode for desktop menu animations.</summary>
		public static readonly PropertySetKey<RdpExperienceFeatureMode> MenuAnimsMode = PropertySetKey<RdpExperienceFeatureMode>.Create("menu_S_anims_S_mode");

		///<summary>Experience mode for disabling desktop themes.</summary>
		public static readonly PropertySetKey<bool> DisableThemes = PropertySetKey<bool>.Create("disable_S_themes", AllowablePropertyComputation.OverrideOnly);

		///<summary>Experience mode for desktop themes.</summary>
		public static readonly PropertySetKey<RdpExperienceFeatureMode> ThemesMode = PropertySetKey<RdpExperienceFeatureMode>.Create("themes_S_mode");

		///<summary>Blaze version.</summary>
		public static readonly PropertySetKey<string> BlazeVersion = PropertySetKey<string>.Create("blaze_S_version");

		///<summary>Enables or disables MS RDP connections to share sessions</summary>
		public static readonly PropertySetKey<bool> SessionSharing = PropertySetKey<bool>.Create("session_S_sharing");

		///<summary>Enables or disables MS RDP auto reconnection</summary>
		public static readonly PropertySetKey<bool> AutoreconnectionEnabled = PropertySetKey<bool>.Create("autoreconnection_S_enabled");

		///<summary>Prompts for username/password for MS RDP connection.</summary>
		public static readonly PropertySetKey<bool> PromptForCredentials = PropertySetKey<bool>.Create("prompt_S_for_S_credentials");

		///<summary>Disables mouse cursor for MS RDP connection.</summary>
		public static readonly PropertySetKey<bool> DisableCursorSetting = PropertySetKey<bool>.Create("disable_S_cursor_S_setting");

		///<summary>UI language for MS RDP connection.</summary>
		public static readonly PropertySetKey<string> UiLanguage = PropertySetKey<string>.Create("ui_S_language");

		///<summary>Enables console connection. Only applied when AuthenticationLevel: 2 in AN client settings.</summary>
		public static readonly PropertySetKey<bool> ConnectToConsole = PropertySetKey<bool>.Create("connect_S_to_S_console");

		///<summary>Minimize or maximize the MS RDP client control window.</summary>
		public static readonly PropertySetKey<ShowWindowType> ShowWindow = PropertySetKey<ShowWindowType>.Create("show_S_window");

		///<summary>Computer name of the client that has initiated the connection, this information is sent to the server.</summary>
		public static readonly PropertySetKey<string> ClientName = PropertySetKey<string>.Create("client_S_name");

		/// <summary>MegaConnect RDP core client name for setting in registry the key LicenseFailureDisplayString. RDP connections only</summary>
		public static readonly PropertySetKey<string> CoreClientName = PropertySetKey<string>.Create("core_S_client_S_name");

		///<summary>Client name for rdpdr protocol extension.</summary>
		public static readonly PropertySetKey<string> RdpdrComputerName = PropertySetKey<string>.Create("rdpdr_S_computer_S_name");

		///<summary>Client name for licensing.</summary>
		public static readonly PropertySetKey<string> LicenseClientMachineName = PropertySetKey<string>.Create("license_S_client_S_machine_S_name");

		/// <summary>File association. Supported only by a Windows browser.</summary>
		public static readonly PropertySetKey<string> FileAssoc = PropertySetKey<string>.Create("file_S_assoc");

		/// <summary>File association verb. Allowed values are "open" and "print". Supported only by a Windows browser.</summary>
		public static readonly PropertySetKey<string> FileAssocVerb = PropertySetKey<string>.Create("file_S_assoc_S_verb");

		/// <summary>RDP connections only. Reference to a PNG image for use for null mouse cursor.</summary>
		public static readonly PropertySetKey<string> NullCursor = PropertySetKey<string>.Create("null_S_cursor");

		///<summary>Choose AppRemoting based seamless windows or MegaConnect seamless windows for remote to local window mapping or use a lightweight seamless mode that relies on joining network cloud drive.</summary>
		public static readonly PropertySetKey<SeamlessType> SeamlessType = PropertySetKey<SeamlessType>.Create("seamless_S_type");

		/// <summary>Session log file.</summary>
		public static readonly PropertySetKey<string> SessionLogFile = PropertySetKey<string>.Create("session_S_log_S_file");

		/// <summary>Add the specified MegaConnect runtime window title as a suffix to the MS RDP Client Control window title (if not already there). If logging is enabled, this title will also appear in any logged lines.</summary>
		public static readonly PropertySetKey<string> Title = PropertySetKey<string>.Create("title");

		///<summary>Allows reusing previous used session on backup-broker. Default value is true.</summary>
		public static readonly PropertySetKey<bool> ReuseSession = PropertySetKey<bool>.Create("reuse_S_session");

		///<summary>RC flags. Specify the use of encrypted websocket.</summary>
		public static readonly PropertySetKey<bool> WebsocketEncrypt = PropertySetKey<bool>.Create("websocket_S_encrypt");

		///<summary>RC flags. Specify the port for websocket.</summary>
		public static readonly PropertySetKey<int> WebsocketPort = PropertySetKey<int>.Create("websocket_S_port");

		/// <summary>RDP connections only. Controls client timezone redirection</summary>
		public static readonly PropertySetKey<bool> UseClientTimezone = PropertySetKey<bool>.Create("use_S_client_S_timezone");

		/// <summary>RDP connections only. Timezone.</summary>
		public static readonly PropertySetKey<bool> Timezone = PropertySetKey<bool>.Create("timezone");

		/// <summary>Add -i -n to Microsoft RDP client command line when AccessNow Fast Logoff mode requested</summary>
		public static readonly PropertySetKey<bool> RDP_FastLogoff = PropertySetKey<bool>.Create("RDP_FastLogoff");

		///<summary>Seamless full screen mode.</summary>
		public static readonly PropertySetKey<bool> SeamlessFullscreenMode = PropertySetKey<bool>.Create("seamless_S_fullscreen_S_mode");

		/// <summary>AccessNow: Allow choosing RDP client preference.</summary>
		public static readonly PropertySetKey<RdpClientPreference> RdpClientPreference = PropertySetKey<RdpClientPreference>.Create("rdp_S_client_S_preference");

		/// <summary>AccessNow: Allow choosing Browser client preference.</summary>	
		public static readonly PropertySetKey<BrowserClientPreference> BrowserClientPreference = PropertySetKey<BrowserClientPreference>.Create("browser_S_client_S_preference");

		///<summary>If/how to display Microsoft RDP Client Control authentication failures.</summary>
		public static readonly PropertySetKey<MsRdpAuthFailMode> AuthenticationLevel = PropertySetKey<MsRdpAuthFailMode>.Create("authentication_S_level");

		///<summary>CredSSP authentication</summary>
		public static readonly PropertySetKey<CredSspSupportMode> CredSspSupportMode = PropertySetKey<CredSspSupportMode>.Create("CredSspSupportMode");

		///<summary>CredSSP authentication</summary>
		public static readonly PropertySetKey<bool> Enablecredsspsupport = PropertySetKey<bool>.Create("enablecredsspsupport");

		///<summary>RDP connections only</summary>
		public static readonly PropertySetKey<bool> ClientNlaTlsEnabled = PropertySetKey<bool>.Create("ClientNlaTlsEnabled");

		/// <summary>If client will send host name in RDP connection</summary>
		public static readonly PropertySetKey<SendClientNameMode> SendClientName = PropertySetKey<SendClientNameMode>.Create("SendClientName");

		///<summary>Enable screen capture blocking for remote windows.</summary>
		public static readonly PropertySetKey<bool> AtgScreenCaptureBlocking = PropertySetKey<bool>.Create("atg_S_screen_S_capture_S_blocking");

		///<summary>Enables or disables redirection of the clipboard.</summary>
		public static readonly PropertySetKey<bool> Redirectclipboard = PropertySetKey<bool>.Create("redirectclipboard");

		///<summary>Set clipboard redirection to block for clipboard operation from local to remote</summary>
		public static readonly PropertySetKey<bool> BlockClipboardLocalToRemote = PropertySetKey<bool>.Create("block_S_clipboard_S_local_S_to_S_remote");

		///<summary>Set clipboard redirection to block for clipboard operation from remote to local</summary>
		public static readonly PropertySetKey<bool> BlockClipboardRemoteToLocal = PropertySetKey<bool>.Create("block_S_clipboard_S_remote_S_to_S_local");

		///<summary>Specifies the audio redirection mode. Choose from play sounds on the remote computer, play sounds on the local computer, do not play audio on the client, or use an addin</summary>
		public static readonly PropertySetKey<MsRdpAudioMode> Audiomode = PropertySetKey<MsRdpAudioMode>.Create("audiomode");

		///<summary>Specifies the audio mode for audio capture or VOIP redirection. Choose audio redirection separately for playing and recording, set recording+play redirection, or disable audio redirection.</summary>
		public static readonly PropertySetKey<MsRdpAudioCaptureMode> Audiocapturemode = PropertySetKey<MsRdpAudioCaptureMode>.Create("audiocapturemode");

		///<summary>List of local drives to redirect.  Value must be a comma separated string of drive letters e.g. C, D, E.  A value of * means redirect ALL available local drives for 
		///this user account.  Blank means do not redirect any local drives.  File redirection must be enabled in your MS RDP client on the machine running the MS RDP Client control 
		///and on the remote machines you connect to.</summary>
		public static readonly PropertySetKey<string> Drivestoredirect = PropertySetKey<string>.Create("drivestoredirect");

		///<summary>List of additional directories to map.  Value must be a comma separated string of directory resource descriptors e.g. “linux1\shared, linux2\homes\me”.  A value of 
		///“home” means to map the home directory of the local user running the browser client.</summary>
		public static readonly PropertySetKey<string> Dirstoredirect = PropertySetKey<string>.Create("dirstoredirect");

		///<summary>Specifies the addins to load to enable additional channels.  The format is Name,Flags,AddinPath,Params where Name is the addin name, Flags are generally 0x00000000 or 0x40000000,and Params is the addin parameter string.</summary>
		public static readonly PropertySetKey<string> AddinsToUse = PropertySetKey<string>.Create("addins_S_to_S_use");

		///<summary>Use Com port redirection</summary>
		public static readonly PropertySetKey<bool> Redirectcomports = PropertySetKey<bool>.Create("redirectcomports");

		///<summary>Use Serial-Extension redirection</summary>
		public static readonly PropertySetKey<bool> Serialex = PropertySetKey<bool>.Create("serialex");

		///<summary>Use Smart Card redirection</summary>
		public static readonly PropertySetKey<bool> Redirectsmartcards = PropertySetKey<bool>.Create("redirectsmartcards");

		///<summary>Use plug and play device redirection.</summary>
		public static readonly PropertySetKey<bool> Redirectdevices = PropertySetKey<bool>.Create("redirectdevices");

		///<summary>Specifies the set of camera devices to redirect if device redirection is enabled.</summary>
		public static readonly PropertySetKey<string> Camerastoredirect = PropertySetKey<string>.Create("camerastoredirect");

		///<summary>HTML5 file upload size limit in MB. Zero or negative value will disable upload.</summary>
		public static readonly PropertySetKey<int> UploadSizeLimit = PropertySetKey<int>.Create("uploadSizeLimit");

		///<summary>RDP only. Specifies if multi touch is enabled.</summary>
		public static readonly PropertySetKey<bool> MultiTouchEnable = PropertySetKey<bool>.Create("multi_S_touch_S_enable");

		///<summary>RDP only. Specifies if multi touch is active when there is a touch device connected on the client. When active touch events are sent to the remote server.</summary>
		public static readonly PropertySetKey<bool> MultiTouchActive = PropertySetKey<bool>.Create("multi_S_touch_S_active");

		///<summary>RDP only. Specifies the desired action type for multi touch (in Windows 10) mouse, pointer, digitiser.</summary>
		public static readonly PropertySetKey<MultiTouchActionType> MultiTouchAction = PropertySetKey<MultiTouchActionType>.Create("multi_S_touch_S_action");

		///<summary>Specifies how to redirect printers to the session.</summary>
		public static readonly PropertySetKey<RdpRedirectPrinters> Redirectprinters = PropertySetKey<RdpRedirectPrinters>.Create("redirectprinters");

		///<summary>Set the remote default printer to client's default. Ignored if RdpRedirectPrinters is set to NoPrinters.</summary>
		public static readonly PropertySetKey<bool> SetRemoteDefaultPrinter = PropertySetKey<bool>.Create("set_S_remote_S_default_S_printer");

		///<summary>Selects whether to redirect all local printers or only the default one.</summary>
		public static readonly PropertySetKey<bool> RedirectOnlyDefaultPrinter = PropertySetKey<bool>.Create("redirect_S_only_S_default_S_printer");

		///<summary>The name of the printer to install on the AN device.</summary>
		public static readonly PropertySetKey<string> ANPrinterName = PropertySetKey<string>.Create("AN_S_Printer_S_name");

		///<summary>Use the "HP Universal Printing PS (v.61)" printer driver to enable PS -> PDF conversion and direct printing of PDFs.</summary>
		public static readonly PropertySetKey<bool> UseHPUniversalPSPrinterDriver = PropertySetKey<bool>.Create("use_S_HP_S_Universal_S_PS_S_Printer_S_Driver");

		///<summary>If <see cref="UseHPUniversalPSPrinterDriver"/> is true, this is the name of the "HP Universal Printing PS (v.61)" printer instance to use if it exists, or to create.</summary>
		public static readonly PropertySetKey<string> UniversalPrinterName = PropertySetKey<string>.Create("universal_S_printer_S_name");

		///<summary>Obsolete. The printer driver to install on the AN endpoint device.</summary>
		public static readonly PropertySetKey<string> UniversalPrinterDriver = PropertySetKey<string>.Create("universal_S_printer_S_driver");
		
		/// <summary>Enable converting redirected PS format documents to PDF using ghostscript.</summary>
		public static readonly PropertySetKey<bool> Ps2pdfMode = PropertySetKey<bool>.Create("ps2pdf_S_mode");
			
		/// <summary>Additional arguments for ghostscript ps2pdf utility. e.g. "-dCompressFonts -dColorConversionStrategy=8 -dColorConversionStrategyForImages=8 -dEncodeColorImages=true -dEncodeGrayImages=true -dEncodeMonoImages=true -dPDFSETTINGS=/ebook -dPreserveOverprintSettings=false".</summary>
		public static readonly PropertySetKey<string> Ps2pdfArgs = PropertySetKey<string>.Create("ps2pdf_S_args");

		/// <summary>Additional arguments for ericompdf utility. e.g. "-driver epshp61pdf -duplex 1-2".</summary>
		public static readonly PropertySetKey<string> PdfprintArgs = PropertySetKey<string>.Create("pdfprint_S_args");

		///<summary>If Blaze graphics should be activated when performing image rendering operations. False provides image files in lossless format, true enables acceleration</summary>
		public static readonly PropertySetKey<bool> BlazeAcceleration = PropertySetKey<bool>.Create("blaze_S_acceleration");

		///<summary>Blaze image quality.</summary>
		public static readonly PropertySetKey<BlazeImageQuality> BlazeImageQuality = PropertySetKey<BlazeImageQuality>.Create("blaze_S_image_S_quality");

		///<summary>Blaze lossless type.</summary>
		public static readonly PropertySetKey<BlazeLosslessType> TrueLosslessType = PropertySetKey<BlazeLosslessType>.Create("true_S_lossless_S_type");

		///<summary> RDP only. converts unicode keyboard events to scancode. Use when uniocde char events are not working properly.</summary>
		public static readonly PropertySetKey<bool> ConvertUnicodeToScancode = PropertySetKey<bool>.Create("convert_S_unicode_S_to_S_scancode");

		///<summary> RDP only. scancodes to be ignored, single decimal number or a range XX-YY.</summary>
		public static readonly PropertySetKey<string> ScancodesToIgnore = PropertySetKey<string>.Create("scancodes_S_to_S_ignore");
		
		///<summary> RDP only. Unicodes to be ignored, single decimal number or a range XX-YY.</summary>
		public static readonly PropertySetKey<string> UnicodesToIgnore = PropertySetKey<string>.Create("unicodes_S_to_S_ignore");

		///<summary> RDP only. Select how to combine keys</summary>
		public static readonly PropertySetKey<MsRdpKbdHookMode> Keyboardhook = PropertySetKey<MsRdpKbdHookMode>.Create("keyboardhook");

		///<summary>RDP only. Block the Ctrl+P key combination</summary>
		public static readonly PropertySetKey<bool> BlockCtrlP = PropertySetKey<bool>.Create("blockCtrlP");

		///<summary>RDP only. Block Alt or Ctrl key combinations</summary>
		public static readonly PropertySetKey<bool> BlockAltOrCtrlCombinations = PropertySetKey<bool>.Create("blockAltOrCtrlCombinations");

		///<summary>RDP only. Send Windows keys</summary>
		public static readonly PropertySetKey<bool> ChromeKeys = PropertySetKey<bool>.Create("chromeKeys");

		///<summary>RDP only. Reverse the touch events sent as scroll to remote, set on a per resource basis.</summary>
		public static readonly PropertySetKey<bool> ReverseTouchScroll = PropertySetKey<bool>.Create("reverseTouchScroll");

		///<summary>Specify mouse delay</summary>
		public static readonly PropertySetKey<MouseDelayType> MouseDelay = PropertySetKey<MouseDelayType>.Create("mouse_S_delay");

		///<summary>Specify key up delay, default value is 10</summary>
		public static readonly PropertySetKey<int> KeyUpDelay = PropertySetKey<int>.Create("key_S_up_S_delay");

		/// <summary>If set, an alternate keyboard locale will be requested for application</summary>
		public static readonly PropertySetKey<string> KeyboardLocale = PropertySetKey<string>.Create("keyboard_S_locale");

		///<summary>RDP only. If set to Default, then the client will send the keyboard locale that they have on the client side. 
		///Specifically useful for Chinese, Japanese, and Korean keyboards (so the characters will be sent correctly).</summary>
		public static readonly PropertySetKey<string> KeyboardDetectLanguages = PropertySetKey<string>.Create("keyboard_S_detect_S_languages");

		///<summary>RDP only. Specify how the detected F11 executed</summary>
		public static readonly PropertySetKey<F11Execution> FullscreenKeyMode = PropertySetKey<F11Execution>.Create("fullscreenKeyMode");

		/// <summary>Specifies whether to detect the physical keyboard presence.</summary>
		public static readonly PropertySetKey<AccessNowKeyboardDetectionMode> PhysicalKeyboardPresence = PropertySetKey<AccessNowKeyboardDetectionMode>.Create("physical_S_keyboard_S_presence");

		/// <summary>For iOS: If the Windows keyboard should be used instead of the native keyboard.</summary>
		public static readonly PropertySetKey<bool> UseWindowsKeyboard = PropertySetKey<bool>.Create("use_S_windows_S_keyboard");

		///<summary>Reverses the vertical direction of mouse wheel event messages sent by the client.</summary>
		public static readonly PropertySetKey<bool> ReverseMouseWheel = PropertySetKey<bool>.Create("reverse_S_mouse_S_wheel");

		/// <summary>RDP connections only. </summary>
		public static readonly PropertySetKey<string> Scancodes = PropertySetKey<string>.Create("scancodes");

		//bool, fixed.
		/// <summary>Microsoft Windows RDP connections only: Whether to use -wx command line option - true means -wx, false means -w1.</summary>
		public static readonly PropertySetKey<bool> RDP_WithExplorer = PropertySetKey<bool>.Create("RDP_WithExplorer");

		/// <summary>Microsoft Windows RDP connections only: Add -n parameter to Microsoft RDP ActiveX control to set "LogoffDisconnected".</summary>
		public static readonly PropertySetKey<bool> RDP_LogoffDisconnected = PropertySetKey<bool>.Create("RDP_LogoffDisconnected");

		/// <summary>Microsoft Windows RDP connections only: Add -n parameter to Microsoft RDP ActiveX control to set "LogoffDelaySeconds".</summary>
		public static readonly PropertySetKey<int> RDP_LogoffDelaySeconds = PropertySetKey<int>.Create("RDP_LogoffDelaySeconds");

		/// <summary>Microsoft Windows RDP connections only: Typically there is special logic required to end a Microsoft Seamless RDP session correctly. However in some cases that actual termination should be handled entirely through the -c command line parameter.</summary>
		public static readonly PropertySetKey<bool> RDP_DisableLorsaliaEndSessionLogicForMicrosoftSeamless = PropertySetKey<bool>.Create("RDP_DisableLorsaliaEndSessionLogicForMicrosoftSeamless");

		/// <summary>Microsoft Windows RDP connections only: Connection name to send to Microsoft licensing framework. Length must be 20 characters or less per spec.</summary>
		public static readonly PropertySetKey<string> RDP_WCConnectionName = PropertySetKey<string>.Create("RDP_WCConnectionName");

		/// <summary>AccessNow: workaround for the issue that iOS Safari displays the screen minified</summary>
		public static readonly PropertySetKey<AccessNowMinifyWorkaroundMode> AccessnowMinifyWorkaround = PropertySetKey<AccessNowMinifyWorkaroundMode>.Create("accessnow_S_minify_S_workaround");

		/// <summary>AccessNow: Minimum supported width of the remote desktop</summary>
		public static readonly PropertySetKey<int> MinWidth = PropertySetKey<int>.Create("MinWidth");

		/// <summary>AccessNow: Minimum supported height of the remote desktop</summary>
		public static readonly PropertySetKey<int> MinHeight = PropertySetKey<int>.Create("MinHeight");

		/// <summary>AccessNow: maximum time to attempt automatic reconnection through HTML5, if no disconnect cause was received</summary>
		public static readonly PropertySetKey<int> ReconnectMaxMinutes = PropertySetKey<int>.Create("reconnectMaxMinutes");

		/// <summary>AccessNow client: time to display a notification before disconnect, the default value is 5000ms</summary>
		public static readonly PropertySetKey<int> NotificationTimeOut = PropertySetKey<int>.Create("notificationTimeOut");

		/// <summary>Length of the session. Number of minutes before the session is preparing to time out. A warning notification about session timeout appears at timeout minus NotificationTimeOut milliseconds. Zero is diasbled. If SessionHeartbeatSeconds and SessionHeartbeatProbes are used, SessionTimeout is not applicable</summary>
		public static readonly PropertySetKey<int> SessionTimeoutMinutes = PropertySetKey<int>.Create("sessionTimeoutMinutes");

		/// <summary>Enables client - core heartbeat, Time interval in seconds between acknowledgement Heartbeat pdu. A warning appear when no acknowledge received. When zero, Heartbeat pdu will not sent. Default value is 0.</summary>
		public static readonly PropertySetKey<int> SessionHeartbeatSeconds = PropertySetKey<int>.Create("session_S_heartbeat_S_seconds");

		/// <summary>Amount of acknowledgement request to be sent until the session treated as not responsive and core will start closing. When zero, notification won't appear. Default value is 1.</summary>
		public static readonly PropertySetKey<int> SessionHeartbeatProbes = PropertySetKey<int>.Create("session_S_heartbeat_S_probes");

		/// <summary>RDP connections only. Whether to use the connection's host DNS name for redirection to a new target: Set normally, unless load balancing or firewall concerns compel otherwise.</summary>
		public static readonly PropertySetKey<bool> UseRedirectionServerName = PropertySetKey<bool>.Create("use_S_redirection_S_server_S_name");

		/// <summary>RDP connections only: Server-supplied load balancing cookie that is echoed back on reconnection in the event that the server disconnects server-side.</summary>
		public static readonly PropertySetKey<string> Loadbalanceinfo = PropertySetKey<string>.Create("loadbalanceinfo");

		/// <summary>RDP connections only: Whether to show minimal client-side watermark with username and date within the RDP window</summary>
		public static readonly PropertySetKey<bool> RDP_Watermark = PropertySetKey<bool>.Create("RDP_Watermark");

		/// <summary>Custom client watermark. Default is "@login at @tsdate".</summary>
		public static readonly PropertySetKey<string> RDP_WatermarkArgs = PropertySetKey<string>.Create("RDP_WatermarkArgs");

		/// <summary>Whether to use an Lorsalia Secure Gateway service as a transport to cross a DMZ.</summary>
		public static readonly PropertySetKey<bool> UseLorsaliaSecureGateway = PropertySetKey<bool>.Create("use_S_lorsalia_S_secure_S_gateway");

		/// <summary>Whether to supply username and password to the Secure Gateway. If false, anonymous access via emailed ticket is required.</summary>
		public static readonly PropertySetKey<bool> UseSecureGatewayCreds = PropertySetKey<bool>.Create("use_S_secure_S_gateway_S_creds");

		/// <summary>Whether to ask the user for username and password for the Lorsalia Secure Gateway.</summary>
		public static readonly PropertySetKey<bool> AskSecureGatewayCreds = PropertySetKey<bool>.Create("ask_S_secure_S_gateway_S_creds");

		/// <summary>Fully qualified host name of the Lorsalia Secure Gateway proxy service, including primary space, delimited by a dot.</summary>
		public static readonly PropertySetKey<string> SecureGatewayHostname = PropertySetKey<string>.Create("secure_S_gateway_S_hostname");

		/// <summary>Service provider's ID value for the client CC; use this to enable password-less connections between an Lorsalia Secure Gateway and Lorsalia Shell.</summary>
		public static readonly PropertySetKey<string> AuthenticationTicketClientId = PropertySetKey<string>.Create("authentication_S_ticket_S_client_S_id");

		/// <summary>Service provider's ID value for the server Lorsalia Access Server; use this to enable password-less connections between an Lorsalia Secure Gateway and Lorsalia Shell.</summary>
		public static readonly PropertySetKey<string> AuthenticationTicketServerId = PropertySetKey<string>.Create("authentication_S_ticket_S_server_S_id");

		/// <summary>Used by a Secure Gateway to specify username.</summary>
		public static readonly PropertySetKey<string> Gwusername = PropertySetKey<string>.Create("gwusername");

		/// <summary>Limits the amount of horizontally-laid out resource items in the AccessNow resource list. The computed value is adjusted so that items are evenly distributed instead of using a single row for overflow items. "0" enables viewport based calculation. Has no effect if FolderLayoutMode is Off</summary>
		public static readonly PropertySetKey<int> MaxHorizontalItems = PropertySetKey<int>.Create("maxHorizontalItems");

		/// <summary>Automatically invokes the native keyboard when a session is started</summary>
		public static readonly PropertySetKey<bool> EnableAutoKeyboard = PropertySetKey<bool>.Create("enableAutoKeyboard");

		/// <summary>Displays a touchpad when in "trackpad" client mouse mode. If disabled, only mouse input is supported through touchscreen (no support for tap, drag, scroll, etc)</summary>
		public static readonly PropertySetKey<bool> TouchPad = PropertySetKey<bool>.Create("touchPad");

		/// <summary>Hides the AccessNow toolbar provided for Blaze/HTML5 desktop sessions</summary>
		public static readonly PropertySetKey<bool> DisableToolbar = PropertySetKey<bool>.Create("disableToolbar");

		/// <summary>AccessNow: File transfer support for upload.</summary>
		public static readonly PropertySetKey<AccessNowFileTransferMode> FileUpload = PropertySetKey<AccessNowFileTransferMode>.Create("fileUpload");

		/// <summary>AccessNow: File transfer support for download.</summary>
		public static readonly PropertySetKey<AccessNowFileTransferMode> FileDownload = PropertySetKey<AccessNowFileTransferMode>.Create("fileDownload");

		/// <summary>AccessNow: Ctrl-Alt-Del icon</summary>
		public static readonly PropertySetKey<bool> CtrlAltDelIcon = PropertySetKey<bool>.Create("ctrlAltDelIcon");

		/// <summary>AccessNow: Alt-Tab icon</summary>
		public static readonly PropertySetKey<bool> AltTabIcon = PropertySetKey<bool>.Create("altTabIcon");

		/// <summary>
		/// Built once, in the static initializer, from ConnectionPropertyDefinition.xml located
		/// next to the executing assembly. Every instance shares this one definition object, so
		/// changing it at runtime would affect every connection property set in the process.
		/// </summary>
		static PropertySetDefinition sm_PropertySetDefinition =
			new PropertySetDefinition(
			FileUtilities.FindInCurrentAssemblyDirectory("ConnectionPropertyDefinition.xml", true),
			ResourceDefinition.AttributeEvaluationVariables(PropertySetDisplayContext.ResourceDefinition,
			ResourceType.RdpApplication));
	}
}
