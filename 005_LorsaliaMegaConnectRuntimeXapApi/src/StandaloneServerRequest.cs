/*
 * Represents a request for a standalone server stored in a GigaSpaces space with FIFO ordering,
 * keyed by a caller-assigned RequestId and routed by ServerId. Request and reply bodies are
 * untyped objects, so both sides must agree on the concrete types.
 */
using System;
using GigaSpaces.Core.Metadata;
using Lorsalia.Utilities.Generic;

namespace  Lorsalia.MegaConnect.Runtime.XapApi
{
    [Serializable]
    [SpaceClass(FifoSupport = FifoSupport.ALL)]
    [RequiresBackwardCompatibility]
    public class StandaloneServerRequest
    {
        /// <summary>
        /// Sixty minutes, i.e. 3,600,000 ms, like the other request timeouts.
        /// </summary>
        public static int StandaloneServerRequestTimeoutMs = (int)TimeSpan.FromMinutes(60).TotalMilliseconds;

        [SpaceID(AutoGenerate = false)]
        public String RequestId
        {
            get;
            set;
        }

        [SpaceRouting]
        public String ServerId
        {
            get;
            set;
        }

        public long? InstanceId
        {
            get;
            set;
        }

        /// <summary>
        /// Always false, marked as the persist indicator.
        /// </summary>
        [SpacePersist]
        public bool PersistNever
        {
            get
            {
                return false;
            }
        }

        public StandaloneServerRequestType? RequestType
        {
            get;
            set;
        }

        public bool? Processed
        {
            get;
            set;
        }

        public object RequestObject
        {
            get;
            set;
        }

        public object ReplyObject
        {
            get;
            set;
        }

        //denotes whether reply is expected on that message
        public bool? ReplyExpected
        {
            get;
            set;
        }

        
        public long? ReplyLease
        {
            get;
            set;
        }

    }
}
