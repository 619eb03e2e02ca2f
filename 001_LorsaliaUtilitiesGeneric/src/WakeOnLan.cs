/*
 * Builds, sends and parses Wake-on-LAN magic packets: six 0xFF bytes followed by the 6-byte MAC
 * address repeated 16 times. The WakeUp overloads all converge on the one taking a broadcast
 * address. Overloads given an IP address and mask first derive the subnet broadcast address with
 * GetBroadcastAddress. ParseWolPacket reverses CreateDatagram for received packets, and
 * IsWakeOnLanFor compares a received message with a freshly built datagram.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;

namespace Lorsalia.Utilities.Generic
{
    public static class WakeOnLan
    {
        const byte HEADER_BYTE = 0xFF;
        const int NUMBER_HEADER_BYTES = 6;
        const int MAC_ADDRESS_BYTES = 6;
        const int MAC_ADDRESS_REPEATS = 16;

        /// <summary>
        /// 6 + 16 × 6 = 102 bytes.
        /// </summary>
        public const int WakeOnLanPacketLength = NUMBER_HEADER_BYTES + MAC_ADDRESS_REPEATS * MAC_ADDRESS_BYTES;

        public static void WakeUp(
                string macAddress,
                string ipAddress,
                string subnetMask,
                int wolPort)
        {
            var endpoint = IPAddress.Parse(ipAddress);
            var mask = IPAddress.Parse(subnetMask);

            WakeUp(macAddress, endpoint, mask, wolPort);
        }

        public static void WakeUp(
                string macAddress,
                string broadcastAddress,
                int wolPort)
        {
            var endpoint = IPAddress.Parse(broadcastAddress);

            WakeUp(macAddress, endpoint, wolPort);
        }

        public static void WakeUp(
                string macAddress,
                IPAddress ipAddress,
                IPAddress subnetMask,
                int wolPort)
        {
            var broadcastAddress = ipAddress.GetBroadcastAddress(subnetMask);

            WakeUp(macAddress, broadcastAddress, wolPort);
        }

        public static void WakeUp(
                string macAddress,
                IPAddress broadcastAddress,
                int wolPort)
        {
            var datagram = CreateDatagram(macAddress);
            var endpoint = new IPEndPoint(broadcastAddress, wolPort);

            // The socket's address family follows the target address, and EnableBroadcast must be
            // set before sending to a broadcast address.
            using (var client = new UdpClient(broadcastAddress.AddressFamily))
            {
                client.EnableBroadcast = true;
                client.Send(datagram, datagram.Length, endpoint);
            }
        }

        /// <summary>
        /// Strips every colon and hyphen, then requires exactly 12 hex digits: "00-1A-2B-3C-4D-5E"
        /// gives "001A2B3C4D5E" and true. The out value is the stripped string even when false is
        /// returned.
        /// </summary>
        public static bool TryParseMacAddress(string input, out string macAddress)
        {
            macAddress = Regex.Replace(input, "[:-]", "");

            if (macAddress.Length != 12 || !Regex.IsMatch(macAddress, @"^[0-9a-fA-F]*$"))
                return false;

            return true;
        }

        public static byte[] CreateDatagram(string macAddress)
        {
            if (!TryParseMacAddress(macAddress, out macAddress))
                throw new ArgumentException("Incorrect MAC address supplied!");

            var datagram = new byte[WakeOnLanPacketLength];

            for (var i = 0; i < NUMBER_HEADER_BYTES; i++)
            {
                datagram[i] = HEADER_BYTE;
            }

            var offset = NUMBER_HEADER_BYTES;
            for (var i = 0; i < MAC_ADDRESS_REPEATS; i++)
            {
                for (var j = 0; j < MAC_ADDRESS_BYTES; j++)
                {
                    // Each hex pair j becomes one byte, e.g. "1A" becomes 26, written to offset 6
                    // + i×6 + j, so all 16 copies are identical.
                    datagram[offset + i * MAC_ADDRESS_BYTES + j] = (byte)Convert.ToInt32(macAddress.Substring(j * 2, 2), 16);
                }
            }

            return datagram;
        }

        internal static bool IsWakeOnLanFor(byte[] message, string macAddr)
        {
            // An invalid macAddr makes CreateDatagram throw ArgumentException rather than return
            // false.
            return message.SequenceEqual(CreateDatagram(macAddr));
        }


        public static IPAddress GetBroadcastAddress(this IPAddress address, IPAddress subnetMask)
        {
            var ipAdressBytes = address.GetAddressBytes();
            var subnetMaskBytes = subnetMask.GetAddressBytes();

            if (ipAdressBytes.Length != subnetMaskBytes.Length)
                throw new ArgumentException("Lengths of IP address and subnet mask do not match.");

            var broadcastAddress = new byte[ipAdressBytes.Length];
            for (var i = 0; i < broadcastAddress.Length; i++)
            {
                broadcastAddress[i] = (byte)(ipAdressBytes[i] | (subnetMaskBytes[i] ^ HEADER_BYTE));
            }
            return new IPAddress(broadcastAddress);
        }

        /// <summary>
        /// Returns null when the length isn't 102, the header isn't all 0xFF, or any copy differs
        /// from the first. Otherwise it returns the first copy as lowercase hex pairs joined by
        /// hyphens, e.g. "00-1a-2b-3c-4d-5e".
        /// </summary>
        public static string ParseWolPacket(Byte[] packet)
        {
            if (packet.Length != WakeOnLanPacketLength)
            {
                Console.WriteLine($"wrong size");
                return null;
            }
            for (int i = 0; i < NUMBER_HEADER_BYTES; ++i)
            {
                if (packet[i] != 0xff)
                {
                    Console.WriteLine($"not header");
                    return null;
                }
            }
            for (int i = 0; i < MAC_ADDRESS_REPEATS; ++i)
            {
                for (int j = 0; j < MAC_ADDRESS_BYTES; ++j)
                {
                    // Each copy is compared with the first copy at offset 6; for i = 0 that copy
                    // is compared with itself.
                    if (packet[NUMBER_HEADER_BYTES + j] != packet[NUMBER_HEADER_BYTES + MAC_ADDRESS_BYTES * i + j])
                    {
                        Console.WriteLine($"not repeat");
                        return null;
                    }
                }
            }

            // Capacity is 12 hex characters plus 5 hyphens, 17 in all.
            var sb = new StringBuilder(2 * MAC_ADDRESS_BYTES + MAC_ADDRESS_BYTES - 1);
            for (int i = 0; i < MAC_ADDRESS_BYTES; ++i)
            {
                if (i != 0)
                {
                    sb.Append("-");
                }

                sb.AppendFormat("{0:x2}", packet[NUMBER_HEADER_BYTES + i]);
            }

            return sb.ToString();
        }
    }
}
