/*
 * Represents a request for a remote host stored in a GigaSpaces space, with FIFO ordering, a
 * caller-chosen ID and routing by ServerId. The request body travels as a string or as browse
 * parameters, and each reply field holds one expected reply type.
 */
using System;
using System.Collections.Generic;
using GigaSpaces.Core.Metadata;
using Lorsalia.Utilities.Generic;

namespace  Lorsalia.MegaConnect.Runtime.XapApi
{
	[Serializable]
	[SpaceClass(FifoSupport = FifoSupport.ALL)]
    [RequiresBackwardCompatibility]
    public class RemoteHostRequest
	{
        /// <summary>
        /// Sixty minutes, i.e. 3,600,000 ms; static and writable, so a change affects every
        /// request.
        /// </summary>
        public static int RemoteHostRequestTimeoutMs = (int)TimeSpan.FromMinutes(60).TotalMilliseconds;

        [SpaceID(AutoGenerate = false)]
        public String RequestId { get; set; }

        /// <summary>
        /// Entries with the same ServerId are routed to the same partition.
        /// </summary>
        [SpaceRouting]
        public String ServerId { get; set; }

        /// <summary>
        /// Read-only, always false, and marked as the persist indicator.
        /// </summary>
        [SpacePersist]
        public bool PersistNever { get { return false; } }

        public RemoteHostRequestType? RequestType { get; set; }

        public bool? Processed { get; set; }

        public String RequestObjectString { get; set; }

        public BrowsingInfoParameters RequestObjectBrowsingInfoParameters { get; set; }

        public SortedList<String, BrowsingApplication> ReplyObjectBrowsingFolder { get; set; }

        //Expected Reply: ApplicationInfo
        public ApplicationInfo ReplyObjectApplicationInfo { get; set; }

        //Expected Reply: ApplicationSharingOnHostInfo
        public ApplicationSharingOnHostInfo ReplyObjectApplicationSharingOnHost { get; set; }

        //Expected Reply: XML
        public String ReplyString { get; set; }

        //denotes whether reply is expected on that message
        public bool? ReplyExpected { get; set; }
        //GigaSpaces lease set by client or server
        public long? ReplyLease { get; set; }
	}
}
