/*
 * Enumerations shared by the XAP API types: display states, off/on/auto modes, client and platform
 * choices, authentication settings, drive kinds, image quality levels, flag sets for warnings and
 * searches, and host state change actions, statuses and reasons. Most carry NeedsTranslation, and
 * some members carry a lowercase Description text; the enums hold no logic of their own.
 */
using System;
using System.ComponentModel;
using Lorsalia.Utilities.Generic;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
	[NeedsTranslation]
	public enum AccessNowCloseProgressState { [Description("connected")] Connected, [Description("connecting")] Connecting }

	[NeedsTranslation]
	public enum AccessNowEndProgressState { [Description("connected")] Connected, [Description("logged in")] LoggedIn, [Description("active")] Active, [Description("start")] Start }

	/// <summary>
	/// Disabled and Enabled are 0 and 1, and Auto sits apart at 999. The resize, CredSSP and file
	/// transfer modes below repeat the same three numbers, so code that stores or compares them
	/// must keep these values.
	/// </summary>
	[NeedsTranslation]
	public enum AccessNowMinifyWorkaroundMode { Disabled = 0, Enabled = 1, Auto = 999 }

	[NeedsTranslation]
	public enum AccessNowKeyboardDetectionMode { Auto, AssumePhysical, AssumeNoPhysical }

	[NeedsTranslation]
	public enum AccessNowAutoResizeMode { Disabled = 0, Enabled = 1, Auto = 999 }

	[NeedsTranslation]
	public enum CredSspSupportMode { Disabled = 0, Enabled = 1, Auto = 999 }

	[NeedsTranslation]
	public enum AccessNowFileTransferMode { Disabled = 0, Enabled = 1, Auto = 999 }

	[NeedsTranslation]
	public enum AutoDisconnectMode { None, NoContact15Minute, NoContactHour, NoContactDay, NoContactWeek, NoContactMonth }

	/// <summary>
	/// HostViewDBCS and RemoteView are defined relative to HostView, giving 5 + 17 = 22 and 5 + 10
	/// = 15, while QuickVNC is a plain 1. Changing HostView shifts both derived values.
	/// </summary>
	[NeedsTranslation]
	public enum ApplicationClientType { HostView = 5, HostViewDBCS = HostView + 17, RemoteView = HostView + 10, QuickVNC = 1 }

	[NeedsTranslation]
	public enum F11Execution { ExecuteRemotely = 0, ExecuteLocally = 2 }

	[NeedsTranslation]
	public enum BrowserClientPreference { AccessNowAlways, NativeClientAlways }

	[NeedsTranslation]
	public enum HostGroupEnrollmentType { Disabled, ById, ByIdOrName }

	[NeedsTranslation]
	public enum HostBindingRuleType { IpAddress, DomainQualifiedHostname, ConfigData }

	[NeedsTranslation]
	public enum BindingGroupType { Unset, User, Group, All, AllInDomain, Custom }

	public enum DriveTypeEnum
	{
		Unknown = 0,
		No_Root_Directory = 1,
		Removable_Disk = 2,
		Local_Disk = 3,
		Network_Drive = 4,
		Compact_Disc = 5,
		RAM_Disk = 6
	};

	[NeedsTranslation]
	public enum BlazeImageQuality { Lossless = 100, Best = 95, High = 75, Good = 40, Fair = 20 }

	[NeedsTranslation]
	public enum BlazeLosslessType { BlazeLosslessTypeNone = 0, BlazeLosslessTypeJpeg100 = 1, BlazeLosslessTypeLz4 = 2 }

	/// <summary>
	/// Each named warning is its own power of two, so warnings can be OR-ed together; for example,
	/// TenantProperties | SystemProperties = 72. All is 0xFFFF, which covers every bit that any
	/// member here uses.
	/// </summary>
	[Flags]
	public enum CheckPropertySetWarnings
	{
		None = 0,

		RadiusProperties = 1,
		ConnectionProperties = 2,
		BindingProperties = 4,
		TenantProperties = 8,
		RemoteHostProperties = 32,
		SystemProperties = 64,
		EsgProperties = 128,
		EuwsProperties = 256,
		BlServiceProperties = 512,
		RemoteAgentProperties = 1024,
		AdminWsProperties = 2048,
		RemoteAgentWsProperties = 4096,

		All = 0xFFFF,
	}

	public enum AccessPortalState
	{
		NotInstalled,
		NotRunning,
		Running,
	}

	/// <summary>
	/// Flags start at 1, so no member is zero. A search for several states combines them; for
	/// example, NotRunning | NotResponding = 12.
	/// </summary>
	[Flags]
	public enum AccessServerInfoStateSearch
	{
		Unknown = 1,
		NotInstalled = 2,
		NotRunning = 4,
		NotResponding = 8,
		OK = 16,
		Error = 32,
	}

	[NeedsTranslation]
	public enum AuthenticationAlgorithm
	{
		UserPassword,
		IisUsingWindowsAuthentication,
		Kerberos,
		OAuth,
		SAML
	}

	[NeedsTranslation]
	public enum AuthenticationLevel
	{
		Authenticate,
		Delegate,
		DelegateIfPossible
	}

	public enum EsgAuthenticationRequestType
	{
		None,
		NewConnection,
		Reconnect,
		Redirect,
		TrackDisconnect
	}

	/// <summary>
	/// Error is the zero value, so an empty combination reads as Error. The three search kinds can
	/// be combined; for example, UserPrincipalName | EndUserId = 5.
	/// </summary>
	[Flags]
	public enum EndUserConfigSearchType { Error = 0, UserPrincipalName = 1, PersonName = 2, EndUserId = 4 }

	[NeedsTranslation]
	public enum HostNotRunningMode { None, Start, WakeOnLan, LaunchAnyway }

	public enum HostStateChangeAction
	{
		None = 0,
		WakeOnLan = 1,
		Start = 2,
		Revert = 3,
		Shutdown = 4,
		Instantiate = 5,
	}

	public enum HostStateChangeStatus
	{
		New,
		InProcess,
		Completed,
		Failed
	}

	public enum HostStateChangeReason
	{
		Unknown,
		PoolManagementIncreaseCapacity,
		PoolManagementDecreaseCapacity,
		OnLogout,
		UserRequest,
		ResourceBinding
	}
}
