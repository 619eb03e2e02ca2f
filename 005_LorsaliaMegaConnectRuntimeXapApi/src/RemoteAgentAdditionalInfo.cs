/*
 * Carries one extra detail for a remote agent: the host it monitors, as a string.
 */
using System;
using Lorsalia.Utilities.Generic;

namespace  Lorsalia.MegaConnect.Runtime.XapApi
{
	[Serializable]
    [RequiresBackwardCompatibility(isCppAlso: true)]
    public class RemoteAgentAdditionalInfo
    {
        public String MonitoredHost { get; set; }
    }
}
