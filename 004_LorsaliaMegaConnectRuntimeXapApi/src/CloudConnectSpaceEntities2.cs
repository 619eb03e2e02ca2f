/*
 * Defines the data objects that carry end-user sessions, remote-session requests, connection
 * results, per-user connection settings and configuration values between services and the
 * GigaSpaces space. Most types are plain property bags; the space-stored ones declare an id, a
 * routing key and a PersistNever flag through GigaSpaces attributes.
 * EsgConnectionInfo.FillClientIpAndEsgInfo reads request headers and the WCF context to produce
 * the client address and gateway details that go into SessionCreationInfo, which EndUserSession
 * and EndUserSessionInitiationRequest then hold. The IDeepComparable types compare field by field
 * after checking their own property count. The two TypeInfo classes convert WebServerFolder and
 * TraceLevel values to and from strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorsalia.Utilities.Generic;
using Lorsalia.CloudConnect.Utilities;
using GigaSpaces.Core.Metadata;
using System.Diagnostics;
using System.ServiceModel.Channels;
using System.ServiceModel;
using System.Net;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
	[RequiresBackwardCompatibility(false)]
	[Serializable]
	public class RemoteSessionRequest
	{
		public string EndUserId { get; set; }
		public string EndUserSessionId { get; set; }
		public string CCId { get; set; }
		public ResourceLaunchInfo LaunchInfo { get; set; }
		public string RemoteHostRequestLockId { get; set; }
		public DateTime? CreationTime { get; set; }
		public int? RequestId { get; set; }

		public bool SuitableForSessionSharing { get; set; }
		public string EsgRemoteSessionId { get; set; }

		/// <summary>
		/// Lists the identifying fields plus LaunchInfo through its own ToString;
		/// RemoteHostRequestLockId and EsgRemoteSessionId are left out of the text.
		/// </summary>
		public override string ToString()
		{
			return
				string.Format
					("<RemoteSessionRequest EndUserId={0}, EndUserSessionId={1}, CCId='{2}', RequestId={3}, LaunchInfo={4}, CreationTime={5}, SuitableForSessionSharing={6}>",
					 EndUserId, EndUserSessionId, CCId, RequestId, LaunchInfo, CreationTime, SuitableForSessionSharing);
		}
	}

	[SpaceClass()]
	public class RemoteSessionInitiationRequest
	{
		/// <summary>
		/// SpaceID is used without AutoGenerate, so the caller must set CcId before writing the
		/// entry.
		/// </summary>
		[SpaceID()]
		public int? CcId { get; set; }

		public string EndUserId { get; set; }

		/// <summary>
		/// The SpacePersist-marked property gives the space a per-entry persistence flag; returning
		/// a constant false keeps these entries from being persisted. The same pattern recurs on
		/// every space class in this file that has a PersistNever property.
		/// </summary>
		[SpacePersist()]
		public bool PersistNever
		{
			get { return false; }
		}
	}

	[RequiresBackwardCompatibility()]
	[Serializable()]
	public class PortalClientInfo
	{
		public string OSName { get; set; }
		public string OSUserName { get; set; }
		public string LocalDeviceId { get; set; }
		public string ClientUuid { get; set; }
		public string Domain { get; set; }
		public string MachineName { get; set; }
		public string PortalDescription { get; set; }
		public string PortalVersion { get; set; }
		public PortalClientType PortalType { get; set; }
	}

	[RequiresBackwardCompatibility()]
	[Serializable()]
	public class EsgConnectionInfo
	{
		public string StandaloneServerId { get; set; }

		public string EsgAddress { get; set; }

		/// <summary>
		/// Picks the client address from three sources in priority order: gateway headers first,
		/// then the LorsaliaConnect_ClientIP header, then the WCF remote endpoint of the incoming
		/// message. Only the gateway branch produces a non-null esgInfo, and that result later
		/// decides EndUserSession.IsGateway.
		/// </summary>
		public static void FillClientIpAndEsgInfo(System.Net.WebHeaderCollection headers, OperationContext context, out string clientIp,
												  out string xForwardedFor, out EsgConnectionInfo esgInfo)
		{
			// The presence of the gateway uid header alone selects this branch; the two asserts
			// then require the client address and client gateway address headers to come with it.
			if (headers[EsgConfig.EsgUidHeaderName] != null)
			{
				DebuggingNoTranslate.AlwaysAssert(headers[EsgConfig.ClientAddressHeaderName] != null, "ESGMustPassClientAddressHeader");
				DebuggingNoTranslate.AlwaysAssert(headers[EsgConfig.ClientEsgAddressHeaderName] != null, "ESGMustPassClientEsgAddressHeader");

				clientIp = headers[EsgConfig.ClientAddressHeaderName];
				esgInfo = new EsgConnectionInfo()
					{
						StandaloneServerId = headers[EsgConfig.EsgUidHeaderName],
						EsgAddress = headers[EsgConfig.ClientEsgAddressHeaderName]
					};
			}
			else if (headers["LorsaliaConnect_ClientIP"] != null)
			{
				clientIp = headers["LorsaliaConnect_ClientIP"];
				esgInfo = null;
			}
			else
			{
				// The fallback reads the transport-level peer address, so it relies on the
				// RemoteEndpointMessageProperty being present in the incoming message properties.
				var property = context.IncomingMessageProperties[RemoteEndpointMessageProperty.Name] as RemoteEndpointMessageProperty;
				clientIp = property.Address;
				esgInfo = null;
			}

			// Computed the same way in all three branches; the null-conditional chain yields null
			// when the header is absent, and the value is cut to at most 50 characters before it
			// is stored.
			xForwardedFor = headers[EsgConfig.XForwardedForHeaderName]?.EmptyAsNull()?.Truncate(50);

			// Whichever branch ran, a missing address is caught here rather than surfacing later
			// as a null ClientIp in SessionCreationInfo.
			DebuggingNoTranslate.AlwaysAssert(clientIp != null, "ClientIpCantBeNull");
		}
	}

	[RequiresBackwardCompatibility(false)]
	[Serializable()]
	public class SessionCreationInfo
	{
		public string ClientIp { get; set; }
		public EsgConnectionInfo EsgInfo { get; set; }
		public PortalClientInfo PortalInfo { get; set; }
		public string XForwardedFor { get; set; }
	}


	[RequiresBackwardCompatibility()]
	[SpaceClass()]
	[Serializable()]
	public class EndUserSession
	{
		/// <summary>
		/// The session id is supplied by the caller, not generated by the space.
		/// </summary>
		[SpaceID(AutoGenerate = false)]
		public string EndUserSessionId { get; set; }

		/// <summary>
		/// Routing on EndUserId places all sessions of one user in the same space partition, and
		/// the basic index supports equality lookups by user.
		/// </summary>
		[SpaceRouting]
		[SpaceIndex(Type = SpaceIndexType.Basic)]
		public string EndUserId { get; set; }

		[SpacePersist()]
		public bool PersistNever
		{
			get { return false; }
		}

		public DateTime? SessionStartTime { get; set; }
		public DateTime? SessionLastContact { get; set; }


		/// <summary>
		/// Extended indexes support range queries, so the two activity timestamps can be searched
		/// by age.
		/// </summary>
		[SpaceIndex(Type = SpaceIndexType.Extended)]
		public DateTime? SessionLastPortalClientActivityTime { get; set; }
		[SpaceIndex(Type = SpaceIndexType.Extended)]
		public DateTime? SessionLastActiveRdpSessionTime { get; set; }

		public List<ResourceApp> AvailableApps { get; set; }

		public AuthenticationInfo Authentication { get; set; }
		public SessionCreationInfo CreationInfo { get; set; }

		/// <summary>
		/// Computed from Authentication rather than stored separately, so it is null until the
		/// session is authenticated; the basic index allows equality queries by tenant.
		/// </summary>
		[SpaceIndex(Type = SpaceIndexType.Basic)]
		public string TenantId
		{
			get
			{
				if (Authentication == null)
				{
					return null;
				}
				return Authentication.TenantId;
			}
		}

		[SpaceExclude()]
		public string TenantName
		{
			get
			{
				if (Authentication == null)
				{
					return null;
				}
				return Authentication.TenantName;
			}
		}

		/// <summary>
		/// True only when the session was created through a gateway, because FillClientIpAndEsgInfo
		/// sets EsgInfo on that path alone.
		/// </summary>
		[SpaceExclude()]
		public bool IsGateway
		{
			get
			{
				if (CreationInfo == null)
				{
					return false;
				}
				return CreationInfo.EsgInfo != null;
			}
		}

		public string LanguageId { get; set; }

		public override string ToString()
		{
			// DomainQualifiedName returns null when Authentication is missing, so unauthenticated
			// sessions print the fixed placeholder text.
			return string.Format("<EndUserSession {0} {1} {2}>", EndUserSessionHelpers.DomainQualifiedName(this) ?? "not authenticated", TenantId, LanguageId);
		}

		/// <summary>
		/// Joins the two ids with a three-character separator; the two Parse methods below split
		/// this string by fixed positions, not by searching for the separator.
		/// </summary>
		public string UnifyEndUserSessionIdAndEndUserId()
		{
			return EndUserSessionId + "___" + EndUserId;
		}

		/// <summary>
		/// Assumes the session id takes exactly 36 characters followed by the 3-character
		/// separator. For example, a 36-character id joined with user "u1" gives a 41-character
		/// string; since 41 &gt; 39, this returns characters 0 to 35. A string of 39 characters or
		/// fewer returns null.
		/// </summary>
		public static string ParseEndUserSessionIdFromUnified(string endUserSessionIdAndEndUserId)
		{
			string endUserSessionId = null;
			if (endUserSessionIdAndEndUserId.Length > 39)
			{
				endUserSessionId = endUserSessionIdAndEndUserId.Substring(0, 36);
			}

			return endUserSessionId;
		}

		/// <summary>
		/// Skips the 36 id characters and the 3 separator characters, so in the 41-character
		/// example above it returns "u1". An empty user id gives exactly 39 characters and
		/// therefore null, not an empty string.
		/// </summary>
		public static string ParseEndUserIdFromUnified(string endUserSessionIdAndEndUserId)
		{
			string endUserId = null;
			if (endUserSessionIdAndEndUserId.Length > 39)
			{
				endUserId = endUserSessionIdAndEndUserId.Substring(39);
			}
			return endUserId;
		}
	}

	public static class EndUserSessionHelpers
	{
		/// <summary>
		/// Extension method used by EndUserSession.ToString; the null-conditional read makes it
		/// return null when Authentication is not set.
		/// </summary>
		public static string DomainQualifiedName(this EndUserSession session)
		{
			return session.Authentication?.DownLevelLogonName;
		}
	}

	[RequiresBackwardCompatibility()]
	[Serializable()]
	public class EstablishConnectionInfo
	{
		/// <summary>
		/// Failure result: Succeeded is false and the connection string and host name are empty
		/// strings rather than null, so callers that print or compare them do not hit null.
		/// </summary>
		public EstablishConnectionInfo(TranslatableMessage failureReason, List<MessageLogEntry> messages)
		{
			Succeeded = false;
			this.ConnectionString = "";
			this.HostNameInternalUseOnly = "";
			this.Messages = messages;
			this.FailureExplanation = failureReason;
		}

		private EstablishConnectionInfo()
		{
		}

		/// <summary>
		/// Success-path constructor; Messages starts as an empty list so that ToString and callers
		/// can add to or print it at once.
		/// </summary>
		public EstablishConnectionInfo(string connectionString, 
			string hostName, 
			string spn, 
			string newSessionId, 
			string reconnectSessionId, 
			string serverSideShareId, 
			bool usingFarm, 
			BrowserClientPreference browserPreference,
			RdpClientPreference nativePreference,
			bool succeeded)
		{
			Succeeded = succeeded;
			this.ConnectionString = connectionString;
			this.HostNameInternalUseOnly = hostName;
			this.Messages = new List<MessageLogEntry>();
			this.SPN = spn;
			this.NewSessionId = newSessionId;
			this.ReconnectToSessionId = reconnectSessionId;
			this.ServerSideSharingId = serverSideShareId;
			this.UsingFarm = usingFarm;
			this.BrowserClient = browserPreference;
			this.NativeClient = nativePreference;
		}

		public string ConnectionString { get; set; }

		public string HostNameInternalUseOnly { get; set; }



		public bool Succeeded { get; set; }
		public List<MessageLogEntry> Messages { get; set; }

		public TranslatableMessage FailureExplanation { get; set; }

		public bool SharedOnHostSide { get; set; }

		public string SPN { get; set; }

		public string ConnectionSettingsId { get; set; }

		public override string ToString()
		{
			// Messages is dereferenced here, so this relies on Messages being non-null; both
			// public constructors set it.
			return string.Format("<EstablishConnectionInfo HostName '{0}', Succeeded '{1}', ConnectionString '{2}', Messages='{3}'>",
				HostNameInternalUseOnly, Succeeded, ConnectionString, Messages.CslString());
		}

		public string NewSessionId { get; set; }
		public string ReconnectToSessionId { get; set; }
		public string ServerSideSharingId { get; set; }

		public bool UsingFarm { get; set; }
		public BrowserClientPreference BrowserClient { get; set; }
		public RdpClientPreference NativeClient { get; set; }
	}

	[RequiresBackwardCompatibility()]
	[Serializable()]
	public class EndUserSessionInitiationResult
	{
		/// <summary>
		/// Status, Succeeded, Pending, Failed, ErrorId and Message all read AOR.State with no null
		/// check, so AOR must be assigned before any of them are read.
		/// </summary>
		public AuthenticationOperationResult AOR { get; set; }

		public AuthenticationStatus Status
		{
			get { return AOR.State.Status; }
		}

		public bool Succeeded
		{
			get { return Status == AuthenticationStatus.Succeeded; }
		}

		public bool Pending
		{
			get { return Status == AuthenticationStatus.Pending; }
		}

		public bool Failed
		{
			get { return Status == AuthenticationStatus.Failed; }
		}

		public AuthenticationErrorId ErrorId
		{
			get { return AOR.State.ErrorId; }
		}

		public string Message
		{
			get { return AOR.State.ErrorText; }
		}

		public string EndUserSessionId { get; set; }

		/// <summary>
		/// Unlike the status members, this one tolerates a missing AOR or AOR.Info and returns null
		/// in that case.
		/// </summary>
		public string EndUserId
		{
			get
			{
				if (AOR == null || AOR.Info == null)
					return null;
				else
					return AOR.Info.EndUserId;
			}
		}

		public string WindowsAuthenticationSettingsId { get; set; }

		public List<ResourceItem> ResourceTree { get; set; }
		public EndUserProperties Settings { get; set; }
	}

	/// <summary>
	/// FifoSupport.ALL enables FIFO ordering for these request entries. The id property doubles as
	/// the routing key, so each request lands in the partition chosen by its own id.
	/// </summary>
	[SpaceClass(FifoSupport = FifoSupport.ALL)]
	public class EndUserSessionInitiationRequest : ProcessItem
	{
		[SpaceRouting]
		[SpaceID(AutoGenerate = false)]
		public string EndUserSessionInitiationRequestId { get; set; }

		[SpacePersist()]
		public bool PersistNever
		{
			get { return false; }
		}


		public string TenantUrl { get; set; }

		public string Mode { get; set; }
		public string LayerName { get; set; }
		public string StepName { get; set; }
		public string MultiStepId { get; set; }
		public string LanguageId { get; set; }

		//For logon
		public string[] Values { get; set; }
		public bool? PasswordIsEncrypted { get; set; }
		public AuthenticationLevel? AuthenticationLevel { get; set; }
		public bool? LoginFromIisUsingWindowsAuthentication { get; set; }

		public SessionCreationInfo CreationInfo { get; set; }

		//output only
		public EndUserSessionInitiationResult Result { get; set; }

		public bool? PasswordAboutToExpireNotSuported { get; set; }

		public UserAuthenticationMethod UserAuthentication { get; set; }
		
		
		public bool? ChangePassword { get; set; }
		public string NewPassword { get; set; }
	}

	[RequiresBackwardCompatibility(false)]
	[Serializable()]
	public class ResourceBindingResult
	{
		public List<ResourceBindingPossibility> Possibilities { get; set; }
		public int NumberHostsConsidered { get; set; }
		public int NumberHostAvailableForChecking { get; set; }
		public List<MessageLogEntry> Messages { get; set; }

		/// <summary>
		/// Both lists are created up front so ToString can count them without null checks.
		/// </summary>
		public ResourceBindingResult()
		{
			Possibilities = new List<ResourceBindingPossibility>();
			Messages = new List<MessageLogEntry>();
		}

		public override string ToString()
		{
			// Prints only the counts of Possibilities and Messages, not their contents.
			return string.Format("<ResourceBindingResult NumberHostsConsidered={0}, NumberHostAvailableForChecking={1}, Possibilities={2}, Messages={3}>",
				NumberHostsConsidered, NumberHostAvailableForChecking, Possibilities.Count(), Messages.Count());
		}
	}

	[RequiresBackwardCompatibility()]
	[Serializable()]
	public class ResourceBindingPossibility
	{
		public string RemoteHostId { get; set; }
		public string RemoteHostGroupId { get; set; }
		public ResourceCheckResult CheckResult { get; set; }
		public string EmulationServer { get; set; }
		public string LegacyServer { get; set; }
		public UserAffinityMode EffectiveAffinity { get; set; }
		public HostNotRunningMode HostAction { get; set; }
		public string RemoteHostName { get; set; }
		public int MaxSessionsForHost { get; set; }
		public bool RequiresSessionCountCheck { get; set; }
	}

	[RequiresBackwardCompatibility()]
	[Serializable()]
	[SpaceClass()]
	public class AccessNowConnectionSettings : IDeepComparable
	{
		[SpaceRouting]
		public string EndUserId { get; set; }

		[SpaceID(AutoGenerate = false)]
		public string ConnectionSettingsId { get; set; }

		[SpacePersist()]
		public bool PersistNever
		{
			get { return false; }
		}

		public string ConnectionSettings { get; set; }

		public bool? AllowMultipleUse { get; set; }

		public bool DeepCompare(object compareTo)
		{
			// The expected count of 5 covers the four compared properties plus PersistNever, which
			// is constant and so not compared. Adding a property changes the count and trips this
			// assertion until the comparison below is extended.
			DeepCompareUtils.AssertPropertyCount<AccessNowConnectionSettings>(this, 5);

			AccessNowConnectionSettings cto = compareTo as AccessNowConnectionSettings;
			return DeepCompareUtils.Result
				(
					cto != null
					&& ConnectionSettingsId == cto.ConnectionSettingsId
					&& ConnectionSettings == cto.ConnectionSettings
					&& EndUserId == cto.EndUserId
					&& AllowMultipleUse == cto.AllowMultipleUse
				);
		}
	}

	[RequiresBackwardCompatibility()]
	[Serializable()]
	[SpaceClass()]
	public class SecureBlazeFileSettings : IDeepComparable
	{
		[SpaceRouting]
		public string EndUserId { get; set; }

		public string RemoteHostId { get; set; }

		[SpaceID(AutoGenerate = false)]
		public string ConnectionSettingsId { get; set; }

		[SpacePersist()]
		public bool PersistNever
		{
			get { return false; }
		}

		public string ConnectionSettings { get; set; }

		public bool? AllowMultipleUse { get; set; }

		public bool? AllowRetrieval { get; set; }

		public bool DeepCompare(object compareTo)
		{
			// The count of 7 covers the six compared properties plus the constant PersistNever.
			DeepCompareUtils.AssertPropertyCount<SecureBlazeFileSettings>(this, 7);

			SecureBlazeFileSettings cto = compareTo as SecureBlazeFileSettings;
			return DeepCompareUtils.Result
				(
					cto != null
					&& ConnectionSettingsId == cto.ConnectionSettingsId
					&& ConnectionSettings == cto.ConnectionSettings
					&& EndUserId == cto.EndUserId
					&& AllowMultipleUse == cto.AllowMultipleUse
					&& RemoteHostId == cto.RemoteHostId
					&& AllowRetrieval == cto.AllowRetrieval
				);
		}
	}

	[RequiresBackwardCompatibility()]
	[Serializable()]
	[SpaceClass()]
	public class AccessPortalWindowsAuthenticationSettings : IDeepComparable
	{
		[SpaceID(AutoGenerate = false)]
		public string SettingId { get; set; }

		public string EndUserId { get; set; }
		public string EndUserSessionId { get; set; }

		[SpacePersist]
		public bool PersistNever
		{
			get { return false; }
		}

		public bool DeepCompare(object compareTo)
		{
			// The count of 4 is the three compared ids plus PersistNever.
			DeepCompareUtils.AssertPropertyCount<AccessPortalWindowsAuthenticationSettings>(this, 4);

			var cto = compareTo as AccessPortalWindowsAuthenticationSettings;
			return DeepCompareUtils
				.Result(
					cto != null
					&& SettingId == cto.SettingId
					&& EndUserId == cto.EndUserId
					&& EndUserSessionId == cto.EndUserSessionId
				);
		}
	}

	[RequiresBackwardCompatibility(false)]
	[Serializable()]
	[SpaceClass()]
	public class SsoSession
	{
		/// <summary>
		/// SpaceID without AutoGenerate set, so SsoSessionId must be filled by the caller.
		/// </summary>
		[SpaceID()]
		public string SsoSessionId { get; set; }

		[SpacePersist()]
		public bool PersistNever
		{
			get { return false; }
		}

		public int? NumberReadsAllowed { get; set; }

		/// <summary>
		/// Typed as object, so any state kept here is stored and read back without a compile-time
		/// type.
		/// </summary>
		public object SsoSessionState { get; set; }
	}

	[RequiresBackwardCompatibility(false)]
	[Serializable()]
	[SpaceClass()]
	public class UsedSsoToken
	{
		/// <summary>
		/// The token id is the whole content; the presence of an entry with a given TokenId is the
		/// only information the type carries.
		/// </summary>
		[SpaceID(AutoGenerate = false)]
		public string TokenId { get; set; }

		[SpacePersist()]
		public bool PersistNever
		{
			get { return false; }
		}
	}

	public class CloudConnectSystemProperty : IDeepComparable
	{
		public virtual string PropertyName { get; set; }
		public virtual string PropertyValue { get; set; }

		#region IDeepComparable Members

		/// <summary>
		/// The reference-equality check comes before the type check, so comparing an instance with
		/// itself returns true without going through DeepCompareUtils.Result.
		/// </summary>
		public virtual bool DeepCompare(object compareTo)
		{
			DeepCompareUtils.AssertPropertyCount<CloudConnectSystemProperty>(this, 2);
			var cto = compareTo as CloudConnectSystemProperty;
			if (this == compareTo) return true;
			if (cto == null) return DeepCompareUtils.Result(false);

			return DeepCompareUtils.Result(
				PropertyName == cto.PropertyName &&
				PropertyValue == cto.PropertyValue);
		}

		#endregion
	}


	[RequiresBackwardCompatibility()]
	[Serializable()]
	public class WebServerFolder : IDeepComparable
	{
		public string Name { get; set; }
		public string DefaultPage { get; set; }
		public bool AllowAccess { get; set; }

		public WebServerFolder()
		{
			// Name and DefaultPage start as empty strings, so Render never writes null text for a
			// newly created folder.
			this.Name = this.DefaultPage = "";
		}

		public bool DeepCompare(object compareTo)
		{
			DeepCompareUtils.AssertPropertyCount<WebServerFolder>(this, 3);
			if (compareTo == this) return true;
			var cto = compareTo as WebServerFolder;
			if (cto == null) return DeepCompareUtils.Result(false);

			return DeepCompareUtils.Result(
				Name == cto.Name &&
				DefaultPage == cto.DefaultPage &&
				AllowAccess == cto.AllowAccess);
		}
	}

	[RequiresBackwardCompatibility()]
	[Serializable()]
	public class WebServerFolderTypeInfo : SimpleTypeInfo<WebServerFolder>
	{
		WebServerFolderTypeInfo()
			: base(null, null)
		{
		}

		//
		// Public values:
		//

		public static PropertySetTypeInfo CustomType = new WebServerFolderTypeInfo();
		/// <summary>
		/// List form of the folder type; list items are joined with ";", while the fields inside
		/// each item use "," (see Render), so the two separators do not collide.
		/// </summary>
		public static PropertySetTypeInfo CustomTypeList = new ListTypeInfo<WebServerFolder>("list(WebServerFolder)",
																						 "List<WebServerFolder>",
																						 CustomType,
																						 ";");


		///// Converting values

		public override object Parse(string value)
		{
			// Appending three commas guarantees at least four elements, so arr[2] never goes out
			// of range. For example, "docs" becomes "docs,,," and splits into ["docs","","",""],
			// giving an empty DefaultPage and AllowAccess false. A full value
			// "docs,index.html,True" gives AllowAccess true.
			var arr = (value + ",,,").Split(','); // We put sentinels to ensure we get an array of 4
			// The match is exact and case-sensitive; it accepts the "True" that Render writes
			// through bool.ToString, and anything else, including "true", yields false.
			return new WebServerFolder { Name = arr[0], DefaultPage = arr[1], AllowAccess = arr[2] == "True" };
		}

		public override string Render(object value)
		{
			var v = value as WebServerFolder;
			// Writes "Name,DefaultPage,AllowAccess" in the same order Parse reads them back.
			return string.Format("{0},{1},{2}", v.Name, v.DefaultPage, v.AllowAccess);
		}

		public override object DeepCopy(object val)
		{
			// Deep copies go through serialization; the class is marked Serializable for that.
			return base.DeepCopyWithSerialization(val);
		}
	}

	[RequiresBackwardCompatibility()]
	[Serializable()]
	public class TraceLevelTypeInfo : SimpleTypeInfo<TraceLevel>
	{
		TraceLevelTypeInfo()
			: base(null, null)
		{
		}

		//
		// Public values:
		//

		public static PropertySetTypeInfo CustomType = new TraceLevelTypeInfo();

		///// Converting values

		public override object Parse(string value)
		{
			TraceLevel ret = TraceLevel.Info;
			// ToLower makes matching case-insensitive, so "WARN" and "Warn" both give
			// TraceLevel.Warn.
			switch (value.ToLower())
			{
				case "off":
					return TraceLevel.Off;
				case "fatal":
					return TraceLevel.Fatal;
				case "error":
					return TraceLevel.Error;
				case "warn":
					return TraceLevel.Warn;
				case "debug":
					return TraceLevel.Debug;
				case "verbose":
					return TraceLevel.Verbose;
				case "info":
					return TraceLevel.Info;
				// Any unrecognised text, such as "trace", falls back to Info instead of failing.
				default:
					return ret;
			}
		}

		public override string Render(object value)
		{
			// Produces the capitalised names that Parse accepts back. Info and any value not
			// listed share the default "Info", which Parse then returns as TraceLevel.Info.
			switch ((TraceLevel)value)
			{
				case TraceLevel.Off:
					return "Off";
				case TraceLevel.Fatal:
					return "Fatal";
				case TraceLevel.Error:
					return "Error";
				case TraceLevel.Warn:
					return "Warn";
				case TraceLevel.Debug:
					return "Debug";
				case TraceLevel.Verbose:
					return "Verbose";
				default:
					return "Info";
			}
		}

		public override object DeepCopy(object val)
		{
			return base.DeepCopyWithSerialization(val);
		}
	}

	[RequiresBackwardCompatibility()]
	[Serializable()]
	public class UrlServicePointsFilter : IDeepComparable
	{
		/// <summary>
		/// The setter is private and the constructor creates the list, so callers add filters to
		/// this one list rather than replace it.
		/// </summary>
		public List<UrlFilter> UrlFilters { get; private set; }

		public UrlServicePointsFilter()
		{
			UrlFilters = new List<UrlFilter>();
		}

		public bool DeepCompare(object compareTo)
		{
			// The single counted property is UrlFilters, and the list is compared element by
			// element through DeepCompareUtils.DeepCompare.
			DeepCompareUtils.AssertPropertyCount<UrlServicePointsFilter>(this, 1);
			var cto = compareTo as UrlServicePointsFilter;
			return DeepCompareUtils.Result(
				this == compareTo ||
				cto != null && DeepCompareUtils.Result(DeepCompareUtils.DeepCompare(UrlFilters, cto.UrlFilters)));
		}
	}

	[RequiresBackwardCompatibility()]
	[Serializable()]
	public class UrlFilter : IDeepComparable
	{
		public string UrlPathRegExp { get; set; }
		public List<Uri> UrlServicePoints { get; set; }
		public string UrlServicePointsStr { get; set; }

		public UrlFilter()
		{
		}

		public bool DeepCompare(object compareTo)
		{
			// The comparison covers the path pattern and the Uri list; UrlServicePointsStr is
			// counted among the 3 properties but is not compared.
			DeepCompareUtils.AssertPropertyCount<UrlFilter>(this, 3);
			var cto = compareTo as UrlFilter;
			return
				DeepCompareUtils.Result(
					this == compareTo ||
					(cto != null
					 && UrlPathRegExp == cto.UrlPathRegExp
					 &&
					 DeepCompareUtils.DeepCompare(UrlServicePoints,
												  cto.UrlServicePoints)));
		}
	}
}
