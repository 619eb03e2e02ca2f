/*
 * Describes a standalone server registration: description, IP address, build version, LUS mode and
 * LUS list.
 */
using System;

namespace  Lorsalia.MegaConnect.Runtime.XapApi
{
    [Serializable]
    [Lorsalia.Utilities.Generic.RequiresBackwardCompatibility(isCppAlso: true)]
    public class StandaloneServerRegistrationInfo
    {
        public string Description
        {
            get;
            set;
        }

        public string IpAddress
        {
            get;
            set;
        }

        public string BuildVersion
        {
            get;
            set;
        }

        public StandaloneServerLusMode LusMode
        {
            get;
            set;
        }

        public string LusList
        {
            get;
            set;
        }

        /// <summary>
        /// Separates the five values with spaces, so a null value leaves a double space.
        /// </summary>
        public override string ToString()
        {
            return string.Format("<StandaloneServerRegistrationInfo: {0} {1} {2} {3} {4}>", Description, IpAddress, BuildVersion, LusMode, LusList);
        }
    }
}
