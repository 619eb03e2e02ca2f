using System;

namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// What the grid gives back when a standalone server registers: its id and the instance number.
    /// </summary>
    [Serializable]
    [RequiresBackwardCompatibility]
    public class StandaloneServerId
    {
        public string ServerId { get; set; }
        public long? InstanceId { get; set; }

        public override string ToString()
        {
            return string.Format("<StandaloneServerId {0}, InstanceId {1}>", ServerId, InstanceId);
        }
    }
}
