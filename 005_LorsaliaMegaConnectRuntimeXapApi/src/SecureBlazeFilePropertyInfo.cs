/*
 * Holds a string-to-string map in PropertyBehavior; nothing initializes it, so it is null until
 * assigned.
 */
using System.Collections.Generic;

namespace  Lorsalia.MegaConnect.Runtime.XapApi
{
    [System.Serializable]
    [Lorsalia.Utilities.Generic.RequiresBackwardCompatibility]
    public class SecureBlazeFilePropertyInfo
    {
        public Dictionary<string, string> PropertyBehavior
        {
            get;
            set;
        }
    }
}
