/*
 * Serializable holder for an admin session id and an AuthenticationErrorId. ToString prints both,
 * and a null id shows as empty quotes.
 */
using Lorsalia.Utilities.Generic;
using System;
using Lorsalia.CloudConnect.Utilities;
using NHibernate.Util;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [Serializable]
    [RequiresBackwardCompatibility]
    public class CreateAdminSessionResponse
    {
        public string AdminSessionId { get; set; }
        public AuthenticationErrorId ErrorId { get; set; }

        public override string ToString() => $"<{nameof(CreateAdminSessionResponse)} {nameof(AdminSessionId)}='{AdminSessionId}', {nameof(ErrorId)}='{ErrorId}'>";
    }
}
