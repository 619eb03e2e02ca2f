/*
 * Serializable pair of strings describing an ESG session, its type and its underlying protocols;
 * both are null until set.
 */
using System;
using Lorsalia.Utilities.Generic;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [Serializable]
    [RequiresBackwardCompatibility]
    public class EsgSessionInfo
    {
        public string SessionType { get; set; }

        public string UnderlyingProtocols { get; set; }
    }
}
