/*
 * Returns the outcome of a remote session operation as one free-form string.
 */
using System;
using Lorsalia.Utilities.Generic;

namespace  Lorsalia.MegaConnect.Runtime.XapApi
{
    [Serializable]
    [RequiresBackwardCompatibility]
    [CppJsonQt]
    public class RemoteSessionOperationResult
    {
        public string Result { get; set; }     
    }
}
