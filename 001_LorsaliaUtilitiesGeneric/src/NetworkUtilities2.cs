using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace Lorsalia.Utilities.Generic
{
    public static class NetworkUtilities2
    {
        /// <summary>
        /// True when host names this machine: blank, ".", "localhost", the machine name, a loopback
        /// address, or a name or address that is one of the local host name's DNS addresses.
        /// </summary>
        public static bool IsLocalHost(string host, bool throwOnLookupError = false)
        {
            if (string.IsNullOrWhiteSpace(host) || host == "." ||
                StringUtilities.EqualsInvariantIgnoreCase(host, "localhost") ||
                StringUtilities.EqualsInvariantIgnoreCase(host, Environment.MachineName) ||
                StringUtilities.EqualsInvariantIgnoreCase(host, Dns.GetHostName()))
            {
                return true;
            }

            IPAddress[] addresses;
            try
            {
                addresses = GetIpAddresses(host);
            }
            catch (SocketException)
            {
                if (throwOnLookupError)
                    throw;
                return false;
            }

            IPAddress[] local;
            try
            {
                local = Dns.GetHostAddresses(Dns.GetHostName());
            }
            catch (SocketException)
            {
                local = new IPAddress[0];
            }
            return addresses.Any(a => IPAddress.IsLoopback(a) || local.Any(l => EqualsSansScope(a, l)));
        }

        /// <summary>Same address, ignoring an IPv6 scope id.</summary>
        public static bool EqualsSansScope(IPAddress a, IPAddress b)
        {
            if (a == null || b == null)
                return a == b;
            return a.AddressFamily == b.AddressFamily && a.GetAddressBytes().SequenceEqual(b.GetAddressBytes());
        }

        /// <summary>The address itself for an address literal, else the DNS addresses; a failed lookup throws.</summary>
        public static IPAddress[] GetIpAddresses(string hostOrIp)
        {
            return IPAddress.TryParse(hostOrIp, out var ip) ? new[] { ip } : Dns.GetHostAddresses(hostOrIp);
        }
    }
}
