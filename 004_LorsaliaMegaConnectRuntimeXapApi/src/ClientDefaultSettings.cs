/*
 * Serializable, backward-compatible set of client defaults: language and keyboard locale, OAuth
 * and SAML single sign-on endpoints, claims and credentials, connect login identifiers,
 * saved-password permission, portal exit notification and two integer timeouts. It has only
 * auto-properties, so each value starts at its type default: null strings, false, zero.
 */
using System;
using Lorsalia.Utilities.Generic;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [Serializable]
    [RequiresBackwardCompatibility]
    public class ClientDefaultSettings
    {
        public string LanguageId { get; set; }
        public string KeyboardLocale { get; set; }

        public string SsoOAuthEndpoint { get; set; }

        public string SsoOAuthUsernameClaim { get; set; }

        public string SsoOAuthClientId { get; set; }

        public string SsoSAMLEndpoint { get; set; }

        public string SsoSAMLMetadata { get; set; }

        public string SsoSAMLUsernameClaim { get; set; }

        public string SsoSAMLDecryptCertificate { get; set; }

        public string SsoOAuthClientSecret { get; set; }

        public string ConnectLoginSPN { get; set; }

        public string ConnectLoginId { get; set; }

        public bool AllowSavedPasswords { get; set; }

        public PortalClientExitNotification PortalNotification { get; set; }

        public int NativeClientLaunchTimeoutSec { get; set; }

        public int PortalClientAppLockoutSec { get; set; }
    }
}
