/*
 * Wraps ResourceCheckResult items as the reply counterpart of ResourcesToCheck. It starts with an
 * empty list so results can be added at once.
 */
using System;
using System.Collections.Generic;
using Lorsalia.Utilities.Generic;

namespace  Lorsalia.MegaConnect.Runtime.XapApi
{
    /// <summary>
    /// List of resources to check (user friendly names)
    /// </summary>
    [Serializable]
    [RequiresBackwardCompatibility(isCppAlso: true)]
    [CppJsonQt]
    public class ResourcesToCheckReply
    {
        public List<ResourceCheckResult> AvailableResources { get; set; }
        public ResourcesToCheckReply()
        {
            AvailableResources = new List<ResourceCheckResult>();
        }
    }
}
