using System;
using System.Collections.Generic;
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
        private readonly List<Tuple<IPAddress, IPAddress>> m_Ranges = new List<Tuple<IPAddress, IPAddress>>();

        public static bool TryParse(string text, out IpAddressSet set)
        {
            set = null;
            if (string.IsNullOrWhiteSpace(text))
            {
                return false;
            }
            var result = new IpAddressSet();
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
                    last = Mask(first, prefix, true);
                    first = Mask(first, prefix, false);
                }
                else if (parts.Length == 2)
                {
                    if (!TryParseAddress(parts[0].Trim(), out first) || !TryParseAddress(parts[1].Trim(), out last) ||
                        first.AddressFamily != last.AddressFamily || Compare(first, last) > 0)
                    {
                        return false;
                    }
                }
                else if (parts.Length == 1 && TryParseAddress(item, out first))
                {
                    last = first;
                }
                else
                {
                    return false;
                }
                result.m_Ranges.Add(Tuple.Create(first, last));
            }
            set = result;
            return true;
        }

        /// <summary>
        /// Only full dotted-quad IPv4 or IPv6 text; IPAddress.TryParse alone would take "1" for 0.0.0.1.
        /// </summary>
        private static bool TryParseAddress(string text, out IPAddress address)
        {
            return IPAddress.TryParse(text, out address) &&
                (Uri.CheckHostName(text) == UriHostNameType.IPv4 || Uri.CheckHostName(text) == UriHostNameType.IPv6);
        }

        /// <summary>
        /// Orders two addresses of one family by their bytes, most significant first.
        /// </summary>
        private static int Compare(IPAddress a, IPAddress b)
        {
            return a.GetAddressBytes().Zip(b.GetAddressBytes(), (x, y) => x.CompareTo(y)).FirstOrDefault(c => c != 0);
        }

        private static IPAddress Mask(IPAddress address, int prefix, bool setHostBits)
        {
            byte[] bytes = address.GetAddressBytes();
            for (int i = 0; i < bytes.Length; ++i)
            {
                int bits = Math.Max(0, Math.Min(8, prefix - i * 8));
                byte hostMask = (byte)(0xff >> bits);
                bytes[i] = setHostBits ? (byte)(bytes[i] | hostMask) : (byte)(bytes[i] & ~hostMask);
            }
            return new IPAddress(bytes);
        }
    }
}
