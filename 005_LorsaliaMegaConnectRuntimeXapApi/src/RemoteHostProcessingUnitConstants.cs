/*
 * Defines the name format and numeric range of CC identifiers and parses the hexadecimal ID from a
 * name, e.g. "CC#80E8" yields 33000, the lowest value in the range.
 */
using System;
using System.Text.RegularExpressions;

namespace  Lorsalia.MegaConnect.Runtime.XapApi
{
    public static class RemoteHostProcessingUnitConstants
    {
        public const string CC_NameRegex = "CC#([A-Fa-f0-9]+)$";
        public const string CC_NamePrefix = "CC#";
        public static readonly int MIN_CC_ID_INCLUSIVE = 33000;
        public static readonly int MAX_CC_ID_EXCLUSIVE = 65535;

        /*
         * Performs the check if the ccid parameter is within the [33000..65535) value range.         
         */
        public static bool IsCcIdCurrentServerVersion(int val)
        {
            return (MIN_CC_ID_INCLUSIVE <= val) && (val < MAX_CC_ID_EXCLUSIVE);
        }

        /// <summary>
        /// True only for IDs below 33000, e.g. 32999 or a negative value.
        /// </summary>
        public static bool NeedToCheckVirtualChannelForCcid(int val, Version connectVersion) 
        {
            return val < MIN_CC_ID_INCLUSIVE;
        }

        /// <summary>
        /// Null is treated as empty and yields null. The pattern is anchored only at the end, so
        /// "xCC#1F" parses to 31. More than eight hex digits overflow Convert.ToInt32.
        /// </summary>
        public static int? ParseCcId(string ccId)
        {
            Match match = Regex.Match(ccId ?? "", CC_NameRegex);
            return match.Success ? Convert.ToInt32(match.Groups[1].Value, 16) : (int?)null;
        }

    }
}
