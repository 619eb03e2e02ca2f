/*
 * Reports a checked resource: its definition ID, absolute path, executable path and remote desktop
 * flag.
 */
using System;
using Lorsalia.Utilities.Generic;

namespace  Lorsalia.MegaConnect.Runtime.XapApi
{
    [Serializable]
    [RequiresBackwardCompatibility]
    [CppJsonQt]    
    public class ResourceCheckResult
    {
        public string ResourceDefinitionId { get; set; }
        public string ResourceAbsolutePath { get; set; }
        public string ExeFilePath { get; set; }
        public bool IsRemoteDesktop { get; set; }
        public override string ToString()
        {
            // Quotes every value, so a null path shows as '' and the flag as 'True' or 'False'.
            return string.Format("<ResourceCheckResult ResourceDefinitionId='{0}', ResourceAbsolutePath='{1}', ExeFilePath='{2}', IsRemoteDesktop='{3}'>", ResourceDefinitionId, ResourceAbsolutePath, ExeFilePath, IsRemoteDesktop);
        }
    }
}
