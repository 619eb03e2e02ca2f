using System.Collections.Generic;

namespace Lorsalia.Utilities.Generic
{
    public partial class TerminalServerInfoWindows
    {
        /// <summary>
        /// Every session the server lists, by id; a session that cannot be queried is left out.
        /// </summary>
        public Dictionary<int, RdpSessionInfo> GetSessions()
        {
            var res = new Dictionary<int, RdpSessionInfo>();
            foreach (var s in WtsUtils.EnumerateSessions(m_serverHandle))
            {
                var info = GetSession(s.SessionId);
                if (info != null)
                {
                    res[s.SessionId] = info;
                }
            }
            return res;
        }

    }
}
