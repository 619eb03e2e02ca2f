/*
 * Returns the remote host and tenant identifiers from a remote host registration, as strings.
 */
using Lorsalia.Utilities.Generic;
using System;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [Serializable]
    [RequiresBackwardCompatibility]
    [CppJsonQt]
    public class RegisterRemoteHost75Response
    {
        public String RemoteHostId { get; set; }

        public String TenantId { get; set; }
    }
}
