/*
 * Space object that records system-wide runtime status (start time, status, mode and exception
 * generators) under a caller-supplied ConfigName id, such as STD_STATUS_NAME.
 */
using System;
using GigaSpaces.Core.Metadata;
using System.Collections.Generic;
using Lorsalia.Utilities.Generic;
using Lorsalia.CloudConnect.Utilities;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [Serializable]
    [RequiresBackwardCompatibility]
    [SpaceClass]
    public class CloudConnectSystemStatus
    {
        public static readonly string STD_STATUS_NAME = "std_status";

        [SpaceID(AutoGenerate = false)]
        public virtual string ConfigName { get; set; }

        [SpaceRouting]
        public int? Routing { get { return 0; } }

        [SpacePersist]
        public virtual bool PersistNever { get { return false; } }

        public List<ExceptionGenerator> ExceptionGenerators { get; set; }

        public DateTime? SystemStartTime { get; set; }

        public CcSystemStatus SystemStatus { get; set; }

        public CcSystemMode? SystemMode { get; set; }
    }
}
