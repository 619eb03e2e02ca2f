/*
 * Records one ESG session as a Verbose log message from the "ESG Service" source. It holds the
 * session's start and end times, elapsed milliseconds, session id and type, protocols, purpose,
 * who ended the session and why, and the client, host and final addresses with user and server
 * identities. The full constructor fills every property except XForwardedFor, which is set only
 * through its property; the parameterless constructor leaves every property at its default.
 * DeepCompare checks field-by-field equality and guards against a property being added without
 * being compared.
 */
using System;

using Lorsalia.Utilities.Generic;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
	[Serializable]
	[RequiresBackwardCompatibility]
	public class EsgSessionLogEntry : LogMessageInitial
	{
		public EsgSessionLogEntry() {}

		/// <summary>
		/// serverId is stored as StandaloneServerId; every other parameter goes to the property
		/// with the matching name.
		/// </summary>
		public EsgSessionLogEntry(
			DateTime startTime,
			DateTime endTime,
			double elapsedTimeMs,
			string esgSessionId,
			string esgSessionType,
			string underlyingProtocols,
			string purpose,
			string terminatedBy,
			string terminationReason,
			string clientAddress,
			string hostAddress,
			string finalAddress,
			string remoteUserName,
			string clientDescription,
			string serverId,
			string endUserId,
			string endUserSessionId)
			: base(PriorityLevel.Verbose, "ESG Service")
		{
			StartTime = startTime;
			EndTime = endTime;
			ElapsedTimeMs = elapsedTimeMs;
			EsgSessionId = esgSessionId;
			EsgSessionType = esgSessionType;
			UnderlyingProtocols = underlyingProtocols;
			Purpose = purpose;
			TerminatedBy = terminatedBy;
			TerminationReason = terminationReason;
			ClientAddress = clientAddress;
			HostAddress = hostAddress;
			FinalAddress = finalAddress;
			RemoteUserName = remoteUserName;
			ClientDescription = clientDescription;
			StandaloneServerId = serverId;
			EndUserId = endUserId;
			EndUserSessionId = endUserSessionId;
		}

		public virtual DateTime StartTime { get; set; }
		public virtual DateTime EndTime { get; set; }
		public virtual double ElapsedTimeMs { get; set; }
		public virtual string EsgSessionId { get; set; }
		public virtual string EsgSessionType { get; set; }
		public virtual string UnderlyingProtocols { get; set; }

		public virtual string Purpose { get; set; }
		public virtual string TerminatedBy { get; set; }
		public virtual string TerminationReason { get; set; }
		public virtual string ClientAddress { get; set; }
		public virtual string XForwardedFor { get; set; }
		public virtual string HostAddress { get; set; }
		public virtual string FinalAddress { get; set; }
		public virtual string RemoteUserName { get; set; }
		public virtual string ClientDescription { get; set; }

		public virtual string StandaloneServerId { get; set; }
		public virtual string EndUserId { get; set; }
		public virtual string EndUserSessionId { get; set; }


		public override string ToString() {
			return String.Format("<EsgSessionLogEntry EventId {0}, EsgSessionId {1}", EventId, EsgSessionId);
		}

		/// <summary>
		/// The assertion pins the property count at the base members plus the 18 declared here.
		/// Adding a property means raising 18 and adding a comparison below. The assertion runs
		/// before the reference check, so even comparing an entry with itself verifies the count.
		/// </summary>
		public override bool DeepCompare(object compareTo) {
			DeepCompareUtils.AssertPropertyCount<EsgSessionLogEntry>(this, CcLoggingBase.CcLoggingBaseMembers + 18);

			EsgSessionLogEntry eq = compareTo as EsgSessionLogEntry;

			// The same reference is equal without comparing fields. A null or
			// non-EsgSessionLogEntry argument leaves eq null, which yields false.
			if (this == compareTo)
				return true;

			if (eq == null)
				return DeepCompareUtils.Result(false);

			// Strings compare by value, and DateTime compares by ticks alone, ignoring Kind.
			// ElapsedTimeMs uses double equality, so two distinct entries that both hold NaN
			// compare unequal. Inherited fields are checked last through base.DeepCompare.
			return DeepCompareUtils.Result(
				StartTime == eq.StartTime
				&& EndTime == eq.EndTime
				&& ElapsedTimeMs == eq.ElapsedTimeMs
				&& EsgSessionId == eq.EsgSessionId
				&& EsgSessionType == eq.EsgSessionType
				&& UnderlyingProtocols == eq.UnderlyingProtocols
				&& Purpose == eq.Purpose
				&& TerminatedBy == eq.TerminatedBy
				&& TerminationReason == eq.TerminationReason
				&& ClientAddress == eq.ClientAddress
				&& XForwardedFor == eq.XForwardedFor
				&& HostAddress == eq.HostAddress
				&& FinalAddress == eq.FinalAddress
				&& RemoteUserName == eq.RemoteUserName
				&& ClientDescription == eq.ClientDescription
				&& StandaloneServerId == eq.StandaloneServerId
				&& EndUserId == eq.EndUserId
				&& EndUserSessionId == eq.EndUserSessionId
				&& base.DeepCompare(eq)
			);
		}
	}
}
