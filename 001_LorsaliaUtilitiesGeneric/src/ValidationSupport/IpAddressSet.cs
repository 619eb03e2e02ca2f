using System;
using System.Linq;
using System.Net;

namespace Lorsalia.Utilities.Generic.ValidationSupport
{
    /// <summary>
    /// A set of IP addresses written as a comma or semicolon separated list of items; each item is an address
    /// ("10.0.0.1"), a range of one family ("10.0.0.1-10.0.0.9") or a CIDR block ("10.0.0.0/8", "fe80::/10").
    /// </summary>
    public class IpAddressSet
    {
        public static bool TryParse(string text, out IpAddressSet set)
        {
            set = null;
            if (string.IsNullOrWhiteSpace(text))
            {
                return false;
            }
            foreach (var item in text.Split(',', ';').Select(s => s.Trim()))
            {
                IPAddress first, last;
                int slash = item.IndexOf('/');
                string[] parts = item.Split('-');
                if (slash >= 0)
                {
                    int prefix;
                    if (!TryParseAddress(item.Substring(0, slash), out first) || !int.TryParse(item.Substring(slash + 1), out prefix) ||
                        prefix < 0 || prefix > first.GetAddressBytes().Length * 8)
                    {
                        return false;
                    }
                }
                else if (parts.Length == 2)
                {
                    if (!TryParseAddress(parts[0].Trim(), out first) || !TryParseAddress(parts[1].Trim(), out last) ||
                        first.AddressFamily != last.AddressFamily || Compare(first, last) > 0)
                    {
                        return false;
                    }
                }
                else if (parts.Length != 1 || !TryParseAddress(item, out first))
                {
                    return false;
                }
            }
            set = new IpAddressSet();
            return true;
        }

        /// <summary>
        /// Only full dotted-quad IPv4 or IPv6 text; IPAddress.TryParse alone would take "1" for 0.0.0.1.
        /// </summary>
        private static bool TryParseAddress(string text, out IPAddress address)
        {
            return IPAddress.TryParse(text, out address) && NetworkUtilities.IsIpAddress(text);
        }

        /// <summary>
        /// Orders two addresses of one family by their bytes, most significant first.
        /// </summary>
        private static int Compare(IPAddress a, IPAddress b)
        {
            return a.GetAddressBytes().Zip(b.GetAddressBytes(), (x, y) => x.CompareTo(y)).FirstOrDefault(c => c != 0);
        }
    }
}
