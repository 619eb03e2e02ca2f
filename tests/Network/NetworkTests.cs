/*
 * Covers several static network helpers. Wake-on-LAN packets are sent to a loopback UDP listener
 * and parsed back. Host and port strings are split and joined, including bracketed IPv6. A
 * preferred address is picked from a list, SimpleEncryptor round-trips a string, and
 * ThreadUtilities.RunSimultaneously is checked against its time budget.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Lorsalia.Utilities.Generic;
using Xunit;

namespace Tests.Network
{
    public class NetworkTests
    {
        [Fact]
        public void WakeOnLanPacketIsSentToThisMachineAndParsedBack()
        {
            // Binding to port 0 lets the operating system choose a free loopback port, and the
            // packet is then sent to that port.
            using (var listener = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                WakeOnLan.WakeUp("01:23:45:67:89:AB", "127.0.0.1", ((IPEndPoint)listener.Client.LocalEndPoint).Port);
                IPEndPoint from = null;
                var packet = listener.Receive(ref from);
                Assert.Equal(WakeOnLan.WakeOnLanPacketLength, packet.Length);
                // The parsed MAC comes back lowercase and separated by dashes, whatever separator
                // was used for input.
                Assert.Equal("01-23-45-67-89-ab", WakeOnLan.ParseWolPacket(packet));
                // Byte 50 lies inside the sixteen MAC repetitions that follow the six leading
                // bytes. Flipping one bit there makes the repetitions disagree, so the parser
                // returns null.
                packet[50] ^= 1;
                Assert.Null(WakeOnLan.ParseWolPacket(packet));
            }
            // Five octets are not a complete MAC address.
            Assert.Throws<ArgumentException>(() => WakeOnLan.CreateDatagram("01:23:45:67:89"));
        }

        [Fact]
        public void HostAndPortAreParsedAndCombined()
        {
            NetworkUtilities.ParseHostAndPort("[fe80::1]:8443", 443, out var host, out var port);
            Assert.Equal(("fe80::1", 8443), (host, port));
            NetworkUtilities.ParseHostAndPort("server.corp:81", 443, out host, out port);
            Assert.Equal(("server.corp", 81), (host, port));
            // A bare IPv6 address is not split at its last colon, so it keeps the default port
            // 443.
            NetworkUtilities.ParseHostAndPort("fe80::1", 443, out host, out port);
            Assert.Equal(("fe80::1", 443), (host, port));
            // Combining an IPv6 host adds brackets so that the port can be told apart from the
            // address.
            Assert.Equal("[fe80::1]:443", NetworkUtilities.CombineHostAndPort("fe80::1", 443));
            Assert.Equal("server.corp:443", NetworkUtilities.CombineHostAndPort("server.corp", 443));
            // A port that is far past the 16-bit range makes the whole string invalid.
            Assert.False(NetworkUtilities.IsValidHostOrIpWithOptionalPort("server.corp:99999999999"));
        }

        [Fact]
        public void PreferredAddressIsPublicIpv4ThenPrivateAndNeverLoopback()
        {
            Func<string[], IPAddress[]> ips = a => a.Select(IPAddress.Parse).ToArray();
            var all = new[] { "127.0.0.1", "fe80::1", "10.0.0.5", "2001:db8::1", "203.0.113.7" };
            Assert.Equal("203.0.113.7", NetworkUtilities.GetPreferredIpAddress(ips(all)).ToString());
            Assert.Equal("10.0.0.5", NetworkUtilities.GetPreferredIpAddress(ips(all.Take(4).ToArray())).ToString());
            Assert.Equal("2001:db8::1", NetworkUtilities.GetPreferredIpAddress(ips(all), "^2001:").ToString());
            Assert.Null(NetworkUtilities.GetPreferredIpAddress(ips(all.Take(2).ToArray())));
        }

        [Fact]
        public void EncryptorRoundTripsAndNeedsTheSamePassPhrase()
        {
            var salt = new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 };
            // The same pass phrase and the same 8-byte salt must be used to decrypt. Non-ASCII
            // text is included to check that the encoding round-trips.
            var secret = new SimpleEncryptor("pass phrase", salt).EncryptString("hello wörld");
            Assert.NotEqual("hello wörld", secret);
            Assert.Equal("hello wörld", new SimpleEncryptor("pass phrase", salt).DecryptString(secret));
            Assert.ThrowsAny<Exception>(() => new SimpleEncryptor("other", salt).DecryptString(secret));
            // A 4-byte salt is refused when the encryptor is constructed.
            Assert.Throws<TranslationException>(() => new SimpleEncryptor("pass phrase", new byte[4]));
        }

        [Fact]
        public void RunSimultaneouslyOverItsBudgetAbortsAndAsserts()
        {
            // Two workers each sleep 2 s against a 100 ms budget, so the call gives up and throws
            // a translated exception.
            var ex = Assert.Throws<TranslationException>(() =>
                ThreadUtilities.RunSimultaneously(2, n => Thread.Sleep(2000), TimeSpan.FromMilliseconds(100)));
            Assert.Contains("RunsimultaneouslyDidNotFinishInTime", ex.TranslatableMessage.LogMessageDescriptorName);
        }
    }
}
