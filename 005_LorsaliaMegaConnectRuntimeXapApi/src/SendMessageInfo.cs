/*
 * Holds a message's title, text and timeout in seconds, written into RemoteSessionOperationInfo's
 * XML.
 */
using System;
using Lorsalia.Utilities.Generic;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [Serializable]
    [RequiresBackwardCompatibility]
    [CppJsonQt]
    public class SendMessageInfo
    {
        public string Title { get; set; }

        public string Message { get; set; }

        public int TimeoutSeconds { get; set; }
    }
}
