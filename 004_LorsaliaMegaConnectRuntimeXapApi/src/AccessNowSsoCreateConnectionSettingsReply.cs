/*
 * Serializable reply describing the outcome of creating single sign-on connection settings: a
 * success flag, the new settings id, application name and SPN, a failure reason, a remote session
 * id, and client preferences.
 */
using System;
using Lorsalia.Utilities.Generic;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [Serializable]
    [RequiresBackwardCompatibility(false)]
    public class AccessNowSsoCreateConnectionSettingsReply
    {
        public bool Succeeded { get; set; }
        public String ConnectionSettingsId { get; set; }
        public String ApplicationName { get; set; }
        public String SPN { get; set; }

        public TranslatableMessage FailureReason { get; set; }
        public String RemoteSessionId { get; set; }

        public bool UsingFarm { get; set; }
        public RdpClientPreference NativePreference { get; set; }
        public BrowserClientPreference BrowserClient { get; set; }
    }
}
