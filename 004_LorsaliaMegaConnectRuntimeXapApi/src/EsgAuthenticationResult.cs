/*
 * Serializable result of an ESG authentication. It holds a reconnect token, ESG and remote session
 * ids, a server token, the target host and access server host with nullable ports, and end-user
 * identifiers. All properties start as null.
 */
using System;
using Lorsalia.Utilities.Generic;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [Serializable]
    [RequiresBackwardCompatibility]
    public class EsgAuthenticationResult
    {
        public String ReconnectAndRedirectToken { get; set; }

        public String EsgRemoteSessionId { get; set; }

        public String ServerToken { get; set; }

        public String Host { get; set; }

        public int? Port { get; set; }

        public String AccessServerHost { get; set; }

        public int? AccessServerPort { get; set; }

        public string EndUserId { get; set; }
        public string EndUserSessionId { get; set; }
        public string RemoteSessionId { get; set; }
    }

    
}
