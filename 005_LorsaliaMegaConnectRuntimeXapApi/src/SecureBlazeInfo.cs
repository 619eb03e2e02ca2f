/*
 * Carries a single string, BlazeFile, as a serializable record.
 */
using System;
using Lorsalia.Utilities.Generic;

namespace  Lorsalia.MegaConnect.Runtime.XapApi
{
    [Serializable]
    [RequiresBackwardCompatibility]
    public class SecureBlazeInfo
    {
        public string BlazeFile
        {
            get;
            set;
        }
    }
}
