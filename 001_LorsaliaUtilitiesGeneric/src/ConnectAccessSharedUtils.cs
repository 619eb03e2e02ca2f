using System;

namespace Lorsalia.Utilities.Generic
{
    public static class ConnectAccessSharedUtils
    {
        public static string BlazeSignDateEncode(DateTime time)
        {
            // Converts to UTC and keeps whole seconds with no zone marker, so decoding has to
            // reapply Utc. An Unspecified kind is treated as local time.
            return time.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss");
        }

        public static DateTime BlazeSignDateDecode(string time)
        {
            try
            {
                // The text carries no zone, so Kind is forced to Utc to match the encoding.
                return DateTime.SpecifyKind(DateTime.Parse(time), DateTimeKind.Utc);                
            }
            catch
            {
                throw new ApplicationException(string.Format("Cannot parse '{0}' as a date", time));
            }
        }

        public static System.Tuple<string, string> BlazeSign(string version, string key, string username, string fullAddress, string alternateShell, DateTime expirationTime)
        {
            DebuggingNoTranslate.AlwaysAssertNoStack(version == "1.0", "Unsupported version '{0}'", version);

            // Fields are joined without separators, in this fixed order. MinValue means no expiry
            // and contributes nothing. The key is appended last.
            string sessionIdString = username + fullAddress + alternateShell + (expirationTime == DateTime.MinValue ? "" : BlazeSignDateEncode(expirationTime));

            string sessionIdStringkey = sessionIdString + key;
            string sessionId = StringUtilities.FipsHash(sessionIdStringkey, true, false, true);

            // Item1 is the MD5 form, replaced by the FIPS hash when only FIPS algorithms are
            // allowed. Item2 is always the FIPS hash.
            return Tuple.Create(StringUtilities.IsFipsOnly ? sessionId : StringUtilities.Md5Hash(sessionIdStringkey, true, false, true), sessionId);
        }
    }
}
