// Stand-in for the RADIUS client library (System.Net.Radius): an RFC 2865 authentication client over UDP.
using System.Linq;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace System.Net.Radius
{
    /// <summary>
    /// Sends Access-Requests to one server and returns its checked answer. Port 0 means 1812,
    /// a timeout of 0 or less means 6000 ms; localPort 0 lets the system pick the source port.
    /// </summary>
    public class RadiusClient
    {
        private readonly string m_Host;
        private readonly int m_Port;
        private readonly int m_LocalPort;
        private readonly byte[] m_Secret;
        private readonly int m_TimeoutMs;
        private readonly RadiusAttributeType m_ClientIpAttribute;
        private readonly RadiusAttributeType m_ServerIpAttribute;
        private readonly string m_ServerIpOverride;
        private static int st_Identifier = new Random().Next(256);

        public RadiusClient(string host, ushort port, int localPort, string sharedSecret, int timeoutMs,
            RadiusAttributeType clientIpAttribute, RadiusAttributeType serverIpAttribute, string serverIpOverride)
        {
            m_Host = host;
            m_Port = (port == 0) ? 1812 : port;
            m_LocalPort = localPort;
            m_Secret = Encoding.UTF8.GetBytes(sharedSecret);
            m_TimeoutMs = (timeoutMs <= 0) ? 6000 : timeoutMs;
            m_ClientIpAttribute = clientIpAttribute;
            m_ServerIpAttribute = serverIpAttribute;
            m_ServerIpOverride = serverIpOverride;
        }

        /// <summary>
        /// Sends an Access-Request (User-Name, hidden User-Password, the configured IP attributes and the
        /// State of a previous challenge) and waits for the matching answer, resending the same packet
        /// up to 'retries' more times on timeout. Throws TimeoutException when no valid answer arrives.
        /// </summary>
        public RadiusPacket AuthenticateUser(string user, string password, string clientIp, RadiusAttribute state, uint retries, out RadiusPacket sent)
        {
            byte[] requestAuthenticator = new byte[16];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                rng.GetBytes(requestAuthenticator);

            using (RadiusUdpClient udp = new RadiusUdpClient())
            {
                if (m_LocalPort != 0)
                    udp.Client.Bind(new IPEndPoint(IPAddress.Any, m_LocalPort));
                udp.Connect(m_Host, m_Port);

                sent = new RadiusPacket(RadiusPacketType.ACCESS_REQUEST, (byte)Interlocked.Increment(ref st_Identifier), requestAuthenticator);
                sent.Attributes.Add(new RadiusAttribute(RadiusAttributeType.USER_NAME, user));
                sent.Attributes.Add(new RadiusAttribute(RadiusAttributeType.USER_PASSWORD, HidePassword(password, requestAuthenticator)));
                if (m_ClientIpAttribute != RadiusAttributeType.NONE && !string.IsNullOrWhiteSpace(clientIp))
                    sent.Attributes.Add(new RadiusAttribute(m_ClientIpAttribute, clientIp));
                if (m_ServerIpAttribute != RadiusAttributeType.NONE)
                {
                    string serverIp = string.IsNullOrWhiteSpace(m_ServerIpOverride) ? ((IPEndPoint)udp.Client.LocalEndPoint).Address.ToString() : m_ServerIpOverride;
                    sent.Attributes.Add(new RadiusAttribute(m_ServerIpAttribute, serverIp));
                }
                if (state != null)
                    sent.Attributes.Add(new RadiusAttribute(RadiusAttributeType.STATE, state.Data));

                byte[] request = sent.ToBytes();
                for (uint attempt = 0; attempt <= retries; attempt++)
                {
                    udp.Send(request, request.Length);
                    DateTime deadline = DateTime.UtcNow.AddMilliseconds(m_TimeoutMs);
                    for (int left = m_TimeoutMs; left > 0; left = (int)(deadline - DateTime.UtcNow).TotalMilliseconds)
                    {
                        // Waits here, so that Receive finds the datagram and its size at once.
                        if (!udp.Client.Poll(left * 1000, SelectMode.SelectRead))
                            break;
                        udp.SetTimeout(left);
                        IPEndPoint from = null;
                        byte[] reply = udp.Receive(ref from);
                        // Anything but a well-formed answer to this request, signed with the secret, is dropped (RFC 2865 3).
                        RadiusPacket received = RadiusPacket.Parse(reply);
                        if (received != null && received.Identifier == sent.Identifier && IsAuthentic(reply, requestAuthenticator))
                            return received;
                    }
                }
                throw new TimeoutException(string.Format("No valid answer from RADIUS server {0}:{1} after {2} attempt(s) of {3} ms.", m_Host, m_Port, retries + 1, m_TimeoutMs));
            }
        }

        /// <summary>
        /// RFC 2865 5.2: pad to a multiple of 16 bytes, then c1 = p1 xor MD5(S + RA), ci = pi xor MD5(S + c(i-1)).
        /// </summary>
        private byte[] HidePassword(string password, byte[] requestAuthenticator)
        {
            byte[] plain = Encoding.UTF8.GetBytes(password);
            if (plain.Length > 128)
                throw new ArgumentException("RADIUS password longer than 128 bytes.");
            byte[] hidden = new byte[Math.Max(16, (plain.Length + 15) / 16 * 16)];
            Array.Copy(plain, hidden, plain.Length);

            byte[] previous = requestAuthenticator;
            using (MD5 md5 = MD5.Create())
                for (int block = 0; block < hidden.Length; block += 16)
                {
                    byte[] b = md5.ComputeHash(m_Secret.Concat(previous).ToArray());
                    for (int i = 0; i < 16; i++)
                        hidden[block + i] ^= b[i];
                    previous = hidden.Skip(block).Take(16).ToArray();
                }
            return hidden;
        }

        /// <summary>
        /// Response Authenticator = MD5(Code + ID + Length + Request Authenticator + Attributes + Secret).
        /// </summary>
        private bool IsAuthentic(byte[] reply, byte[] requestAuthenticator)
        {
            int length = (reply[2] << 8) | reply[3];
            byte[] input = reply.Take(4).Concat(requestAuthenticator).Concat(reply.Skip(20).Take(length - 20)).Concat(m_Secret).ToArray();
            using (MD5 md5 = MD5.Create())
                return md5.ComputeHash(input).SequenceEqual(reply.Skip(4).Take(16));
        }
    }
}
