/*
 * Groups the user, session, host, server, tenant and instance identifiers that
 * MessageLogEntry.DoCreate copies onto each entry. LogModule is used only as the module when the
 * caller gives none.
 */
using Lorsalia.Utilities.Generic;

namespace  Lorsalia.MegaConnect.Runtime.XapApi
{
	[CppJsonQt]
    public class LogMessageContext
	{
        public string EndUserId { get; set; }
        public string EndUserSessionId { get; set; }
        public string RemoteSessionId { get; set; }
        public string RemoteHostId { get; set; }
        public string StandaloneServerId { get; set; }
        public string AdminSessionId { get; set; }
        public string Submodule { get; set; }
        public string InstanceId { get; set; }

        public string TenantId { get; set; }
        public string LogModule { get; set; }
    }
}                             
