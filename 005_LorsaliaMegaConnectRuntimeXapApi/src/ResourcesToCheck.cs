/*
 * Wraps a list of ResourceCheckRequest items; the constructor creates an empty list so callers can
 * add without a null check.
 */
using System;
using System.Collections.Generic;
using Lorsalia.Utilities.Generic;

namespace  Lorsalia.MegaConnect.Runtime.XapApi
{
    [Serializable]
    [RequiresBackwardCompatibility(isCppAlso: true)]
    [CppJsonQt]
    public class ResourcesToCheck
    {
        public List<ResourceCheckRequest> ResourcesOfInterest { get; set; }
        public ResourcesToCheck()
        {
            ResourcesOfInterest = new List<ResourceCheckRequest>();
        }
    }
}
