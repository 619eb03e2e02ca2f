/*
 * Holds the shared data shapes for remote hosts, resource launches, request locks, cluster and
 * processing-unit status, and standalone servers, most of them marked for GigaSpaces storage with
 * id, routing and index attributes. RemoteHostStatus keeps what a host last reported in two
 * objects: DynamicInfo, which holds the OS type and build version, and SystemInfo, which holds
 * machine data. Its capability properties are derived from those two objects by comparing the
 * build against fixed Version thresholds. StandaloneServerConfig is an abstract base whose
 * DeepCompare compares the stored fields shared by every server kind. The enums give the states
 * and modes these objects carry.
 */
using System;
using System.Collections.Generic;
using GigaSpaces.Core.Metadata;
using Lorsalia.Utilities.Generic;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
	#region MegaConnectRuntimeXapApi2/RemoteHostStatus.cs

	/// <summary>
	/// One entry per remote host, keyed and routed by RemoteHostId, which must be set by the caller
	/// because AutoGenerate is false. Most fields are nullable, so null means the host has not
	/// reported that value yet.
	/// </summary>
	[SpaceClass]
	[Serializable]
	[RequiresBackwardCompatibility]
	public class RemoteHostStatus
	{
		//Communication settings
		[SpaceID(AutoGenerate=false), SpaceRouting]		public string RemoteHostId { get; set; }
		public string RemoteAgentId { get; set; }

		/// <summary>
		/// A SpacePersist property that returns false keeps these entries in space memory only, so
		/// they are never written to the persistent store.
		/// </summary>
		[SpacePersist]		public bool PersistNever { get { return false; } }



		#region Status

		/// <summary>
		/// A Basic index serves equality matches on State. The Extended indexes on the time fields
		/// below also serve range comparisons.
		/// </summary>
		[SpaceIndex(Type = SpaceIndexType.Basic)]
		public RemoteHostState? State { get; set; }
		public RemoteHostMachineStatus? MachineState { get; set; }
 
		public DateTime? LastContact { get; set; }
		[SpaceIndex(Type = SpaceIndexType.Extended)]
		public DateTime? TimeToTransitionToLostContact { get; set; }
		public DateTime? RegistrationTime { get; set; }

		#endregion


		#region Load Balancing
		[SpaceIndex(Type = SpaceIndexType.Basic)]
		public string HostName { get; set; }
		/// <summary>
		/// Read from SystemInfo on each access and null when SystemInfo is missing. The Extended
		/// index lets queries filter hosts by ranges of idle percent or free memory.
		/// </summary>
		[SpaceIndex(Type = SpaceIndexType.Extended)]
		public int? IdlePercent { get { return SystemInfo == null ? (int?)null : SystemInfo.IdlePercent; } }
		[SpaceIndex(Type = SpaceIndexType.Extended)]
		public long? FreePhysicalMemory  { get { return SystemInfo == null ? (long?)null : (long)(SystemInfo.FreePhysicalMemory); } }
		public SystemInformation SystemInfo { get; set; }
		public bool? IsTerminalServer { get; set; }
		#endregion

		public RemoteHostInfo DynamicInfo { get; set; }

		public ResourcesToCheckReply AvailableResources { get; set; }
		public AccessServerInfo AccessServerInfo { get; set; }

		[SpaceIndex(Type = SpaceIndexType.Basic)]
		public bool? IsSuitableForUse { get; set; }

		[SpaceIndex(Type = SpaceIndexType.Basic)]
		public virtual string TenantId { get; set; }

		[SpaceIndex(Type = SpaceIndexType.Basic)]
		public bool? IsUsable { get; set; }
		public HostType? HostType { get; set; }

		public override string ToString()
		{
			return String.Format("<RemoteHostStatus RemoteHostId='{0}', State='{1}', HostName='{2}', IsTerminalServer={3}, IsSuitableForUse={4}, IsUsable={5}, RemoteAgentId='{6}', TenantId='{7}'>",
				RemoteHostId, State, HostName, IsTerminalServer, IsSuitableForUse, IsUsable, RemoteAgentId, TenantId);
		}

		public static readonly Version s_PreserveClientNameWindowsSupportedVersion = new Version("7.5.1.8646");
		public static readonly Version s_PreserveClientNameLinuxSupportedVersion = new Version("7.6.0.0");
		public static readonly Version s_RemoteSessionOperationSupportedVersion = new Version("7.6.0.0");
		public static readonly Version s_ApplicationSharingByHostLinuxSupportedVersion = new Version("7.6.1.0");
		public static readonly Version s_LorsaliaRDPSupportedVersion = new Version("8.0.0.0");


		/// <summary>
		/// Null when the host has not reported DynamicInfo. Linux hosts and hosts with an empty
		/// build get false. A Windows build of 7.5.1.8000 is below 7.5.1.8646, so the result is
		/// true. A non-empty build that is not a valid version string makes the Version constructor
		/// throw, and the same holds in every property below that parses BuildVersion.
		/// </summary>
		[SpaceIndex(Type = SpaceIndexType.Basic)]
		public bool? PreventsPreserveClientNameOnWindows
		{
			get
			{
				if (DynamicInfo == null)
					return null;

				if (DynamicInfo.HostOsType == HostOsType.Linux)
					return false;

				if (String.IsNullOrEmpty(DynamicInfo.BuildVersion))
					return false;

				return new Version(DynamicInfo.BuildVersion) < s_PreserveClientNameWindowsSupportedVersion;
			}
		}

		/// <summary>
		/// The opposite OS filter to the property above: only a non-Windows host with a non-empty
		/// build gets true. The version number itself is not checked.
		/// </summary>
		public bool? AcceptsClientBuildInPerformanceFlags
		{
			get
			{
				if (DynamicInfo == null)
					return null;

				if (DynamicInfo.HostOsType == HostOsType.Windows)
					return false;

				if (String.IsNullOrEmpty(DynamicInfo.BuildVersion))
					return false;

				return true;
			}
		}

		/// <summary>
		/// Three-state result: null when the OS is unknown, otherwise true exactly for Windows
		/// hosts.
		/// </summary>
		public bool? SupportsCredSsp
		{
			get
			{
				if (DynamicInfo == null)
					return null;

				return DynamicInfo.HostOsType == HostOsType.Windows;
			}
		}

		public bool? PreserveClientNameOnLinux
		{
			get
			{
				if (DynamicInfo == null)
					return null;

				if (DynamicInfo.HostOsType == HostOsType.Windows)
					return null;

				if (String.IsNullOrEmpty(DynamicInfo.BuildVersion))
					return false;

				return new Version(DynamicInfo.BuildVersion) >= s_PreserveClientNameLinuxSupportedVersion;
			}
		}

		[SpaceExclude]
		public bool? SupportRemoteSessionOperations
		{
			get
			{
				if (DynamicInfo == null)
					return null;

				if (DynamicInfo.HostOsType == HostOsType.Linux)
					return false;

				if (String.IsNullOrEmpty(DynamicInfo.BuildVersion))
					return false;

				return new Version(DynamicInfo.BuildVersion) >= s_RemoteSessionOperationSupportedVersion;
			}
		}

		[SpaceExclude]
		public bool SupportsApplicationSharingByRemoteHost
		{
			get
			{
				if (DynamicInfo == null)
					return false;

				if (DynamicInfo.HostOsType == HostOsType.Windows)
					return false;

				if (String.IsNullOrEmpty(DynamicInfo.BuildVersion))
					return false;

				return new Version(DynamicInfo.BuildVersion) >= s_ApplicationSharingByHostLinuxSupportedVersion;
			}
		}

		/// <summary>
		/// True exactly for Windows hosts. The build version plays no part here.
		/// </summary>
		[SpaceExclude]
		public bool SupportsApplicationSharingByClient
		{
			get
			{
				if (DynamicInfo == null)
					return false;

				if (DynamicInfo.HostOsType == HostOsType.Windows)
					return true;

				return false;
			}
		}

		[SpaceExclude]
		public bool SupportsLorsaliaRDP
		{
			get
			{
				if (DynamicInfo == null || SystemInfo == null)
					return false;

				if (DynamicInfo.HostOsType == HostOsType.Linux)
					return false;

				if (String.IsNullOrEmpty(DynamicInfo.BuildVersion))
					return false;

				return new Version(DynamicInfo.BuildVersion) >= s_LorsaliaRDPSupportedVersion && SystemInfo.OSVersion.IsWindows7orUP();
			}
		}

		static readonly Version AnyVersion = new Version("1.0.0.0"); //We don't want this to be equal to default version which is 0.0.0.0
		static readonly Version NoVersion = new Version("100.0.0.0"); //Version 100 is 'impossible so far'. 

		/// <summary>
		/// Shared gate for version-dependent features. It returns false when either info object or
		/// the build string is missing. Otherwise the host's build is compared with the threshold
		/// for its OS, and every non-Windows type takes the Linux branch.
		/// </summary>
		bool FeatureSupported(Version requiredWindowsVersion, Version requiredLinuxVersion)
		{
			if (DynamicInfo == null || SystemInfo == null || String.IsNullOrEmpty(DynamicInfo.BuildVersion))
				return false;

			if (DynamicInfo.HostOsType == HostOsType.Windows)
			{
				return requiredWindowsVersion == AnyVersion || new Version(DynamicInfo.BuildVersion) >= requiredWindowsVersion;
			}
			else
			{
				return requiredLinuxVersion == AnyVersion || new Version(DynamicInfo.BuildVersion) >= requiredLinuxVersion;
			}
		}

		[SpaceExclude]
		public bool SupportsSecureBlazeFile
		{
			get
			{
				return FeatureSupported(new Version("9.2.0.0"), new Version("9.2.0.44235"));
			}
		}

		/// <summary>
		/// Returns true for every host, whatever its info.
		/// </summary>
		[SpaceExclude]
		public bool SupportsEsgInternalName
		{
			get
			{
				return true;
			}
		}

		public static readonly Version s_SupportsT1KeepAlive = new Version("9.2.0.0");

		/// <summary>
		/// Static so it can be evaluated from raw info before a status object exists, and its
		/// result is stored in RequiresTls10. The result is true only for a Windows host whose OS
		/// is known to be older than Windows 8, or is Windows 2012. A Linux host, a missing
		/// dynamicInfo, or a missing systemInfo all give false, so the result is never null.
		/// </summary>
		public static bool? ComputeRequiresTls10(RemoteHostInfo dynamicInfo, SystemInformation systemInfo)
		{
			return dynamicInfo != null && dynamicInfo.HostOsType == HostOsType.Windows && ((systemInfo != null && systemInfo.OSVersion?.IsWindows8orUP() == false) || (systemInfo?.OSVersion?.IsWindows2012() == true));
		}

		[SpaceIndex(Type = SpaceIndexType.Basic)]
		public bool? RequiresTls10 { get; set; }

		[SpaceExclude]
		public bool SupportSeamlessApplication 
		{ 
			get 
			{
				if (DynamicInfo == null)
					return false;

				if (DynamicInfo.HostOsType == HostOsType.Windows)
					return true;

				if (String.IsNullOrEmpty(DynamicInfo.BuildVersion))
					return false;

				return new Version(DynamicInfo.BuildVersion) >= s_ApplicationSharingByHostLinuxSupportedVersion;
			} 
		}

		public int? NumberOfAllowedSessions { get; set; }
		public int? NumberRemoteSessions { get; set; }
		/// <summary>
		/// Extended index on the time the host's session count reached zero, which allows range
		/// filtering on how long a host has been without sessions.
		/// </summary>
		[SpaceIndex(Type = SpaceIndexType.Extended)]
		public DateTime? TransitionedToZeroSessions { get; set; }

		public SessionShadowMode? OsSessionShadowSupportMode { get; set; }

		/// <summary>
		/// The checks run in order and the first match wins. Windows 8 and 2012 fall into
		/// NotSupported, while 7, 2008 and 2008 R2 allow control only. Any OS version matched by
		/// none of the checks also returns NotSupported.
		/// </summary>
		public static SessionShadowMode CalcRemoteSessionShadowMode(OperatingSystemVersion osVersion)
		{
			if (osVersion.IsWindows2000() || osVersion.IsWindows2003() || osVersion.IsWindowsXP() || osVersion.IsWindowsVista() || osVersion.IsWindows8() || osVersion.IsWindows2012())
				return SessionShadowMode.NotSupported;

			if (osVersion.IsWindows7() || osVersion.IsWindows2008() || osVersion.IsWindows2008R2())
				return SessionShadowMode.ControlOnly;

			if (osVersion.IsWindows81() || osVersion.IsWindows10() || osVersion.IsWindows2012R2() || osVersion.IsWindows2016Or2019())
				return SessionShadowMode.ViewOrControl;

			return SessionShadowMode.NotSupported;
		}
	}
	#endregion

	#region ServerBin/Core2013/XapApi2/ResourceLaunchInfo.cs

	/// <summary>
	/// Plain serializable record, with no space attributes, that describes one launch of a resource
	/// on a remote host.
	/// </summary>
	[Serializable]
	[RequiresBackwardCompatibility(false)]
	public class ResourceLaunchInfo
	{
		/// <summary>
		/// Lowercase extensions, each with its leading dot, that count as launchable applications.
		/// </summary>
		public static string[]  SUPPORTED_APPLICATION_EXTENSIONS = { ".exe", ".lnk", ".bat" };

		public string ResourceDefinitionId { get; set; }
		public string ResourceGroupId { get; set; }
		public string RemoteHostId { get; set; }
		public string RemoteHostName { get; set; }
		public string ResourceGroupName { get; set; }
		public string BindingGroupId { get; set; }
		public string ResourceName { get; set; }
		public ResourceBindingSessionType ExpectedSessionType { get; set; }
		public ResourceBindingSessionType ActualSessionType { get; set; }
		public string ReconnectToRemoteSessionId { get; set; }
		public string ShareWithRemoteSessionId { get; set; }
		public string NewRemoteSessionId { get; set; }
		public DateTime LaunchRequestCreationTime { get; set; }
		public string SecureBlazeFileId { get; set; }
		public override string ToString()
		{
			return string.Format("<ResourceLaunchInfo ResourceDefinitionId={0}, RemoteHostName='{1}', ResourceName='{2}'>", ResourceDefinitionId, RemoteHostName, ResourceName);
		}
	}
	#endregion
	
	#region Core2013/XapApi2/RemoteHostRequestLock.cs

	/// <summary>
	/// Routed by RemoteHostId like RemoteHostStatus, so a host's locks land in the same partition
	/// as its status entry. Like RemoteHostStatus, it is never persisted.
	/// </summary>
	[SpaceClass]
	public class RemoteHostRequestLock
	{
		[SpaceRouting, SpaceIndex(Type = SpaceIndexType.Basic)]
		public string RemoteHostId { get; set; }
		[SpaceID]
		public string RemoteHostRequestLockId { get; set; }
		[SpacePersist]
		public virtual bool PersistNever { get { return false; } }

		public bool? Resolved { get; set; }
	}
	#endregion

	#region ServerBin/Core2013/XapApi2/CcSystemState.cs

	/// <summary>
	/// The overall cluster state together with one entry per processing unit. ToString includes the
	/// unit list only when PuStatus is not null.
	/// </summary>
	[Serializable()]
	[RequiresBackwardCompatibility]
	public class CcSystemStatus
	{
		public CcSystemState SystemState { get; set; }
		public Exception Exception { get; set; }

		public List<CcProcessingUnitStatus> PuStatus = null;
		/// <summary>
		/// Starts as Undeployed until a caller sets a real deployment status.
		/// </summary>
		public GigaSpaces.Core.Admin.ServiceGrid.ProcessingUnit.DeploymentStatus RuntimeDeploymentStatus = GigaSpaces.Core.Admin.ServiceGrid.ProcessingUnit.DeploymentStatus.Undeployed;

		public CcSystemStatus()
		{ }

		public override string ToString()
		{
			if (PuStatus != null)
			{
				return string.Format("<SystemStatus {0} {1}: {2}>", SystemState, Exception, PuStatus.ConcatenateToString(", "));
			}
			else
			{
				return string.Format("<SystemStatus {0}: {1}>", SystemState, Exception);
			}
		}
	}

	[Serializable()]
	[RequiresBackwardCompatibility]
	public class CcProcessingUnitStatus
	{
		public int InstanceId { get; set; }
		public string HostName { get; private set; }
		public CcProcessingUnitState State { get; set; }
		public Exception Exception { get; set; }
		public int CachedConfigVersion { get; set; }

		/// <summary>
		/// HostName is the machine name of the process that constructs the object. Its setter is
		/// private, so in this code only this constructor assigns it.
		/// </summary>
		public CcProcessingUnitStatus()
		{
			this.HostName = Environment.MachineName;
		}

		public override string ToString()
		{
			return string.Format("<CcProcessingUnitStatus {0} {1} {2} {3}>", HostName, InstanceId, State, Exception);
		}
	}
	#endregion

	#region ServerBin/Core2013/XapApi2/StandaloneServerConfig.cs

	/// <summary>
	/// Base for stored server configurations. Derived classes supply StandaloneServerType and the
	/// public DeepCompare, and they can reuse the protected overload for the shared fields.
	/// PersistAlways returns true, so these entries are persisted, unlike the status classes.
	/// SpaceVersion on Version gives optimistic locking on updates.
	/// </summary>
	[RequiresBackwardCompatibility]
	[Serializable]
	public abstract class StandaloneServerConfig : IDeepComparable
	{
		[SpaceID(AutoGenerate = false), SpaceRouting]		public virtual string StandaloneServerId { get; set; }
		public virtual string HostName { get; set; }
		public virtual string IpAddress { get; set; }
		public virtual string DomainQualifiedHostName { get; set; }
		
		/// <summary>
		/// Canonical forms for case-insensitive lookups through their indexes: trimmed and
		/// lowercased, so " SRV01.Lab " becomes "srv01.lab". Each is null when its source is null.
		/// </summary>
		[SpaceIndex(Type = SpaceIndexType.Basic)]
		public string DomainQualifiedHostNameCanon { get { if (DomainQualifiedHostName == null) return null; return DomainQualifiedHostName.Trim().ToLower(); } }
		[SpaceIndex(Type = SpaceIndexType.Basic)]
		public string HostNameCanon { get { return HostName == null ? null : HostName.Trim().ToLower(); } }
		

		public virtual StandaloneServerState? LastRecordedState { get; set; }

		[SpaceIndex(Type = SpaceIndexType.Basic)]
		public abstract StandaloneServerType StandaloneServerType { get; }

		public virtual string BuildVersion { get; set; }
		public virtual StandaloneServerLusMode? LusMode { get; set; }
		public virtual string LusList { get; set; }
		

		public virtual bool? InUse { get; set; }


		[SpaceVersion]
		public virtual int Version { get; set; }

		[SpacePersist]		public virtual bool PersistAlways { get { return true; } }

		protected static readonly int BasePropertyCount = ReflectionUtilities2.GetNumberOfPropertiesAndMembers(typeof(StandaloneServerConfig));

		public abstract bool DeepCompare(object compareTo);
		/// <summary>
		/// The property count is checked against 14 before any field is compared. The comparison
		/// then covers the eleven stored values, leaving out the two Canon properties and
		/// PersistAlways, which are derived or constant. The same reference gives true, and a null
		/// argument gives false.
		/// </summary>
		protected bool DeepCompare(StandaloneServerConfig compareTo)
		{
			DeepCompareUtils.AssertPropertyCount(typeof(StandaloneServerConfig), 14);
			var o = compareTo;
			return DeepCompareUtils.Result(this == compareTo || o != null &&
						StandaloneServerId == (o.StandaloneServerId) &&
						HostName == (o.HostName) &&
						IpAddress == (o.IpAddress) &&
						DomainQualifiedHostName == (o.DomainQualifiedHostName) &&
						InUse == (o.InUse) &&
						Version == (o.Version) &&
						StandaloneServerType == (o.StandaloneServerType) &&
						LastRecordedState == (o.LastRecordedState) &&
						BuildVersion == (o.BuildVersion) &&
						LusMode == (o.LusMode) &&
						LusList == (o.LusList));
		}
	}
	#endregion

	#region ServerBin/Core2013/XapApi2/StandaloneServerStatus.cs

	/// <summary>
	/// Runtime status of one standalone server, keyed and routed by StandaloneServerId. Like
	/// RemoteHostStatus, it is never persisted.
	/// </summary>
	[SpaceClass]
	[Serializable]
	[RequiresBackwardCompatibility]
	public class StandaloneServerStatus
	{
		[SpaceID(AutoGenerate = false), SpaceRouting]		public string StandaloneServerId { get; set; }
		public long? InstanceId { get; set; }
		[SpacePersist]		public bool PersistNever { get { return false; } }

		[SpaceIndex(Type = SpaceIndexType.Basic)]
		public StandaloneServerType? ServerType { get; set; }

		[SpaceIndex(Type = SpaceIndexType.Basic)]
		public StandaloneServerState? State { get; set; }
		public SystemInformation SystemInfo { get; set; }
		public DateTime? LaunchTime { get; set; }
		[SpaceIndex(Type = SpaceIndexType.Extended)]
		public DateTime? LastContact { get; set; }

		/// <summary>
		/// Derived from SystemInfo.ComputerName, trimmed and lowercased to match the Canon names in
		/// StandaloneServerConfig. It is null when SystemInfo is missing.
		/// </summary>
		[SpaceIndex(Type = SpaceIndexType.Basic)]
		public string HostName { get { return SystemInfo == null ? null : SystemInfo.ComputerName.Trim().ToLower(); } }
		public string InstanceName { get; set; }
		public object AdditionalInfo { get; set; }
		public string Description { get; set; }

		public string T1RemoteHostId { get; set; }

		public override string ToString()
		{
			return string.Format("<StandaloneServerStatus ServerId {0}, InstanceId {1}, ServerType {2}, HostName '{3}', InstanceName {4}, Description '{5}', State {6}>", StandaloneServerId, InstanceId, ServerType, HostName, InstanceName, Description, State);
		}

		public static readonly string WATCHER_EXPIRATION_ACTION = "StandaloneServerStatusWatcher";
	}
	#endregion

	#region ServerBin/Core2014/XapApi2/AccessServerInfoState.cs

	/// <summary>
	/// Represents connection and opertaional state of access server (number of active UAG connections vs. maximal).
	/// If access server not installed to remote host, then not-installed will be presented.
	/// If UAG presents of remote host and its in trail period then not-installed will be presented. 
	/// </summary>
	[CppJsonQt]
	public enum AccessServerInfoState
	{
		/// <summary>
		/// Error is negative, so default(AccessServerInfoState) is NotInstalled, which has the
		/// value 0.
		/// </summary>
		Error = -1,

		NotInstalled = 0,	//Not installed (including Trail Period check) and not by Access Server (in case of configuration)

		NotRunning = 1, //All AccessServerInfo fields are null
		NotResponding = 2,  //Operational state is  not responsive
		OK = 3,
		Unknown = 4 ,//Used only in web reports
	}

	#endregion

	#region ServerBin/Core2014/XapApi2/CcSystemMode.cs

	public enum CcProcessingUnitState
	{
		Error =0, //This is the first so that it will be default

		ShuttingDown,
		BackupPartition,
		Paused,
		Preinitializing,
		Initializing,
		WaitingForBootstrapData,
		Running
	}
	#endregion

	#region ServerBin/Core2014/XapApi2/CcSystemMode.cs

	/// <summary>
	/// Flags enum: Any has the value 0x3, which is Normal combined with SystemDraining, so it
	/// matches either mode.
	/// </summary>
	[Flags]
	public enum CcSystemMode : uint
	{
		None = 0,
		Normal = 0x1,
		SystemDraining = 0x2,
		Any = 0x3
	}
	#endregion

	#region MegaConnectRuntimeXapApi2/CcSystemState.cs

	[NeedsTranslationAttribute]
	public enum CcSystemState
	{
		Error = 0, //This is the first so that it will be default
		Preinitializing,
		Initializing,
		WaitingForBootstrapData,
		Running,
		Paused,
		ShuttingDown,
		BackupPartition
	}

	public enum CloudConnectBlServiceEventLogId
	{
		/// <summary>
		/// ServiceStart is fixed at 1 and every later member counts up from it. Inserting or
		/// reordering members therefore shifts the numeric id of every member after that point.
		/// </summary>
		ServiceStart = 1
			, OnStop
			, OnUnableToConnect
			, OnMainThreadOnceConnectedError
			, MainThreadOnceConnected
			, CustomRequest
			, SetConfigNewValue
			, SetConfigNewConfigFile
			, SetConfigNoNewValue
			, StartingXap
			, DeployingPu
			, WaitingforDeployingPu
			, AbortingWaitingforDeployingPu
			, XapExitedWhileWaitingforDeployingPu
			, XapRestartingWhileWaitingforDeployingPu
			, UnderProvisioningWhileWaitingforDeployingPu
			, RestartingXap
			, DeploymentComplete
			, XapStopped
			, LogConfigFilename
			, XapRestartRequested
			, UnderProvisioning
			, WaitForDatabase
			, IsUnderProvisionedTrue
			, IsUnderProvisionedBroken
			, DeployProcessingUnitsIfNeededMirror
			, DeployProcessingUnitsIfNeededProcessingUnit
			, ExceptionOnStart
			, ExceptionOnStop
			, ExceptionOnStartAsConsole
			, ExceptionThreadXapStart
			, NotAdministrator
			, IsUnderProvisionedContainerCount
			, CantContactLUS
            , WaitingForConfigurationToBeAvailable
		}
	#endregion

	#region ServerBin/Core2014/XapApi2/EditionType.cs

	/// <summary>
	/// Lorsalia Megaconnect™ edition of Windows 7 for thin clients version 2.1 in the release for partners had those 3 edition types.
	/// Only for this edition it makes sense to have brand icon displayed on remote desktop background, the icon should be customizable from the partner backend.
	/// </summary>
	[NeedsTranslation]
	public enum EditionType
	{
		Enterprise = 0,
		Professional = 1,
		Unknown = 2	//Used only in web reports
	}
	#endregion

	#region ServerBin/Core2014/XapApi2/HostApplicationBrowseMode.cs

	/// <summary>Determines when the application button should be visible for admin - never, if activated on workstation, or always.</summary>
	[NeedsTranslation]	public enum HostApplicationBrowseMode
	{
		Unknown = 0
		, Never //Admin should not see the "Open Application" button
		, WhenAllowPublishOnWs //"Allow Application Report on Workstation" is checked
		, Always //button should be visible always
	}
	#endregion

	#region ServerBin/Core2014/XapApi2/HostApplicationLaunchMode.cs

	/// <summary>Hides or shows "Download MegaConnect to Workstation" button</summary>
	[NeedsTranslation]	public enum HostApplicationLaunchMode
	{
		Unknown = 0
		, Never //"Download MegaConnect to Workstation" should not be displayed
		, WhenAllowLaunchOnWorkstation	//show "Download MegaConnect to Workstation" button if "Allow Launch on Workstation" is checked
		, Always	//"Download MegaConnect to Workstation" must always be displayed
	}
	#endregion

	#region ServerBin/Core2014/XapApi2/HostIgnoreConditionsMode.cs

	/// <summary>Determines when the 'ignore conditions' toggle is active - never, when activated on workstation, or always</summary>
	[NeedsTranslation]	public enum HostIgnoreConditionsMode
	{
		Unknown = 0
		, Never //admin should not see the "Launch Even if Conditions Not Met" checkbox
		, WhenIgnoreConditionsOnWs	//"Launch Even if Conditions Not Met" is checked
		, Always //Launch Even if Conditions Not Met" checkbox can remain unchecked all the time.
	}
	#endregion

	#region ServerBin/Core2014/XapApi2/HostOsType.cs

	[NeedsTranslation]	
	[CppJsonQt]
	public enum HostOsType
	{
		/// <summary>
		/// Windows is 0, so an unset HostOsType reads as Windows.
		/// </summary>
		Windows,
		Linux
	}
	#endregion

	#region ServerBin/Core2014/XapApi2/HostType.cs

	[NeedsTranslation]
	[CppJsonQt]
	public enum HostType
	{
		/// <summary>
		/// RemoteHost1 is 0, so it is the default value of HostType.
		/// </summary>
		RemoteHost1,
		RemoteHost2
	}
	#endregion
}
