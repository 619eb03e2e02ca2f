/*
 * Gathers static network helpers. They cover DNS lookups wrapped in Timed.Block scopes, parsing
 * and formatting of host and port strings, and choosing a preferred address from a candidate list.
 * They also identify a host from system-inventory data, find and close TCP connections through the
 * Windows IP helper API, and set up JSON handling for IPAddress and IPEndPoint. Many lookups go
 * through DnsGetHostEntry, whose throwException flag decides between rethrowing and returning
 * null. The HostIdentifyingInfo family classifies its input with Uri.CheckHostName, maps local
 * names to the cached local host name, then picks an address or, for literal IPs, reverse-resolves
 * the name. Static fields holding the local host name and addresses are resolved once at type
 * initialization, in declaration order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// Stateless apart from the cached local names below. ConfigKeepAlive is an extension method,
    /// which requires the class to stay static and non-generic.
    /// </summary>
    public static class NetworkUtilities
    {
        /// <summary>
        /// Resolved once at type initialization by looking up the empty name, which
        /// Dns.GetHostEntry treats as the local machine. With throwException false, a failed lookup
        /// leaves this null instead of breaking type initialization. GetDnsHostName compares
        /// against it to skip the back-translation test for the local host.
        /// </summary>
        public static readonly string s_myHostName = NetworkUtilities.DnsGetHostEntry("", false)?.HostName;

        public static string HostFromFdqn(string fdqn)
        {
            return fdqn.Split('.')[0];
        }

        public static string CanonicalizeHostName(string name, bool throwException = true)
        {
            string hostName = name;

            if (StringUtilities.EqualsInvariantIgnoreCase(name, "localhost") ||
                StringUtilities.EqualsInvariantIgnoreCase(name, "127.0.0.1"))
            {
                hostName = Environment.MachineName;
            }

            hostName = NetworkUtilities.DnsGetHostEntry(hostName, throwException)?.HostName;
            hostName = hostName?.ToLowerInvariant();

            return hostName;
        }

        public static string BaseHostName(string host)
        {
            IPAddress ip;

            if (IPAddress.TryParse(host, out ip))
            {
                return host;
            }

            return Regex.Replace(host, @"[.].*$", "");
        }

        /// <summary>
        /// Returns the fqdn of the host
        /// </summary>
        /// <param name="nameOrIP">may be hostname or IP</param>
        /// <param name="throwException"></param>
        /// <returns></returns>
        public static string GetDnsHostName(string nameOrIP, bool testBackTranslation = true, bool throwException = true)
        {
            // Runs up to three lookups. The first is a forward lookup of nameOrIP. The second is a
            // reverse lookup through its first address, run when the answer is not dotted or just
            // echoes the input. The third is a back-translation check that the final name resolves
            // to that first address again. A null input becomes "", which resolves the local host
            // and returns right after the first lookup.
            if (nameOrIP == null)
            {
                nameOrIP = "";
            }

            IPHostEntry iphe;
            string hostName;

            try
            {
                // With throwException false a failed lookup returns null, the HostName access then
                // throws, and the catch below wraps it, so failures surface as
                // TranslationException either way.
                iphe = NetworkUtilities.DnsGetHostEntry(nameOrIP, throwException);

                hostName = iphe.HostName;

                if (String.IsNullOrEmpty(nameOrIP))
                {
                    // If asking about localhost, then we're done.
                    DebuggingNoTranslate.AlwaysAssert(hostName.IndexOf('.') > 0);
                    return hostName;
                }
            }
            catch (Exception ex)
            {
                throw new TranslationException(TranslatableMessage.Create(UtilityException.FailedToGetTheDNSHostNameOf,
                    nameOrIP), ex);
            }

            // Stays null unless the reverse lookup below runs. Its presence selects which wording
            // the back-translation failure message uses.
            string viaIp = null;

            // The comparison is case-insensitive. Asking for "build01" and getting "build01" back,
            // or getting any dotless name, means DNS supplied no domain, so the first address is
            // reverse-resolved to obtain a qualified name.
            if (hostName.ToLower() == nameOrIP.ToLower() || hostName.IndexOf('.') < 0)
            {
                // AddressList[0] is taken in the order DNS returned it, without the preference
                // ordering of GetPreferredIpAddress.
                viaIp = iphe.AddressList[0].ToString();

                try
                {
                    hostName = NetworkUtilities.DnsGetHostEntry(viaIp, throwException).HostName;
                }
                catch (Exception ex)
                {
                    throw new TranslationException(TranslatableMessage.Create(
                        UtilityException.FailedToGetTheDNSHostNameOfFromTheIPAddress, nameOrIP, viaIp), ex);
                }
            }

            // Make sure that the HostName is reversible.
            // Note: if the existing hostname for the machine is wrong (mis-configured), this may fail.
            if (testBackTranslation && s_myHostName != hostName)
            {
                // The exception is captured rather than thrown so that a failed lookup and an
                // address mismatch both produce the same TranslationException. The captured
                // exception becomes its inner exception when there is one.
                Exception ex2 = null;
                IPHostEntry iphe2 = null;

                try
                {
                    iphe2 = NetworkUtilities.DnsGetHostEntry(hostName, throwException);
                }
                catch (Exception ex)
                {
                    ex2 = ex;
                }

                // Only the first address of the original answer is checked. It must appear
                // anywhere in the forward answer for the final name.
                if (ex2 != null || !iphe2.AddressList.Contains(iphe.AddressList[0]))
                {
                    if (viaIp == null)
                    {
                        throw new TranslationException(TranslatableMessage.Create(
                            UtilityException.DNSBackTranslationTestFailedConvertingTo, nameOrIP, hostName), ex2);
                    }

                    throw new TranslationException(TranslatableMessage.Create(
                        UtilityException.DNSBackTranslationTestFailedConvertingViaTo, nameOrIP, viaIp, hostName), ex2);
                }
            }
            return hostName;
        }

        /// <summary>
        /// Same result as HostFromFdqn for dotted names: the regex drops the first dot and
        /// everything after it. A null argument throws.
        /// </summary>
        public static string ComputerName(string fdqn)
        {
            return Regex.Replace(fdqn, @"[.].*$", "");
        }

        /// <summary>
        /// Canonicalizes the name, then returns the address that answered an ICMP echo rather than
        /// one from the DNS list. Returns null when canonicalization yields null or the reply
        /// status is not Success.
        /// </summary>
        public static string GetIpAddress2(string hostname, bool throwException = true)
        {
            hostname = NetworkUtilities.CanonicalizeHostName(hostname, throwException);
            if (hostname == null)
            {
                return null;
            }

            using (Ping pingSender = new Ping())
            {
                PingReply reply = pingSender.Send(hostname);
                if (reply.Status == IPStatus.Success)
                {
                    return reply.Address.ToString();
                }

                return null;
            }
        }

        /// <summary>
        /// Any exception from the ping, such as an unresolvable name, is reported as false rather
        /// than thrown.
        /// </summary>
        public static bool CanPing(string host)
        {
#pragma warning disable CA1031 // Do not catch general exception types
            try
            {
                using Ping ping = new Ping();

                return ping.Send(host).Status == IPStatus.Success;
            }
            catch
            {
                return false;
            }
#pragma warning restore CA1031 // Do not catch general exception types
        }

        /// <summary>
        /// String form of GetIpAddressIP; a null address stays null.
        /// </summary>
        public static string GetIpAddress(string hostname, bool throwException = true)
        {
            var entry = GetIpAddressIP(hostname, throwException);
            return entry?.ToString();
        }

        public static IPAddress GetIpAddressIP(string hostname, bool throwException = true)
        {
            if (IPAddress.TryParse(hostname, out var ipAddress) && !ipAddress.Equals(IPAddress.Loopback))
            {
                return ipAddress;
            }

            hostname = NetworkUtilities.CanonicalizeHostName(hostname, throwException);
            if (hostname == null)
            {
                return null;
            }

            // Use the default Dns configuration. 
            IPHostEntry entry = NetworkUtilities.DnsGetHostEntry(hostname, throwException);


            // GetPreferredIpAddress sorts entry.AddressList in place. It prefers public IPv4, then
            // private IPv4, then IPv6.
            return GetPreferredIpAddress(entry.AddressList);
        }

        // Gets all IP Addresses for the current machine (all adapters) that have a legitimate DNS
        //  such that the IP may be resolved to a hostname.
        // Examples of legitimate IP addresses that are not suitable for DNS resolution are 127.0.0.1 and 169.254.x.x
        public static List<IPAddress> GetIpAddressIPs()
        {
            // Order follows interface enumeration, then each interface's unicast list, with no
            // deduplication. Loopback and tunnel interface types are excluded by the type filter,
            // and a machine with no matching interface gets an empty list.
            List<IPAddress> returnSet = new List<IPAddress>();

            NetworkInterface[] allNics = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface cNic in allNics)
            {
                if (cNic.OperationalStatus == OperationalStatus.Up)
                {
                    if (cNic.NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
                        cNic.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                    {
                        UnicastIPAddressInformationCollection ips = cNic.GetIPProperties().UnicastAddresses;

                        for (int i = 0; i < ips.Count; i++)
                        {
                            UnicastIPAddressInformation ip = ips[i];
                            if (ip.IsDnsEligible)
                            {
                                IPAddress cAddress = ip.Address;
                                returnSet.Add(cAddress);
                            }
                        }
                    }
                }
            }


            return returnSet;
        }

        // The following code defines a subset of TCP/UDP socket connection information from the Windows API
        #region API Declaration
        private static readonly int AF_INET = 2;    // IP_v4
        private static readonly int AF_INET6 = 23; // IP_v6

        /// <summary>
        /// Mirrors the native IPv4 TCP row as five sequential DWORDs, so Marshal can copy it to and
        /// from unmanaged memory field by field. It is a class rather than a struct so
        /// MIB_TCP4ROW_OWNER can extend it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        class MIB_TCP4ROW
        {
            /// <summary>
            /// Holds the raw state number. The State property casts it to and from SocketState, and
            /// CloseTcpV4Connection writes Delete_TCB here before handing the row back to the OS.
            /// </summary>
            private uint state; // DWORD
            private uint localAddrNetworkOrder; // DWORD
            /// <summary>
            /// Only the low 16 bits carry the port, in network order. Port 80 arrives as bytes 00
            /// 50, which a little-endian read sees as 0x5000; ntohs swaps it back to 0x0050, i.e.
            /// 80.
            /// </summary>
            private uint localPortNetworkOrder; // DWORD
            private uint remoteAddrNetworkOrder; // DWORD
            private uint remotePortNetworkOrder; // DWORD

            // LocalAddress is returned in network byte order,
            // so we use IPAddress class to convert it to host 
            // byte order.
            public IPAddress LocalAddress { get { return new IPAddress(localAddrNetworkOrder); } }

            // LocalPort is returned in network byte order,
            // so we use ntohs function to convert it        
            // to host byte order.
            // ntohs function gets a 16-bit number in TCP/IP 
            // network byte order and returns a 16-bit number 
            // in host byte order
            public int LocalPort { get { return NetworkUtilities.ntohs((int)localPortNetworkOrder); } }

            public IPAddress RemoteAddress { get { return new IPAddress(remoteAddrNetworkOrder); } }
            public int RemotePort { get { return NetworkUtilities.ntohs((int)remotePortNetworkOrder); } }
            public SocketState State { get { return (SocketState)state; } set { state = (uint)value; } }
        }

        /// <summary>
        /// With sequential layout the derived fields follow the base fields, giving a six-DWORD,
        /// 24-byte owner row that ends with the owning process id.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        class MIB_TCP4ROW_OWNER : MIB_TCP4ROW
        {
            private uint processId;
            public uint ProcessId { get { return processId; } }
        }

        /// <summary>
        /// GetTcpV4TableEx reads only dwNumEntries from this struct. It walks the rows that follow
        /// the count by pointer arithmetic, one Marshal.SizeOf(row) step at a time.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct MIB_TCP4TABLE_EX // For "Ex" methods
        {
            public uint dwNumEntries;
            private MIB_TCP4ROW_OWNER table;
        }

        /// <summary>
        /// Native IPv6 owner row: 16-byte addresses with scope ids, ports, state and the owning
        /// process id, 56 bytes in all. Unlike the IPv4 row, state comes after the addresses and
        /// there is no base class.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        class MIB_TCP6ROW_OWNER
        {
            /// <summary>
            /// ByValArray with SizeConst 16 makes the marshaler copy the address inline as 16
            /// bytes, matching UCHAR[16], rather than as a pointer.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            private byte[] localAddrNetworkOrder; // UCHAR[16]
            private uint localScopeId;
            private uint localPortNetworkOrder; // DWORD
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            private byte[] remoteAddrNetworkOrder; // UCHAR[16]
            private uint remoteScopeId;
            private uint remotePortNetworkOrder; // DWORD
            private uint state; // DWORD
            private uint processId; // DWORD

            /// <summary>
            /// IPAddress(byte[]) takes the 16 bytes already in network order, so no conversion is
            /// needed. The scope id fields are not applied to the resulting addresses.
            /// </summary>
            public IPAddress LocalAddress { get { return new IPAddress(localAddrNetworkOrder); } }
            public int LocalPort { get { return NetworkUtilities.ntohs((int)localPortNetworkOrder); } }
            public IPAddress RemoteAddress { get { return new IPAddress(remoteAddrNetworkOrder); } }
            public int RemotePort { get { return NetworkUtilities.ntohs((int)remotePortNetworkOrder); } }
            public SocketState State { get { return (SocketState)state; } set { state = (uint)value; } }
            public uint ProcessId { get { return processId; } }
        }
        /// <summary>
        /// Same header shape as MIB_TCP4TABLE_EX; GetTcpV6TableEx reads only the count from it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct MIB_TCP6TABLE_EX // For "Ex" methods
        {
            public uint dwNumEntries;
            private MIB_TCP6ROW_OWNER table;
        }

        /// <summary>
        /// Passed to GetExtendedTcpTable by ordinal, so the member order must stay as listed (0
        /// through 8). The lookups here use TCP_TABLE_OWNER_PID_CONNECTIONS (4), which asks for
        /// connection rows with owning process ids.
        /// </summary>
        private enum TCP_TABLE_CLASS
        {
            TCP_TABLE_BASIC_LISTENER,
            TCP_TABLE_BASIC_CONNECTIONS,
            TCP_TABLE_BASIC_ALL,
            TCP_TABLE_OWNER_PID_LISTENER,
            TCP_TABLE_OWNER_PID_CONNECTIONS,
            TCP_TABLE_OWNER_PID_ALL,
            TCP_TABLE_OWNER_MODULE_LISTENER,
            TCP_TABLE_OWNER_MODULE_CONNECTIONS,
            TCP_TABLE_OWNER_MODULE_ALL
        }

        /// <summary>
        /// Values are cast directly from the row's state DWORD, so the numbers must match the
        /// native TCP states. Delete_TCB (12) is the value written to ask SetTcpEntry to drop a
        /// connection.
        /// </summary>
        private enum SocketState
        {
            All = 0,
            Closed = 1,
            Listen = 2,
            Syn_Sent = 3,
            Syn_Rcvd = 4,
            Established = 5,
            Fin_Wait1 = 6,
            Fin_Wait2 = 7,
            Close_Wait = 8,
            Closing = 9,
            Last_Ack = 10,
            Time_Wait = 11,
            Delete_TCB = 12
        }

        // GetExtendedTcpTable is a Windows API function we must import
        // from the iphlpapi DLL file

        [DllImport("iphlpapi.dll")]
        private static extern int GetExtendedTcpTable(
            IntPtr pTcpTable,
            ref int pdwSize,
            bool bOrder,
            int uiAf,
            TCP_TABLE_CLASS tableClass,
            int reserved);

        // Although DLL says it's "Set" and returns a ref ('out') TcpRow, 
        // we must declare it as returning an 'in' parameter as seen here...
        [DllImport("iphlpapi.dll")]
        private static extern int SetTcpEntry(IntPtr pTcprow);

        /// <summary>
        /// Swaps a 16-bit value from network to host byte order. Callers pass the port after
        /// casting the uint field to int.
        /// </summary>
        [DllImport("wsock32.dll")]
        private static extern int ntohs(int netshort);

        #endregion

        /// <summary>
        /// Calls GetExtendedTcpTable twice: the first call, with a null buffer, only reports the
        /// needed size in iBytes, and the second fills a buffer of that size. A non-zero status
        /// from the second call yields null. The bOrder argument is the false value of allocated,
        /// so rows come back unsorted.
        /// </summary>
        private static MIB_TCP4ROW_OWNER[] GetTcpV4TableEx(TCP_TABLE_CLASS table_class)
        {
            IntPtr buffer = IntPtr.Zero;
            bool allocated = false;
            MIB_TCP4ROW_OWNER[] tTable = null;

            try
            {
                int iBytes = 0;

                GetExtendedTcpTable(IntPtr.Zero, ref iBytes, allocated, AF_INET, table_class, 0);
                buffer = Marshal.AllocCoTaskMem(iBytes);

                if (GetExtendedTcpTable(buffer, ref iBytes, allocated, AF_INET, table_class, 0) != 0)
                {
                    return null;
                }

                // The header is copied out only to read dwNumEntries.
                var table = (MIB_TCP4TABLE_EX)Marshal.PtrToStructure(buffer, typeof(MIB_TCP4TABLE_EX));
                // Rows start right after the 4-byte count, and each step advances by one 24-byte
                // row. For 3 rows the last starts at offset 4 + 2*24 = 52.
                IntPtr rowPtr = (IntPtr)((long)buffer + Marshal.SizeOf(table.dwNumEntries));
                tTable = new MIB_TCP4ROW_OWNER[table.dwNumEntries];
                for (int i = 0; i < table.dwNumEntries; i++)
                {
                    var row = (MIB_TCP4ROW_OWNER)Marshal.PtrToStructure(rowPtr, typeof(MIB_TCP4ROW_OWNER));
                    tTable[i] = row;
                    rowPtr = (IntPtr)((long)rowPtr + Marshal.SizeOf(row));
                }
            }
            catch
            {
                // "OWNER_MODULE" is apparently not supported on Win2k (at least)
            }
            finally
            {
                // The buffer is freed on every path, including the early null return. The rows
                // were already copied into managed objects, so they stay usable afterwards.
                if (buffer != IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(buffer);
                }
            }

            // Null when the native call reported an error, or when an exception occurred before
            // the array was created.
            return tTable;
        }

        /// <summary>
        /// A filter left at its default (-1 or null) is ignored. With every filter at its default
        /// the method returns null instead of matching every connection. Otherwise it returns the
        /// first row, in table order, that meets all given filters.
        /// </summary>
        private static MIB_TCP4ROW_OWNER GetTcpV4Connection(int processId = -1/*ALL*/, IPAddress localAddress = null, int localPort = -1, IPAddress remoteAddress = null, int remotePort = -1)
        {
            if (processId == -1 && localAddress == null && localPort == -1 && remoteAddress == null && remotePort == -1)
            {
                return null;
            }

            var tcpRows = GetTcpV4TableEx(TCP_TABLE_CLASS.TCP_TABLE_OWNER_PID_CONNECTIONS);
            if (tcpRows == null)
            {
                return null;
            }

            foreach (MIB_TCP4ROW_OWNER tcpRow in tcpRows)
            {
                if (processId != -1 && tcpRow.ProcessId != processId) { continue; }
                if (localAddress != null && !tcpRow.LocalAddress.Equals(localAddress)) { continue; }
                if (localPort != -1 && tcpRow.LocalPort != localPort) { continue; }
                if (remoteAddress != null && !tcpRow.RemoteAddress.Equals(remoteAddress)) { continue; }
                if (remotePort != -1 && tcpRow.RemotePort != remotePort) { continue; }

                return tcpRow;
            }

            return null;
        }

        /// <summary>
        /// Writes Delete_TCB into the row, which also changes the caller's object, and passes an
        /// unmanaged copy to SetTcpEntry. A zero return means the OS accepted the request.
        /// </summary>
        private static bool CloseTcpV4Connection(MIB_TCP4ROW_OWNER row)
        {
            row.State = SocketState.Delete_TCB;
            return (SetTcpEntry(GetPtrToNewObject(row)) == 0);
        }

        /// <summary>
        /// IPv6 counterpart of GetTcpV4TableEx, differing only in AF_INET6 and the row type.
        /// </summary>
        private static MIB_TCP6ROW_OWNER[] GetTcpV6TableEx(TCP_TABLE_CLASS table_class)
        {
            IntPtr buffer = IntPtr.Zero;
            bool allocated = false;
            MIB_TCP6ROW_OWNER[] tTable = null;

            try
            {
                int iBytes = 0;

                GetExtendedTcpTable(IntPtr.Zero, ref iBytes, allocated, AF_INET6, table_class, 0);
                buffer = Marshal.AllocCoTaskMem(iBytes);

                if (GetExtendedTcpTable(buffer, ref iBytes, allocated, AF_INET6, table_class, 0) != 0)
                {
                    return null;
                }

                var table = (MIB_TCP6TABLE_EX)Marshal.PtrToStructure(buffer, typeof(MIB_TCP6TABLE_EX));
                // With 56-byte rows, row i starts at 4 + 56*i bytes from the buffer start.
                IntPtr rowPtr = (IntPtr)((long)buffer + Marshal.SizeOf(table.dwNumEntries));
                tTable = new MIB_TCP6ROW_OWNER[table.dwNumEntries];
                for (int i = 0; i < table.dwNumEntries; i++)
                {
                    var row = (MIB_TCP6ROW_OWNER)Marshal.PtrToStructure(rowPtr, typeof(MIB_TCP6ROW_OWNER));
                    tTable[i] = row;
                    rowPtr = (IntPtr)((long)rowPtr + Marshal.SizeOf(row));
                }
            }
            catch
            {
                // "OWNER_MODULE" is apparently not supported on Win2k (at least)
            }
            finally
            {
                if (buffer != IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(buffer);
                }
            }

            return tTable;
        }

        /// <summary>
        /// Same filtering rules as GetTcpV4Connection, applied to the IPv6 connection table; all
        /// defaults again return null.
        /// </summary>
        private static MIB_TCP6ROW_OWNER GetTcpV6Connection(int processId = -1/*ALL*/, IPAddress localAddress = null, int localPort = -1, IPAddress remoteAddress = null, int remotePort = -1)
        {
            if (processId == -1 && localAddress == null && localPort == -1 && remoteAddress == null && remotePort == -1)
            {
                return null;
            }

            MIB_TCP6ROW_OWNER[] tcpRows = GetTcpV6TableEx(TCP_TABLE_CLASS.TCP_TABLE_OWNER_PID_CONNECTIONS);
            if (tcpRows == null)
            {
                return null;
            }

            foreach (MIB_TCP6ROW_OWNER tcpRow in tcpRows)
            {
                if (processId != -1 && tcpRow.ProcessId != processId) { continue; }
                if (localAddress != null && !tcpRow.LocalAddress.Equals(localAddress)) { continue; }
                if (localPort != -1 && tcpRow.LocalPort != localPort) { continue; }
                if (remoteAddress != null && !tcpRow.RemoteAddress.Equals(remoteAddress)) { continue; }
                if (remotePort != -1 && tcpRow.RemotePort != remotePort) { continue; }

                return tcpRow;
            }

            return null;
        }

        /// <summary>
        /// Allocates unmanaged memory of the object's marshaled size and copies obj into it.
        /// fDeleteOld is false because the block is fresh. The pointer is returned as is.
        /// </summary>
        private static IntPtr GetPtrToNewObject(object obj)
        {
            IntPtr ptr = Marshal.AllocCoTaskMem(Marshal.SizeOf(obj));
            Marshal.StructureToPtr(obj, ptr, false);

            return ptr;
        }

        /// <summary>
        /// Looks for an IPv4 connection first and closes the first match. When none matches, the
        /// IPv6 lookup only feeds an assertion that some IPv6 row exists. No IPv6 connection is
        /// closed, and the method returns false.
        /// </summary>
        public static bool CloseTcpConnection(int processId = -1/*ALL*/, IPAddress localAddress = null, int localPort = -1, IPAddress remoteAddress = null, int remotePort = -1)
        {
            MIB_TCP4ROW_OWNER rowV4 = GetTcpV4Connection(processId, localAddress, localPort,
                remoteAddress, remotePort);

            if (rowV4 != null)
            {
                return CloseTcpV4Connection(rowV4);
            }

            DebuggingNoTranslate.AlwaysAssertArgNotNull(
                GetTcpV6Connection(processId, localAddress, localPort, remoteAddress, remotePort),
                "Couldn't find a TCP v4/v6 connection based on the filters provided.");

            return false;
        }

        /// <summary>
        /// True when any IPv4 or IPv6 connection matches all given filters. With every filter at
        /// its default both lookups return null, so the answer is false.
        /// </summary>
        public static bool TcpConnectionExist(int processId = -1/*ALL*/, IPAddress localAddress = null, int localPort = -1, IPAddress remoteAddress = null, int remotePort = -1)
        {
            MIB_TCP4ROW_OWNER rowV4 = GetTcpV4Connection(processId, localAddress, localPort,
                remoteAddress, remotePort);

            if (rowV4 != null)
            {
                return true;
            }

            MIB_TCP6ROW_OWNER rowV6 = GetTcpV6Connection(processId, localAddress, localPort,
                remoteAddress, remotePort);

            if (rowV6 != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Any failure gives false. With throwException false the lookup returns null and the
        /// HostName access throws, which the same catch turns into false.
        /// </summary>
        public static bool HasDnsEntry(string hostName, bool throwException = true)
        {
            try
            {
                string hostname = NetworkUtilities.DnsGetHostEntry(hostName, throwException).HostName;
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Counts only active TCP listeners and UDP listeners, not established client connections.
        /// Ports are merged across address families, deduplicated and sorted ascending, so a port
        /// bound on both IPv4 and IPv6 appears once.
        /// </summary>
        public static int[] PortsInUse()
        {
            IPGlobalProperties ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();

            return
                ipGlobalProperties.GetActiveTcpListeners()
                    .Concat(ipGlobalProperties.GetActiveUdpListeners())
                        .Select(p => p.Port)
                        .Distinct()
                        .OrderBy(p => p)
                        .ToArray();
        }

        /// <summary>
        /// Rebuilds the whole list on each call, so repeated checks each query the system again.
        /// </summary>
        public static bool PortIsInUse(int port)
        {
            return PortsInUse().Contains(port);
        }

        //The following technique guarantees that a free port number will be returned,
        //because the TcpListener class binds the port number (unlike IPGlobalProperties.GetActiveTcpListeners.)  
        public static int GetFreeTcpPort()
        {
            // Port 0 lets the OS pick an unused port. ExclusiveAddressUse keeps other sockets from
            // binding that port while this listener holds it.
            TcpListener l = new TcpListener(IPAddress.Any, 0);
            l.Server.ExclusiveAddressUse = true;
            l.Start();
            try
            {
                // The port is read before Stop in the finally block releases the socket, so the
                // number returned is no longer bound by this method.
                return ((IPEndPoint)l.LocalEndpoint).Port;
            }
            finally
            {
                l.Stop();
            }
        }

        /// <summary>
        /// Returns the IPv4 form of an IPv4-mapped IPv6 address. When the library call throws, the
        /// last four bytes are assembled by hand.
        /// </summary>
        public static IPAddress MapToIPv4(IPAddress ipAddress)
        {
            // MapToIPv4 method not supported on Windows platforms!
            try
            {
                return ipAddress.MapToIPv4();
            }
            catch
            {
                // this IPv6 address is actually a 4 byte address, so map it manually to AddressFamily.InterNetwork
                byte[] b = ipAddress.GetAddressBytes();
                long one = b[12] & 0xFF & 0xFF;
                long two = (b[13] & 0xFF) << 8 & 0xFF00;
                long three = (b[14] & 0xFF) << 16 & 0xFF0000;
                long four = (b[15] & 0xFF) << 24 & 0xFF000000;

                var newIPAddress = new IPAddress(one | two | three | four);

                System.Diagnostics.Debug.Assert(newIPAddress.AddressFamily == AddressFamily.InterNetwork);

                return newIPAddress;
            }
        }

        public static string GenerateFakeIp(long hostNumber)
        {
            //We're guaranteed not to collide with IP addresses created for other purposes, because
            //127.0.0.x is loopback, 127.127.0.x ixx used for VM RA Server.
            //Note: this code does not work for calculating very small numbers - let's hope no one tries to generate
            //a return address in the 127.127.2.x range.

            int thirdNum = 3;

            while (hostNumber > 255)
            {
                thirdNum++;
                hostNumber -= 255;
            }

            return "127.127." + thirdNum + "." + hostNumber;
        }


        /// <summary>
        /// Zero-pads to seven digits, so 42 becomes "host-0000042". Longer numbers are not
        /// truncated: 12345678 gives "host-12345678".
        /// </summary>
        public static string GenerateFakeHostName(long hostNumber)
        {
            return String.Format("host-{0:D7}", hostNumber);
        }

        /// <summary>
        /// Recognizes both fake forms above plus names ending in ".dummyhost.com". The name pattern
        /// needs exactly seven digits, so "host-12345678" is not recognized. The prefix and suffix
        /// checks are case-sensitive, while the regex ignores case.
        /// </summary>
        public static bool IsFakeHostOrIp(string hostOrIp)
        {
            return hostOrIp.StartsWith("127.127.") ||
                Regex.IsMatch(hostOrIp, @"^host-\d{7}$", RegexOptions.IgnoreCase) ||
                hostOrIp.EndsWith(".dummyhost.com");
        }

        /// <summary>
        /// Same result as HostFromFdqn for non-null input, using IndexOf instead of Split: "a.b.c"
        /// gives "a", and "nodot" is returned unchanged.
        /// </summary>
        public static string GetHostnameFromFQDN(string hostnameFqdn)
        {
            int first_period_pos = hostnameFqdn.IndexOf('.');
            if (first_period_pos == -1)
                return hostnameFqdn;
            return hostnameFqdn.Substring(0, first_period_pos);
        }

        /// <summary>
        /// Checks if the tcp port is a valid tcp port
        /// </summary>
        /// <param name="tcpPort"></param>
        /// <returns></returns>
        public static bool IsValidTcpPort(int tcpPort)
        {
            //http://www.iana.org/assignments/port-numbers
            if (tcpPort > 0 && tcpPort <= 0xFFFF)
            {
                // Port 0 is rejected, so the accepted range is 1 through 65535.
                return true;
            }
            return false;
        }

        /// <summary>
        /// Turns on TCP keep-alive with both intervals in milliseconds. If either value is 0 the
        /// socket is left unchanged.
        /// </summary>
        public static void ConfigKeepAlive(this Socket socket, uint keepAliveFirstProbeTimeMs, uint keepAliveProbesIntervalMs)
        {
            if (keepAliveFirstProbeTimeMs == 0 || keepAliveProbesIntervalMs == 0)
            {
                return;
            }

            // The KeepAliveValues control code takes three 4-byte values: the on flag, the idle
            // time before the first probe, and the probe interval. For 5000 and 1000 the 12-byte
            // buffer holds 1, 5000 and 1000 at offsets 0, 4 and 8, in BitConverter's machine byte
            // order.
            uint keepAliveOn = 1;
            int size = System.Runtime.InteropServices.Marshal.SizeOf(keepAliveOn) * 3;
            var keepAliveValues = new byte[size];
            System.BitConverter.GetBytes(keepAliveOn).CopyTo(keepAliveValues, 0);
            System.BitConverter.GetBytes(keepAliveFirstProbeTimeMs).CopyTo(keepAliveValues, System.Runtime.InteropServices.Marshal.SizeOf(keepAliveOn));
            System.BitConverter.GetBytes(keepAliveProbesIntervalMs).CopyTo(keepAliveValues, System.Runtime.InteropServices.Marshal.SizeOf(keepAliveOn) * 2);
            // The output buffer is null because no data is read back.
            socket.IOControl(IOControlCode.KeepAliveValues, keepAliveValues, null);
        }

        public static string RenderAdapter(NetworkAdapter[] networkAdapters)
        {
            if (networkAdapters == null)
            {
                return "";
            }
            else
            {
                var sb = new StringBuilder();
                foreach (var networkAdapter in networkAdapters)
                {
                    if (networkAdapter.NetworkAddress != null)
                    {
                        foreach (var networkAddress in networkAdapter.NetworkAddress)
                        {
                            sb.AppendFormat("<{0}>", networkAddress.Address);
                        }
                    }
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Returns this computer's host name.
        /// </summary>
        /// <returns>the fully qualified domain name of the local host </returns>
        public static string DnsGetHostName()
        {
            // Returns whatever Dns.GetHostName reports, inside a timing scope. GetHostFQDN appends
            // the domain suffix when it is missing.
            using (Timed.Block("DnsGetHostName"))
            {
                return Dns.GetHostName();
            }
        }

        // May include the domain
        private static string s_LocalHostFDQN = null;

        /// <summary>
        /// Computed on the first call and cached in s_LocalHostFDQN for the life of the process.
        /// The domain comes from the local IP configuration, not DNS, and is appended unless the
        /// name already ends with "." plus the domain. With an empty domain the suffix is just ".",
        /// so "pc" becomes "pc.".
        /// </summary>
        public static string GetHostFQDN()
        {
            if (s_LocalHostFDQN == null)
            {
                string fqdn = IPGlobalProperties.GetIPGlobalProperties().DomainName;
                string hostname = Dns.GetHostName();
                fqdn = "." + fqdn;
                if (!hostname.EndsWith(fqdn))
                {
                    hostname += fqdn;
                }

                s_LocalHostFDQN = hostname;
            }
            return s_LocalHostFDQN;
        }

        /// <summary>
        /// Timed wrapper; exceptions from Dns.GetHostAddresses reach the caller.
        /// </summary>
        public static IPAddress[] DnsGetHostAddresses(string hostname)
        {
            using (Timed.Block("DnsGetHostAddresses"))
            {
                return Dns.GetHostAddresses(hostname);
            }
        }

        /// <summary>
        /// Declared before s_LocalHostIpAddresses because static initializers run in textual order
        /// and that field resolves this name.
        /// </summary>
        private static string s_localHostName = Dns.GetHostName();

        /// <summary>
        /// Resolved once at type initialization. A failed lookup is logged and leaves null instead
        /// of failing type initialization.
        /// </summary>
        private static IPAddress[] s_LocalHostIpAddresses = GetHostAddressesWithErrorMessage(s_localHostName);

        /// <summary>
        /// With throwException true, the original exception is rethrown unchanged. Otherwise it is
        /// written to debug output and null is returned, so callers passing false must handle null.
        /// </summary>
        public static IPHostEntry DnsGetHostEntry(string host, bool throwException = true)
        {
            using (Timed.Block("DnsGetHostEntry"))
            {
                try
                {
                    return Dns.GetHostEntry(host);
                }
                catch (Exception ex)
                {
                    if (throwException)
                    {
                        throw;
                    }

                    DebuggingNoTranslate.OutputDebugString(String.Format(
                        "DnsGetHostEntry: Exception={0}, host={1}",
                        ex, host));

                    return null;
                }
            }
        }

        /// <summary>
        /// Reverse lookup of an address. Unlike the string overload, it always lets failures throw.
        /// </summary>
        public static IPHostEntry DnsGetHostEntry(IPAddress ip)
        {
            using (Timed.Block("DnsGetHostEntry"))
            {
                return Dns.GetHostEntry(ip);
            }
        }

        /// <summary>
        /// Strips any ":port" first, then returns the text after the first dot:
        /// "web.corp.local:8080" gives "corp.local". IP literals and dotless names give null.
        /// </summary>
        public static string GetHostDomain(string hostname)
        {
            using (Timed.Block("GetHostDomain"))
            {
                hostname = NetworkUtilities.ParseHost(hostname);
                if (IPAddress.TryParse(hostname, out _))
                {
                    return null;
                }

                Match m = Regex.Match(hostname, @"[.](.*)$");
                if (m.Success)
                {
                    return m.Groups[1].Value;
                }

                return null;
            }
        }

        /// <summary>
        /// Resolves the empty name, i.e. the local machine, and lowercases the DNS host name.
        /// </summary>
        public static string LocalhostDomainQualifiedName(bool throwException = true)
        {
            using (Timed.Block("LocalhostDomainQualifiedName"))
            {
                return NetworkUtilities.DnsGetHostEntry("", throwException).HostName.ToLower();
            }
        }

        /// <returns>One of the known IPAddresses, possibly nul.  On lookup error, throws exception</returns>
        public static IPAddress GetPreferredIpViaDns(string hostOrIp, string preferredIpHint = null)
        {
            // The hint is forwarded unchanged, so a hint that parses as an IP is returned even if
            // DNS did not report it.
            using (Timed.Block("GetPreferredIpViaDns"))
            {
                return NetworkUtilities.GetPreferredIpAddress(NetworkUtilities2.GetIpAddresses(hostOrIp), preferredIpHint);
            }
        }

        private static Int32 IpCompare(IPAddress x1, IPAddress y1)
        {
            if (x1.AddressFamily == AddressFamily.InterNetwork && y1.AddressFamily == AddressFamily.InterNetwork)
            {
                string x = x1.ToString();
                string y = y1.ToString();
                return x.Split('.').Zip(y.Split('.'), (p, l) => Int32.Parse(p).CompareTo(Int32.Parse(l))).FirstOrDefault(i => i != 0);
            }
            else if (x1.AddressFamily == AddressFamily.InterNetworkV6 && y1.AddressFamily == AddressFamily.InterNetworkV6)
            {
                String x = x1.ToString();
                String y = y1.ToString();
                // IPv6 groups are compared as text with string.CompareTo, not as hexadecimal
                // numbers.
                return x.Split(':').Zip(y.Split(':'), (p, l) => p.CompareTo(l)).FirstOrDefault(i => i != 0);
            }
            else if (x1.AddressFamily == AddressFamily.InterNetwork)
            {
                return -1;
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// Sorts entries in place, reordering the caller's array. A hint that parses as an IP is
        /// returned at once; otherwise it is a case-insensitive regex and the first matching
        /// address wins. Without a match, the first address of each class in sorted order is kept,
        /// and the choice is public IPv4, private IPv4, public IPv6, then site-local IPv6, or null.
        /// </summary>
        public static IPAddress GetPreferredIpAddress(IPAddress[] entries, string preferredIpHint = null)
        {
            using (Timed.Block("GetPreferredIpAddress"))
            {
                Array.Sort(entries, IpCompare);

                IPAddress matched = null;
                IPAddress privateIpv4 = null;
                IPAddress publicIpv4 = null;
                IPAddress publicIpv6 = null;
                IPAddress privateIpv6 = null;

                if (!StringUtilities.IsNullOrWhiteSpace(preferredIpHint))
                {
                    if (IPAddress.TryParse(preferredIpHint, out var preferred))
                    {
                        return preferred;
                    }

                    foreach (var address in entries)
                    {
                        // The hint is a regular expression, e.g. "^10\." selects the first
                        // 10.x.x.x address in sorted order.
                        if (Regex.Match(address.ToString(), preferredIpHint, RegexOptions.IgnoreCase).Success)
                        {
                            matched = address;
                            break;
                        }
                    }
                }

                // Find a non-loopback IP address, preferably IPv4.

                foreach (var address in entries)
                {
                    // Loopback addresses and any address whose first byte is 127 are skipped,
                    // which also removes the 127.127.x.y addresses made by GenerateFakeIp.
                    byte[] bytes = address.GetAddressBytes();

                    if (IPAddress.IsLoopback(address) || bytes[0] == 127)
                    {
                        continue;
                    }

                    if (address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        if ((bytes[0] == 192 && bytes[1] == 168) ||
                            (bytes[0] == 172 && bytes[1] >= 16 && bytes[1] <= 31) ||
                            (bytes[0] == 169 && bytes[1] == 254) ||
                            (bytes[0] == 10))
                        {
                            // Keeps the first hit, which after sorting is the lowest address of
                            // its class.
                            privateIpv4 = privateIpv4 ?? address;
                        }
                        else
                        {
                            publicIpv4 = publicIpv4 ?? address;
                        }
                    }
                    else if (address.AddressFamily == AddressFamily.InterNetworkV6)
                    {
                        // Link-local, multicast and Teredo IPv6 addresses are never chosen;
                        // site-local ones rank last.
                        if (address.IsIPv6LinkLocal || address.IsIPv6Multicast || address.IsIPv6Teredo)
                        {
                            continue;
                        }

                        if (address.IsIPv6SiteLocal)
                        {
                            privateIpv6 = privateIpv6 ?? address;
                        }
                        else
                        {
                            publicIpv6 = publicIpv6 ?? address;
                        }
                    }
                }

                return matched ?? publicIpv4 ?? privateIpv4 ?? publicIpv6 ?? privateIpv6;
            }
        }

        /// <summary>
        /// Tries, in order, ipAddressOrName as an IP literal, ipAddressOrName resolved through DNS,
        /// then host resolved through DNS. The chosen list goes to GetPreferredIpAddress with the
        /// hint. Any exception, including a failed lookup of host, gives null.
        /// </summary>
        private static IPAddress DetermineIpAddress(string host, string ipAddressOrName, string preferredIpHint = null)
        {
            using (Timed.Block("DetermineIpAddress"))
            {
                try
                {
                    if (!String.IsNullOrWhiteSpace(ipAddressOrName))
                    {
                        try
                        {
                            if (IPAddress.TryParse(ipAddressOrName, out var ip))
                            {
                                return ip;
                            }
                        }
                        catch { }
                    }

                    IPAddress[] entries = null;
                    try
                    {
                        if (!String.IsNullOrWhiteSpace(ipAddressOrName))
                        {
                            entries = NetworkUtilities.DnsGetHostAddresses(ipAddressOrName);
                        }
                    }
                    catch { }

                    // An empty answer for ipAddressOrName falls back to host just as a failed
                    // lookup does.
                    if (entries == null || entries.Length == 0)
                    {
                        entries = NetworkUtilities.DnsGetHostAddresses(host);
                    }

                    return GetPreferredIpAddress(entries, preferredIpHint);
                }
                catch
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Chooses from addresses recorded in sysInfo rather than DNS, with Ethernet adapters
        /// first. The first non-loopback IPv4 wins, whether private or public. IPv6 is used only
        /// when there is no IPv4, public before site-local. Any exception yields null.
        /// </summary>
        private static IPAddress NewDetermineIpAddress(SystemInformation sysInfo, string host)
        {
            using (Timed.Block("NewDetermineIpAddress"))
            {
                try
                {
                    IPAddress ipv4 = null;
                    IPAddress publicIpv6 = null;
                    IPAddress privateIpv6 = null;

                    foreach (var address in ExternallyAccessibleIpAddresses(sysInfo))
                    {
                        if (IPAddress.IsLoopback(address))
                        {
                            continue;
                        }

                        if (address.AddressFamily == AddressFamily.InterNetwork)
                        {
                            ipv4 ??= address;
                        }
                        else if (address.AddressFamily == AddressFamily.InterNetworkV6)
                        {
                            if (address.IsIPv6LinkLocal || address.IsIPv6Multicast || address.IsIPv6Teredo)
                            {
                                continue;
                            }

                            if (address.IsIPv6SiteLocal)
                            {
                                privateIpv6 ??= address;
                            }
                            else
                            {
                                publicIpv6 ??= address;
                            }
                        }
                    }

                    return ipv4 ?? publicIpv6 ?? privateIpv6;
                }
                catch
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Reverse DNS lookup. Any failure, or a null entry, gives null instead of an exception.
        /// </summary>
        private static string DetermineHostName(IPAddress ip)
        {
            using (Timed.Block("DetermineHostName"))
            {
                try
                {
                    IPHostEntry entry = NetworkUtilities.DnsGetHostEntry(ip);

                    if (entry != null)
                    {
                        return entry.HostName;
                    }

                    return null;
                }
                catch
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Forwards to the SystemInformation overload through sysInfo.SystemInfo.
        /// </summary>
        public static bool NewHostIdentifyingInfo(ISystemInformation sysInfo, out string domainQualifiedHostName,
            out string hostName, out IPAddress ipAddress)
        {
            return NewHostIdentifyingInfo(sysInfo.SystemInfo, out domainQualifiedHostName, out hostName, out ipAddress);
        }

        /// <returns>True if successful</returns>
        public static bool NewHostIdentifyingInfo(
            SystemInformation sysInfo,
            out string domainQualifiedHostName,
            out string hostName,
            out IPAddress ipAddress)
        {
            using (Timed.Block("NewHostIdentifyingInfo"))
            {
                // hostName comes from the inventory's computer name. The FQDN joins DNSHostName
                // and Domain with a dot; a null Domain concatenates as empty, giving e.g. "pc.".
                hostName = sysInfo.ComputerName;

                domainQualifiedHostName = sysInfo.DNSHostName + "." + sysInfo.Domain;

                // The address is looked up from the same inventory with the computer name, and the
                // name resolved there is discarded. Names always return true here, even when no
                // address was found.
                return NetworkUtilities.NewHostIdentifyingInfo(sysInfo, hostName, out _, out ipAddress);
            }
        }

        /// <summary>
        /// Like Dns.GetHostAddresses, but failures are logged to debug output and turned into null,
        /// so the static initializer that uses it cannot throw on a DNS failure.
        /// </summary>
        private static IPAddress[] GetHostAddressesWithErrorMessage(string host)
        {
            try
            {
                return Dns.GetHostAddresses(host);
            }
            catch (Exception ex)
            {
                DebuggingNoTranslate.OutputDebugString(String.Format(
                    "GetHostAddressesWithErrorMessage: Exception={0}, host={1}",
                    ex, host));

                return null;
            }
        }

        /// <summary>
        /// Unknown host types, including empty or null input, return false with both outputs null.
        /// </summary>
        public static bool NewHostIdentifyingInfo(SystemInformation sysInfo, string hostOrIp,
            out string hostName, out IPAddress ipAddress)
        {
            using (Timed.Block("NewHostIdentifyingInfo"))
            {
                hostName = null;
                ipAddress = null;

                UriHostNameType hostType = Uri.CheckHostName(hostOrIp);

                if (hostType == UriHostNameType.Unknown)
                {
                    return false;
                }

                // For names, local names are replaced by the cached local host name and the
                // address comes from the inventory. The method returns true even when that address
                // is null.
                if (hostType == UriHostNameType.Basic ||
                    hostType == UriHostNameType.Dns)
                {
                    if (NetworkUtilities2.IsLocalHost(hostOrIp, throwOnLookupError: true))
                    {
                        hostName = s_localHostName;
                    }
                    else
                    {
                        hostName = hostOrIp;
                    }

                    ipAddress = NetworkUtilities.NewDetermineIpAddress(sysInfo, hostName);

                    return true;
                }
                else
                {
                    // IPv4 and IPv6 literals are parsed. Loopback switches to the DNS-based
                    // HostIdentifyingInfo for the local host name, with no ipAddressOrName or
                    // hint.
                    ipAddress = IPAddress.Parse(hostOrIp);

                    if (IPAddress.IsLoopback(ipAddress))
                    {
                        // Have to get internal IP address
                        return HostIdentifyingInfo(s_localHostName, out hostName, out ipAddress, null, null);
                    }

                    // NOTE: this may fail if name resolution (reverse) is set up incorrectly.
                    hostName = NetworkUtilities.DetermineHostName(ipAddress);

                    // True even when the reverse lookup found nothing and hostName is null.
                    return true;
                }
            }
        }

        /// <summary>
        /// Returns every address of every adapter in sysInfo, with no filtering. Ethernet addresses
        /// are inserted at the front, so later Ethernet adapters end up first: Wi-Fi [w1], Ethernet
        /// [e1], Ethernet [e2] yield [e2, e1, w1].
        /// </summary>
        public static List<IPAddress> ExternallyAccessibleIpAddresses(SystemInformation sysInfo)
        {
            using (Timed.Block("ExternallyAccessibleIpAddresses"))
            {
                var all = new List<IPAddress>();

                foreach (var adapter in sysInfo.Adapters)
                {
                    var local = new List<IPAddress>();

                    foreach (var iAddress in adapter.NetworkAddress)
                    {
                        local.Add(iAddress.Address);
                    }

                    // InterfaceType is a uint from the inventory, compared with the numeric value
                    // of NetworkInterfaceType.Ethernet.
                    if (adapter.InterfaceType == (uint)NetworkInterfaceType.Ethernet)
                    {
                        all.InsertRange(0, local);
                    }
                    else
                    {
                        all.AddRange(local);
                    }
                }

                return all;
            }
        }

        /// <summary>
        /// Queries system information for hostname, then runs HostIdentifyingInfo with
        /// ipAddressOrName and no hint. Only the address is kept, and it is null when
        /// identification fails.
        /// </summary>
        public static IPAddress BestHostIpAddress(string hostname, string ipAddressOrName)
        {
            using (Timed.Block("BestHostIpAddress"))
            {
                var sysInfo = SystemInformationClassFactory.GetSystemInformation(hostname, null, null, null, SystemInfoItem.Default,
                    SystemInfoItem.RemoteSessionCount | SystemInfoItem.IdlePercent, SystemInfoOption.None, true); // Only used to get hostname data

                HostIdentifyingInfo(sysInfo, out _, out _, out IPAddress ipAddress, ipAddressOrName);

                return ipAddress;
            }
        }

        /// <summary>
        /// Forwards via sysInfo.SystemInfo; preferredIpHint keeps its default of null.
        /// </summary>
        public static bool HostIdentifyingInfo(ISystemInformation sysInfo, out string domainQualifiedHostName,
            out string hostName, out IPAddress ipAddress, string ipAddressOrName)
        {
            return HostIdentifyingInfo(sysInfo.SystemInfo, out domainQualifiedHostName, out hostName,
                out ipAddress, ipAddressOrName);
        }

        /// <returns>True if successful</returns>
        public static bool HostIdentifyingInfo(
            SystemInformation sysInfo, 
            out string domainQualifiedHostName, 
            out string hostName, 
            out IPAddress ipAddress,
            string ipAddressOrName,
            string preferredIpHint = null)
        {
            using (Timed.Block("HostIdentifyingInfo"))
            {
                hostName = sysInfo.ComputerName;

                // A null Domain leaves the qualified name as DNSHostName alone, with no trailing
                // dot.
                if (sysInfo.Domain == null)
                {
                    domainQualifiedHostName = sysInfo.DNSHostName;
                }
                else
                {
                    domainQualifiedHostName = sysInfo.DNSHostName + "." + sysInfo.Domain;
                }

                string host;

                // Tries the DNS-based overload with the qualified name and hint first, then the
                // bare computer name without the hint. The host name resolved by either call is
                // discarded, so hostName stays the inventory's computer name.
                bool ok = NetworkUtilities.HostIdentifyingInfo(
                    domainQualifiedHostName, out host, out ipAddress, ipAddressOrName, preferredIpHint);

                if (!ok)
                {
                    ok = NetworkUtilities.HostIdentifyingInfo(hostName, out host, out ipAddress, ipAddressOrName);
                }

                return ok;
            }
        }

        /// <summary>
        /// Determine who we are.
        /// </summary>
        /// <param name="ipAddressOrName">null or may be blank to indicate none</param>
        /// <param name="preferredIpHint">null or may be blank to indicate none</param>
        /// <returns></returns>
        public static bool HostIdentifyingInfo(
            string hostOrIp, 
            out string hostName, 
            out IPAddress ipAddress, 
            string ipAddressOrName, 
            string preferredIpHint = null)
        {
            using (Timed.Block("HostIdentifyingInfo"))
            {
                hostName = null;
                ipAddress = null;

                // Unknown host types, including empty or null input, return false with both
                // outputs null.
                UriHostNameType hostType = Uri.CheckHostName(hostOrIp);

                if (hostType == UriHostNameType.Unknown)
                {
                    return false;
                }

                if (hostType == UriHostNameType.Basic ||
                    hostType == UriHostNameType.Dns)
                {
                    if (NetworkUtilities2.IsLocalHost(hostOrIp, throwOnLookupError: true))
                    {
                        hostName = s_localHostName;
                    }
                    else
                    {
                        hostName = hostOrIp;
                    }

                    // Local names go through DetermineIpAddress using the cached local host name,
                    // so ipAddressOrName and the hint still apply.
                    ipAddress = NetworkUtilities.DetermineIpAddress(hostName, ipAddressOrName, preferredIpHint);

                    // Fallback only for the local host. It scans Wi-Fi and Ethernet interfaces,
                    // whatever their status, for IPv4 addresses that IsLocalHost does not treat as
                    // local. The loop never breaks, so the last qualifying address wins.
                    // Exceptions are logged and leave ipAddress null.
                    if (ipAddress == null && hostName == s_localHostName)
                    {
                        // If we can't determine the host name, use the IP of the Wifi/Ethernet internal interface that
                        // seems to have a legit address.
                        try
                        {
                            foreach (NetworkInterface network in NetworkInterface.GetAllNetworkInterfaces())
                            {
                                if (network.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 ||
                                    network.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                                {
                                    foreach (var unicastIPAddressInformation in network.GetIPProperties().UnicastAddresses)
                                    {
                                        if (unicastIPAddressInformation.Address.AddressFamily == AddressFamily.InterNetwork)
                                        {
                                            if (!NetworkUtilities2.IsLocalHost(unicastIPAddressInformation.Address.ToString(), throwOnLookupError: true))
                                            {
                                                ipAddress = unicastIPAddressInformation.Address;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            DebuggingNoTranslate.OutputDebugString(String.Format(
                                "HostIdentifyingInfo: Exception={0}", ex));
                        }
                    }

                    // For names, the result reports whether an address was found; hostName is set
                    // even when it is false.
                    return ipAddress != null;
                }
                else
                {
                    ipAddress = IPAddress.Parse(hostOrIp);

                    // Loopback literals recurse with the local host name, which normally
                    // classifies as a name, so the recursion takes the name branch.
                    // ipAddressOrName is passed on, but the hint is not.
                    if (IPAddress.IsLoopback(ipAddress))
                    {
                        // Have to get internal IP address
                        return HostIdentifyingInfo(s_localHostName, out hostName, out ipAddress, ipAddressOrName);
                    }

                    // NOTE: this may fail if name resolution (reverse) is set up incorrectly.
                    hostName = NetworkUtilities.DetermineHostName(ipAddress);

                    // Non-loopback literals return true even when the reverse lookup leaves
                    // hostName null.
                    return true;
                }
            }
        }

        /// <summary>
        /// Local hosts use Environment.Is64BitOperatingSystem. Remote hosts open HKLM through the
        /// remote registry, where the first processor's Identifier decides: containing "x86" gives
        /// false, containing "64" gives true, e.g. "AMD64 Family ..." gives true. Otherwise, or
        /// when reading it throws, the presence of Software\Wow6432Node decides.
        /// </summary>
        public static bool Is64BitOperatingSystem(string hostname, out bool isLocal)
        {
            using (Timed.Block("Is64BitOperatingSystem"))
            {
                isLocal = NetworkUtilities2.IsLocalHost(hostname, throwOnLookupError: true);

                if (isLocal)
                {
                    return Environment.Is64BitOperatingSystem;
                }
                else
                {
                    using (RegistryKey rk = isLocal ? Registry.LocalMachine :
                        RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, hostname))
                    {
                        try
                        {
                            using (var registryKey = rk.OpenSubKey(@"HARDWARE\DESCRIPTION\System\CentralProcessor\0"))
                            {
                                string procarc = (string)registryKey.GetValue("Identifier");

                                if (procarc.Contains("x86"))
                                {
                                    return false;
                                }
                                else if (procarc.Contains("64"))
                                {
                                    return true;
                                }
                            }
                        }
                        catch { }

                        // A missing key gives false. Errors opening this key, or the remote base
                        // key above, are not caught and reach the caller.
                        using (var registryKey = rk.OpenSubKey(@"Software\Wow6432Node"))
                        {
                            return registryKey != null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same check, discarding whether the host was local.
        /// </summary>
        public static bool Is64BitOperatingSystem(string hostname)
        {
            using (Timed.Block("Is64BitOperatingSystem"))
            {
                return NetworkUtilities.Is64BitOperatingSystem(hostname, out _);
            }
        }

        /// <summary>
        /// An explicit port is kept, otherwise defaultPort is added. With 443, "server" gives
        /// "server:443", "server:80" stays, and bare "fe80::1" becomes "[fe80::1]:443".
        /// </summary>
        public static string AddDefaultPort(string hostOrIp, int defaultPort)
        {
            using (Timed.Block("AddDefaultPort"))
            {
                NetworkUtilities.ParseHostAndPort(hostOrIp, defaultPort, out var host, out var port);

                return NetworkUtilities.CombineHostAndPort(host, port);
            }
        }

        public static string ParseHost(string hostOrIpWithOptionalPort)
        {
            using (Timed.Block("ParseHost"))
            {
                // The default port 0 is discarded. "[::1]:80" gives "::1", but a bracketed literal
                // without a port, like "[::1]", matches neither pattern and is returned unchanged.
                NetworkUtilities.ParseHostAndPort(hostOrIpWithOptionalPort, 0, out hostOrIpWithOptionalPort, out _);
                return hostOrIpWithOptionalPort;
            }
        }

        public static bool IsIpAddress(string host)
        {
            var hostname = NetworkUtilities.ParseHost(host);
            var type = Uri.CheckHostName(hostname);

            return (type == UriHostNameType.IPv4 && hostname.Count(c => c == '.') == 3) || type == UriHostNameType.IPv6;
        }

        /// <summary>
        /// True for single-label and dotted DNS names once the port is removed. IP literals and
        /// unparseable text give false.
        /// </summary>
        public static bool IsComputerName(string host)
        {
            var hostname = NetworkUtilities.ParseHost(host);
            var type = Uri.CheckHostName(hostname);

            return type == UriHostNameType.Basic || type == UriHostNameType.Dns;
        }

        /// <summary>
        /// Verifies the provided hostname.
        /// </summary>
        /// <param name="hostOrIpWithOptionalPort">The hostname to verify.</param>
        /// <returns>true if hostname is valid; otherwise false.</returns>
        public static bool IsValidHostOrIpWithOptionalPort(string hostOrIpWithOptionalPort)
        {
            if (String.IsNullOrEmpty(hostOrIpWithOptionalPort))
            {
                return false;
            }

            string hostOrIp;
            int port;
            try
            {
                // Default port 1 lets a bare host pass the range check below. "host:0" and
                // "host:70000" fail the range check. "host:99999999999" makes Int32.Parse throw
                // OverflowException, which gives false.
                NetworkUtilities.ParseHostAndPort(hostOrIpWithOptionalPort, 1, out hostOrIp, out port);
            }
            catch (OverflowException)
            {
                return false;
            }

            return Uri.CheckHostName(hostOrIp) != UriHostNameType.Unknown && port > 0 && port <= 0xFFFF;
        }

        /// <summary>
        /// Tries a bracketed IPv6 form first, then host:port where the host has no colon; anything
        /// else becomes the host with defaultPort. "[::1]:8080" gives "::1" and 8080, and
        /// "server:80" gives "server" and 80. "fe80::1" fails both patterns because of its colons
        /// and is returned whole. Null input throws from Regex.Match.
        /// </summary>
        public static void ParseHostAndPort(string hostOrIpWithOptionalPort, int defaultPort, out string host, out int port)
        {
            using (Timed.Block("ParseHostAndPort"))
            {
                // IPv6
                Match m = Regex.Match(hostOrIpWithOptionalPort, @"^\[(.*)\]:(\d+)$");

                if (m.Success)
                {
                    host = m.Groups[1].Value;
                    // \d+ admits only digits, so Int32.Parse can fail only with OverflowException
                    // above Int32.MaxValue. No port range is enforced here.
                    port = Int32.Parse(m.Groups[2].Value);
                    return;
                }

                // dotted-decimal, computer name
                m = Regex.Match(hostOrIpWithOptionalPort, @"^([^:]+):(\d+)$");

                if (m.Success)
                {
                    host = m.Groups[1].Value;
                    port = Int32.Parse(m.Groups[2].Value);
                    return;
                }

                host = hostOrIpWithOptionalPort;
                port = defaultPort;
            }
        }

        /// <summary>
        /// Inverse of ParseHostAndPort. IPv4 addresses and names get "host:port", and unbracketed
        /// IPv6 literals are wrapped, so "::1" with 80 gives "[::1]:80".
        /// </summary>
        public static string CombineHostAndPort(string hostOrIp, int port)
        {
            using (Timed.Block("CombineHostAndPort"))
            {
                if (IPAddress.TryParse(hostOrIp, out var ip))
                {
                    if (ip.AddressFamily == AddressFamily.InterNetwork || (hostOrIp.StartsWith("[", StringComparison.InvariantCulture) && hostOrIp.EndsWith("]", StringComparison.InvariantCulture)))
                    {
                        return hostOrIp + ":" + port;
                    }

                    return "[" + hostOrIp + "]:" + port;
                }

                return hostOrIp + ":" + port;
            }
        }

        public static void GetMacAddressAndSubnet(ISystemInformation sysInfo, string ipAddress, out string macAddress, out string subnetMask)
        {
            // Forwards via sysInfo.SystemInfo.
            GetMacAddressAndSubnet(sysInfo.SystemInfo, ipAddress, out macAddress, out subnetMask);
        }

        public static void GetMacAddressAndSubnet(SystemInformation sysInfo, string ipAddress, out string macAddress, out string subnetMask)
        {
            // Both outputs start empty and stay empty when nothing matches or anything throws; the
            // failure is only written to debug output.
            macAddress = "";
            subnetMask = "";

            try
            {
                // On Linux the local interfaces are scanned. An Up Ethernet or Wi-Fi address
                // matches if DNS lists it for ipAddress or its text equals ipAddress, and that
                // interface's MAC and IPv4 mask are taken.
                if (OperatingSystemVersionExtensions.IsLinux())
                {
                    // Resolved once before the loop. If this lookup throws, the outer catch leaves
                    // both outputs empty.
                    IPHostEntry ipEntry = Dns.GetHostEntry(ipAddress);
                    NetworkInterface[] allNetworkInterfaces = NetworkInterface.GetAllNetworkInterfaces();

                    bool found = false;
                    foreach (NetworkInterface cNic in allNetworkInterfaces)
                    {
                        if (cNic.OperationalStatus == OperationalStatus.Up)
                        {
                            if (cNic.NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
                                cNic.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                            {
                                UnicastIPAddressInformationCollection ips = cNic.GetIPProperties().UnicastAddresses;

                                for (int i = 0; i < ips.Count; i++)
                                {
                                    UnicastIPAddressInformation ip = ips[i];
                                    if (ipEntry.AddressList.Contains(ip.Address) || ipAddress == ip.Address.ToString())
                                    {
                                        macAddress = cNic.GetPhysicalAddress().ToString();
                                        subnetMask = ip.IPv4Mask.ToString();
                                        found = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    if (!found)
                    {
                        // Reports through an assertion when no interface matched; the outputs stay
                        // empty then.
                        DebuggingNoTranslate.AlwaysAssert(found, "The local addresses are not found in DNS");
                    }
                }
                else
                {
                    // Elsewhere the inventory adapters are searched, comparing with
                    // NetworkUtilities2.EqualsSansScope. ipAddress must parse as an IP, or the
                    // catch leaves both outputs empty.
                    IPAddress addr = IPAddress.Parse(ipAddress);
                    var adaptor = sysInfo.Adapters.FirstOrDefault(a => a.NetworkAddress.Any(na => NetworkUtilities2.EqualsSansScope(na.Address, addr)));
                    if (adaptor != null)
                    {
                        macAddress = adaptor.MACAddress;
                        var matchingAddress = adaptor.NetworkAddress.First(nn => NetworkUtilities2.EqualsSansScope(nn.Address, addr));
                        // A matched address without a subnet sets subnetMask to null rather than
                        // "".
                        subnetMask = matchingAddress?.Subnet?.ToString();
                    }
                }
            }
            catch (Exception)
            {
                DebuggingNoTranslate.OutputDebugString(
                    "GetMacAddressAndSubnet failed: ipAddress=" + ipAddress);
            }
        }

        /// <summary>
        /// Makes the IP string shorter for IPv6 addresses
        /// </summary>
        /// <param name="addr"></param>
        /// <returns></returns>
        public static string Ipv6ShortString(IPAddress addr)
        {
            using (Timed.Block("Ipv6ShortString"))
            {
                // IPv6 addresses lose any "%zone" suffix and gain brackets, so "fe80::1%12"
                // becomes "[fe80::1]". IPv4 text is returned as is.
                string ipAddr = addr.ToString();
                if (addr.AddressFamily == AddressFamily.InterNetworkV6)
                {
                    int zonePos = ipAddr.IndexOf('%');
                    if (zonePos == -1)
                        return "[" + ipAddr + "]";
                    return "[" + ipAddr.Substring(0, zonePos) + "]";
                }
                return ipAddr;
            }
        }

        /// <summary>
        /// Json.NET converter that writes an IPAddress as its string form and reads it back with
        /// IPAddress.Parse. ObjectToJson and both DeserializeJson overloads register it.
        /// </summary>
        public class IPAddressConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                // Subclasses are accepted too, though ReadJson always builds a plain IPAddress.
                return objectType == typeof(IPAddress) || objectType.IsSubclassOf(typeof(IPAddress));
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                IPAddress ipaddline = (IPAddress)value;
                writer.WriteValue(ipaddline.ToString());
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                JToken token = JToken.Load(reader);
                // A JSON null or malformed text makes IPAddress.Parse throw, and DeserializeJson
                // wraps that exception.
                return IPAddress.Parse(token.Value<string>());
            }
        }

        public class IPEndPointConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                return objectType == typeof(IPEndPoint) || objectType.IsSubclassOf(typeof(IPEndPoint));
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                IPEndPoint ipep = (IPEndPoint)value;
                writer.WriteStartObject();

                writer.WritePropertyName("Address");
                serializer.Serialize(writer, ipep.Address);

                writer.WritePropertyName("Port");
                writer.WriteValue(ipep.Port);

                writer.WriteEndObject();
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                JObject jobject = JObject.Load(reader);

                // Both properties must be present; a missing key yields no token, and using it
                // throws.
                var ipAddress = jobject["Address"].ToObject<IPAddress>(serializer);
                var port = jobject["Port"].Value<int>();

                return new IPEndPoint(ipAddress, port);
            }
        }

        public static string ObjectToJson<T>(T obj)
        {
            // Indented output with both converters registered; other settings keep Json.NET
            // defaults.
            JsonSerializerSettings jsett = new JsonSerializerSettings();
            jsett.Converters.Add(new IPAddressConverter());
            jsett.Converters.Add(new IPEndPointConverter());
            jsett.Formatting = Formatting.Indented;

            return JsonConvert.SerializeObject(obj, jsett);
        }

        public static T DeserializeJson<T>(string text, MissingMemberHandling missingMember = MissingMemberHandling.Error)
        {
            // MissingMemberHandling defaults to Error, so a JSON property with no matching member
            // fails. Any failure is rethrown as ApplicationException whose message quotes the
            // whole input, with the original as the inner exception.
            JsonSerializerSettings jsett = new JsonSerializerSettings();
            jsett.MissingMemberHandling = missingMember;
            jsett.Converters.Add(new IPAddressConverter());
            jsett.Converters.Add(new IPEndPointConverter());

            try
            {
                return JsonConvert.DeserializeObject<T>(text, jsett);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(String.Format("text was '{0}'", text), ex);
            }
        }

        public static T DeserializeJson<T>(Stream content, MissingMemberHandling missingMember = MissingMemberHandling.Error)
        {
            string text;
            // Disposing the StreamReader also closes content, so the caller's stream is closed
            // after reading. The text is read whole as UTF-8 so it can be quoted in the error
            // message.
            using (StreamReader sreader = new StreamReader(content, Encoding.UTF8))
            {
                text = sreader.ReadToEnd();
            }

            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.MissingMemberHandling = missingMember;
            // TypeNameHandling.None means "$type" metadata in the text does not choose which types
            // are created.
            settings.TypeNameHandling = Newtonsoft.Json.TypeNameHandling.None;
            settings.Converters.Add(new IPAddressConverter());
            settings.Converters.Add(new IPEndPointConverter());

            try
            {
                return JsonConvert.DeserializeObject<T>(text, settings);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(String.Format("text was '{0}'", text), ex);
            }
        }

        public static IPAddress GetIpAddrInfo(string ip, out NetworkInterface nic, out IPAddressInformation ipInfo)
        {
            // Searches every interface, whatever its status or type, for a unicast address equal
            // to ip under NetworkUtilities2.EqualsSansScope. The first hit sets nic and ipInfo and
            // returns the parsed address. Unparseable or foreign addresses give null for all
            // three.
            if (IPAddress.TryParse(ip, out var ipaddr))
            {
                foreach (NetworkInterface network in NetworkInterface.GetAllNetworkInterfaces())
                {
                    foreach (IPAddressInformation unicastIPAddressInformation in network.GetIPProperties().UnicastAddresses)
                    {
                        if (NetworkUtilities2.EqualsSansScope(ipaddr, unicastIPAddressInformation.Address))
                        {
                            nic = network;
                            ipInfo = unicastIPAddressInformation;
                            return ipaddr;
                        }
                    }
                }
            }

            nic = null;
            ipInfo = null;
            return null;
        }

        public static bool IsValidIpAddressForThisMachine(string ip)
        {
            // True only when ip is assigned to one of this machine's interfaces.
            return NetworkUtilities.GetIpAddrInfo(ip, out _, out _) != null;
        }

        public static bool IsStaticIpAddress(string ip)
        {
            // The answer comes from the owning interface's IPv4 DHCP setting, whatever the address
            // family of ip: not DHCP-enabled means static.
            var addr = NetworkUtilities.GetIpAddrInfo(ip, out NetworkInterface nic, out _);
            DebuggingNoTranslate.AlwaysAssert(addr != null, "Not a valid IP for this machine " + ip);
            var props = nic.GetIPProperties();

            try
            {
                props.GetIPv6Properties();
            }
            catch (NetworkInformationException)
            {
                // attempted to retrieve IPv6 properties for non-IPv6 interface
            }

            _ = addr.AddressFamily;
            return !props.GetIPv4Properties().IsDhcpEnabled;
        }

        /// <summary>
        /// Answers through WMI: the first IP-enabled Win32_NetworkAdapterConfiguration whose
        /// IPAddress list contains the address decides. isDhcp receives the negation of
        /// DHCPEnabled, so the method returns true when DHCP is off. It returns false when DHCP is
        /// on or no configuration matches.
        /// </summary>
        public static bool IsStaticIPAdressViaWMI(string host)
        {
            var addr = NetworkUtilities.GetIpAddrInfo(host, out NetworkInterface nic, out _);

            DebuggingNoTranslate.AlwaysAssert(addr != null, "Not a valid IP for this machine " + host);
            bool isDhcp = false;
            bool found = false;
            using (var clas = new ManagementClass("Win32_NetworkAdapterConfiguration"))
            {
                WmiUtils.WithManagementCollection(clas, objMO =>
                {
                    // found stops later configurations from overwriting the first match.
                    if (!found && (bool)(objMO["ipEnabled"]))
                    {

                        // Each configured address string is parsed and compared with
                        // EqualsSansScope.
                        if ((((string[])(objMO["IPAddress"])).Any(a => NetworkUtilities2.EqualsSansScope(IPAddress.Parse(a), addr))))
                        {
                            isDhcp = !(bool)objMO["DHCPEnabled"];
                            found = true;
                        }

                    }
                }, int.MaxValue);
            }
            return isDhcp;
        }
    }
}
