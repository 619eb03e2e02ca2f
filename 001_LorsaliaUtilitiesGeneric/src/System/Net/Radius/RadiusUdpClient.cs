/*
 * A UdpClient whose Receive waits up to a configurable timeout before reading one datagram and
 * returns it trimmed to its actual length. It throws a SocketException with TimedOut when nothing
 * arrives in time.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace System.Net.Radius
{
    public class RadiusUdpClient : UdpClient
    {
        /// <summary>
        /// Milliseconds; SetTimeout changes it only for later Receive calls.
        /// </summary>
        private int m_SocketTimeoutMs = 6000;

        public RadiusUdpClient() : base() { }
        public RadiusUdpClient(string hostname, int port) : base(hostname, port) { }

        public void SetTimeout(int timeoutMs)
        {
            m_SocketTimeoutMs = timeoutMs;
        }
        public bool IsActive()
        {
            return Active;
        }
        /// <summary>
        /// Poll takes microseconds, so the 6000 ms default becomes 6,000,000.
        /// </summary>
        public byte[] Receive(ref IPEndPoint remoteEP)
        {
            // Poll takes microseconds
            if (!Client.Poll(m_SocketTimeoutMs * 1000, SelectMode.SelectRead))
                throw new SocketException((int)SocketError.TimedOut);
            Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, m_SocketTimeoutMs);
            // Sized so any UDP datagram fits.
            Byte[] buff = new byte[65536];
            EndPoint tmpep = new IPEndPoint(IPAddress.Any, 0);
            int len = Client.ReceiveFrom(buff, ref tmpep);
            // only use the length we got
            Byte[] lenBuff = new byte[len];
            Array.Copy(buff, 0, lenBuff, 0, len);
            remoteEP = (IPEndPoint)tmpep;
            return lenBuff;
        }

    }
}
