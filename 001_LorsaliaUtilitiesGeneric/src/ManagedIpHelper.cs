/*
 * Lists IPv4 TCP connections with their owning process ids using the two-call pattern of
 * GetExtendedTcpTable. A first call with no buffer reports the size needed, and a second call
 * fills an unmanaged buffer. Each native row is then copied into a managed TcpRow, and the buffer
 * is freed in every case.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// https://stackoverflow.com/questions/17305050/c-sharp-library-to-get-tcp-connection-information
    /// https://stackoverflow.com/questions/577433/difference-between-tcp-established-and-syn-sent-states
    /// </summary>
    public static class ManagedIpHelper
    {
        /// <summary>
        /// Gets all current TCP connections using IPv4.
        /// </summary>
        /// <calls>IpHelper.GetExtendedTcpTable</calls>
        /// <returns>
        /// Returns a list of TcpRow structures containing information
        /// on the current TCP connections.
        /// </returns>
        public static List<TcpRow> GetExtendedTcpTable(bool sorted)
        {
            List<TcpRow> tcpRows = new List<TcpRow>();
            int bufferSize = 0;

            // The number of bytes needed.
            var result = IpHelper.GetExtendedTcpTable(IntPtr.Zero, ref bufferSize, sorted, 2 /* AF_INET */, IpHelper.TcpTableType.OwnerPidAll, 0);

            // The sizing call is expected to fail and set bufferSize; if it returns zero, the read
            // is skipped and an empty list is returned.
            if (result != 0) // Zero means success
            {
                IntPtr tcpTableRecordsPtr = Marshal.AllocHGlobal(bufferSize);
                try
                {
                    result = IpHelper.GetExtendedTcpTable(tcpTableRecordsPtr, ref bufferSize, sorted, 2 /* AF_INET */, IpHelper.TcpTableType.OwnerPidAll, 0);
                    if (result != 0)
                    {
                        return tcpRows;
                    }

                    IpHelper.TcpTable tcpRecordTable = (IpHelper.TcpTable)Marshal.PtrToStructure(tcpTableRecordsPtr, typeof(IpHelper.TcpTable));
                    // The rows start right after the table's leading length field, so the pointer
                    // skips Marshal.SizeOf of that field.
                    IntPtr tableRowPtr = (IntPtr)((long)tcpTableRecordsPtr + Marshal.SizeOf(tcpRecordTable.length));

                    for (int i = 0; i < tcpRecordTable.length; ++i)
                    {
                        tcpRows.Add(new TcpRow((IpHelper.TcpRow)Marshal.PtrToStructure(tableRowPtr, typeof(IpHelper.TcpRow))));
                        // Rows lie back to back, so each step advances by the marshalled size of
                        // one native row.
                        tableRowPtr = (IntPtr)((long)tableRowPtr + Marshal.SizeOf(typeof(IpHelper.TcpRow)));
                    }
                }
                finally
                {
                    // Free the Memory
                    Marshal.FreeHGlobal(tcpTableRecordsPtr);
                }
            }
            return tcpRows;
        }
    }
}
