using System;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;

namespace Lorsalia.Utilities.Generic
{
    /// <summary>iphlpapi's TCP table (MIB_TCPTABLE_OWNER_PID); Windows only.</summary>
    public static class IpHelper
    {
        [DllImport("iphlpapi.dll", SetLastError = true)]
        public static extern uint GetExtendedTcpTable(IntPtr tcpTable, ref int tcpTableLength, bool sort, int ipVersion, TcpTableType tcpTableType, int reserved);

        public enum TcpTableType
        {
            OwnerPidAll = 5,
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct TcpTable
        {
            public uint length;
            public TcpRow row;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct TcpRow
        {
            public TcpState state;
            public uint localAddr;
            public byte localPort1;
            public byte localPort2;
            public byte localPort3;
            public byte localPort4;
            public uint remoteAddr;
            public byte remotePort1;
            public byte remotePort2;
            public byte remotePort3;
            public byte remotePort4;
            public int owningPid;
        }
    }
}
