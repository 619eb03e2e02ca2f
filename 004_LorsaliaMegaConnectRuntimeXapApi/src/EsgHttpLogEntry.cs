/*
 * Audit log entry that describes one HTTP request handled by the ESG service. It holds the timings
 * of the internal and external web-server stages, the request and response details, any error and
 * the server id. The long constructor fills each field and, through the base class, tags the entry
 * with Audit priority and the "ESG Service" source. DeepCompare checks every field declared here
 * and then defers to the base class.
 */
using System;
using GigaSpaces.Core.Metadata;
using Lorsalia.Utilities.Generic;
using GigaSpaces.XAP.Space.Metadata;
using Lorsalia.CloudConnect.Utilities;
using GigaSpaces.XAP.Space;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
	[Serializable]
    [RequiresBackwardCompatibility]
	public class EsgHttpLogEntry : LogMessageInitial
	{
		/// <summary>
		/// Leaves every field at its default, and the base class is constructed without being
		/// passed a priority or source.
		/// </summary>
		public EsgHttpLogEntry()
		{
		}

		/// <summary>
		/// Timings, sizes and status codes arrive as strings and are stored unchanged, so no
		/// parsing or range check happens here. XForwardedFor has no parameter and stays null until
		/// it is set through its property.
		/// </summary>
		public EsgHttpLogEntry(DateTime startTime, 
			                   DateTime endTime, 
							   string elapsedTimeMs, 
							   string clientAddress, 
							   string esgAddress, 
							   string requestMethod, 
							   string requestPath, 
							   string requestQuery,
							   string requestUrlCategory,
							   string requestUserAgent,
							   string requestContentLength, 
							   string requestPipelined, 
							   string responseStatusCode, 
							   string responseStatusCodeStr, 
							   string responseStatusDescription, 
							   string responseContentLength, 
							   string internalWebServerUploadRequestTotalTimeMs, 
							   string internalWebServerDownloadResponseTotalTimeMs, 
							   string externalWebServerServicePoint, 
							   string externalWebServerGetRequestStreamTotalTimeMs, 
							   string externalWebServerUploadRequestTotalTimeMs, 
							   string externalWebServerGetResponseTotalTimeMs, 
							   string externalWebServerGetResponseStreamTotalTimeMs, 
							   string externalWebServerDownloadResponseTotalTimeMs, 
							   string errorMessage,
							   string serverId)
			: base(PriorityLevel.Audit, "ESG Service")
		{
			this.StartTime = startTime;
			this.EndTime = endTime;
			this.ElapsedTimeMs = elapsedTimeMs;
			this.ClientAddress = clientAddress;
			this.EsgAddress = esgAddress;
			this.RequestMethod = requestMethod;
			this.RequestPath = requestPath;
			this.RequestQuery = requestQuery;
			this.RequestUrlCategory = requestUrlCategory;
			this.RequestUserAgent = requestUserAgent;
			this.RequestContentLength = requestContentLength;
			this.RequestPipelined = requestPipelined;
			this.ResponseStatusCode = responseStatusCode;
			this.ResponseStatusCodeStr = responseStatusCodeStr;
			this.ResponseStatusDescription = responseStatusDescription;
			this.ResponseContentLength = responseContentLength;
			this.InternalWebServerUploadRequestTotalTimeMs = internalWebServerUploadRequestTotalTimeMs;
			this.InternalWebServerDownloadResponseTotalTimeMs = internalWebServerDownloadResponseTotalTimeMs;
			this.ExternalWebServerServicePoint = externalWebServerServicePoint;
			this.ExternalWebServerGetRequestStreamTotalTimeMs = externalWebServerGetRequestStreamTotalTimeMs;
			this.ExternalWebServerUploadRequestTotalTimeMs = externalWebServerUploadRequestTotalTimeMs;
			this.ExternalWebServerGetResponseTotalTimeMs = externalWebServerGetResponseTotalTimeMs;
			this.ExternalWebServerGetResponseStreamTotalTimeMs = externalWebServerGetResponseStreamTotalTimeMs;
			this.ExternalWebServerDownloadResponseTotalTimeMs = externalWebServerDownloadResponseTotalTimeMs;
			this.ErrorMessage = errorMessage;
			// The server id is the last argument and is stored in StandaloneServerId, which
			// DeepCompare also checks.
			this.StandaloneServerId = serverId;
		}


		/// <summary>
		/// StartTime and EndTime are compared exactly in DeepCompare. ElapsedTimeMs is kept
		/// separately as text and is not derived from them here.
		/// </summary>
		public virtual DateTime StartTime { get; set; }

		public virtual DateTime EndTime { get; set; }

		public virtual string ElapsedTimeMs { get; set; }

		public virtual string ClientAddress { get; set; }

		public virtual string EsgAddress { get; set; }

        /// <summary>
        /// This is the only property the long constructor does not fill, so callers that need it
        /// must set it after construction.
        /// </summary>
        public virtual string XForwardedFor { get; set; }

		public virtual string RequestMethod { get; set; }

		public virtual string RequestPath { get; set; }

		public virtual string RequestQuery { get; set; }

		public virtual string RequestUrlCategory { get; set; }

		public virtual string RequestUserAgent { get; set; }

		public virtual string RequestContentLength { get; set; }

		public virtual string RequestPipelined { get; set; }

		/// <summary>
		/// ResponseStatusCode and ResponseStatusCodeStr are separate strings, and nothing here
		/// keeps them consistent with each other.
		/// </summary>
		public virtual string ResponseStatusCode { get; set; }

		public virtual string ResponseStatusCodeStr { get; set; }

		public virtual string ResponseStatusDescription { get; set; }

		public virtual string ResponseContentLength { get; set; }

		/// <summary>
		/// The internal and external web-server timings are independent fields, one per stage named
		/// in the property. None of them is summed or checked against ElapsedTimeMs.
		/// </summary>
		public virtual string InternalWebServerUploadRequestTotalTimeMs { get; set; }

		public virtual string InternalWebServerDownloadResponseTotalTimeMs { get; set; }

		public virtual string ExternalWebServerServicePoint { get; set; }

		public virtual string ExternalWebServerGetRequestStreamTotalTimeMs { get; set; }

		public virtual string ExternalWebServerUploadRequestTotalTimeMs { get; set; }

		public virtual string ExternalWebServerGetResponseTotalTimeMs { get; set; }

		public virtual string ExternalWebServerGetResponseStreamTotalTimeMs { get; set; }

		public virtual string ExternalWebServerDownloadResponseTotalTimeMs { get; set; }

		public virtual string ErrorMessage { get; set; }

		public virtual string StandaloneServerId { get; set; }




		/// <summary>Returns a string representation of the object.</summary>
		/// <returns>A string representation of the object.</returns>
		public override string ToString()
		{
			// Shows only EventId, so two entries with the same id print alike whatever their other
			// fields hold.
			return String.Format("<EsgHttpLogEntry EventId {0}", EventId);
		}

        public override bool DeepCompare(object _compareTo)
        {
            // The 27 counts the properties declared in this class, from StartTime to
            // StandaloneServerId, including XForwardedFor. Adding or removing one without changing
            // this number trips the assertion.
            DeepCompareUtils.AssertPropertyCount<EsgHttpLogEntry>(this, CcLoggingBase.CcLoggingBaseMembers + 27);
            EsgHttpLogEntry compareTo = _compareTo as EsgHttpLogEntry;
            // A same-reference match returns true directly, without going through
            // DeepCompareUtils.Result as the other outcomes do.
            if (this == _compareTo)
            {
                return true;
            }
            // A null argument, or an object that is not an EsgHttpLogEntry, fails the comparison.
            if (compareTo == null)
            {
                return DeepCompareUtils.Result(false);
            }
            // All 27 fields must be equal, with ordinal string comparison. The base comparison
            // runs last and only if these all match, because && stops at the first mismatch.
            return DeepCompareUtils.Result(
                StartTime == compareTo.StartTime &&
                EndTime == compareTo.EndTime &&
                ElapsedTimeMs == compareTo.ElapsedTimeMs &&
                ClientAddress == compareTo.ClientAddress &&
                XForwardedFor == compareTo.XForwardedFor &&
                EsgAddress == compareTo.EsgAddress &&
                RequestMethod == compareTo.RequestMethod &&
                RequestPath == compareTo.RequestPath &&
                RequestQuery == compareTo.RequestQuery &&
                RequestUrlCategory == compareTo.RequestUrlCategory &&
                RequestUserAgent == compareTo.RequestUserAgent &&
                RequestContentLength == compareTo.RequestContentLength &&
                RequestPipelined == compareTo.RequestPipelined &&
                ResponseStatusCode == compareTo.ResponseStatusCode &&
                ResponseStatusCodeStr == compareTo.ResponseStatusCodeStr &&
                ResponseStatusDescription == compareTo.ResponseStatusDescription &&
                ResponseContentLength == compareTo.ResponseContentLength &&
                InternalWebServerUploadRequestTotalTimeMs == compareTo.InternalWebServerUploadRequestTotalTimeMs &&
                InternalWebServerDownloadResponseTotalTimeMs == compareTo.InternalWebServerDownloadResponseTotalTimeMs &&
                ExternalWebServerServicePoint == compareTo.ExternalWebServerServicePoint &&
                ExternalWebServerGetRequestStreamTotalTimeMs == compareTo.ExternalWebServerGetRequestStreamTotalTimeMs &&
                ExternalWebServerUploadRequestTotalTimeMs == compareTo.ExternalWebServerUploadRequestTotalTimeMs &&
                ExternalWebServerGetResponseTotalTimeMs == compareTo.ExternalWebServerGetResponseTotalTimeMs &&
                ExternalWebServerGetResponseStreamTotalTimeMs == compareTo.ExternalWebServerGetResponseStreamTotalTimeMs &&
                ExternalWebServerDownloadResponseTotalTimeMs == compareTo.ExternalWebServerDownloadResponseTotalTimeMs &&
                ErrorMessage == compareTo.ErrorMessage &&
                StandaloneServerId == compareTo.StandaloneServerId &&
                base.DeepCompare(compareTo)
                );
        }
	}
}
