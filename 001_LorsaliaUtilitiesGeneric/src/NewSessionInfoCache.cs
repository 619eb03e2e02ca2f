/*
 * Holds one session's user, process id, GridCCID, connect time and session change events; only
 * code in the same assembly can set them.
 */
using System;

namespace Lorsalia.Utilities.Generic
{
    class NewSessionInfoCache
    {
        public string User { get; internal set; }
        public int Pid { get; internal set; }
        public int GridCCID { get; internal set; }
        public DateTime ConnectTime { get; internal set; }
        public SessionChangeEvents SessionChangeEvents { get; internal set; }
    }
}
