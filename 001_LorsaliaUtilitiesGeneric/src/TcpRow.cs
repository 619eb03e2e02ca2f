/*
 * Converts one native TCP table row into managed local and remote endpoints, a connection state
 * and the owning process id.
 */
using System.Net;
using System.Net.NetworkInformation;

namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// https://stackoverflow.com/questions/577433/difference-between-tcp-established-and-syn-sent-states
    /// </summary>
    public class TcpRow
    {
        #region accessors
        public IPEndPoint LocalEndPoint { get; set; }
        public IPEndPoint RemoteEndPoint { get; set; }
        public TcpState State { get; set; }
        public int ProcessId { get; set; }
        #endregion

        internal TcpRow(IpHelper.TcpRow tcpRow)
        {
            State = tcpRow.state;
            ProcessId = tcpRow.owningPid;

            // Port byte 1 becomes the high byte and byte 2 the low byte, while bytes 3 and 4 land
            // in the upper 16 bits. For example, the bytes 0x1F, 0x90, 0, 0 give 8080; any nonzero
            // third or fourth byte would push the value above 65535.
            int localPort = (tcpRow.localPort1 << 8) + tcpRow.localPort2 + (tcpRow.localPort3 << 24) + (tcpRow.localPort4 << 16);
            long localAddress = tcpRow.localAddr;
            LocalEndPoint = new IPEndPoint(localAddress, localPort);

            int remotePort = (tcpRow.remotePort1 << 8) + tcpRow.remotePort2 + (tcpRow.remotePort3 << 24) + (tcpRow.remotePort4 << 16);
            long remoteAddr = tcpRow.remoteAddr;
            RemoteEndPoint = new IPEndPoint(remoteAddr, remotePort);
        }
    }
}
