/*
 * Asks for one resource to be checked by definition ID and application path, with a remote desktop
 * flag.
 */
using System;
using Lorsalia.Utilities.Generic;

namespace  Lorsalia.MegaConnect.Runtime.XapApi
{
    [Serializable]
    [RequiresBackwardCompatibility]
    [CppJsonQt]
    public class ResourceCheckRequest
    {
        public string ResourceDefinitionId { get; set; }
        public string ResourceAppPath { get; set; }
        public bool IsRemoteDesktop { get; set; }
        /// <summary>
        /// E.g. "&lt;ResourceCheckRequest ResourceDefinitionId 7, IsRemoteDesktop False,
        /// ResourceAppPath 'C:\a.exe'&gt;".
        /// </summary>
        public override string ToString()
        {
            return string.Format("<ResourceCheckRequest ResourceDefinitionId {0}, IsRemoteDesktop {1}, ResourceAppPath '{2}'>", ResourceDefinitionId, IsRemoteDesktop, ResourceAppPath);
        }
    }
}
