/*
 * Wraps the wtsapi32 terminal-server API. Its enums and structs mirror the native values and
 * layouts. EnumerateSessions and the typed query methods call the native functions, copy the
 * results out of the returned buffer, then free it with WTSFreeMemory. GetSessionCount turns the
 * session list into a count of user sessions. Handles from OpenServer are released with
 * CloseServer; the zero handle stands for the local server and is never opened.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;

namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// Win32 WTS_INFO_CLASS.
    /// </summary>
    public enum WTS_INFO_CLASS
    {
        /// <summary>
        /// Values are explicit because the native enum has gaps; these numbers are what
        /// WTSQuerySessionInformation receives.
        /// </summary>
        WTSSessionId = 4,
        WTSConnectState = 8,
        WTSClientBuildNumber = 9,
        WTSClientName = 10,
        WTSClientProtocolType = 16,
        WTSSessionInfo = 24,
    }

    /// <summary>
    /// Win32 WTS_CONNECTSTATE_CLASS.
    /// </summary>
    public enum WTS_CONNECTSTATE_CLASS
    {
        /// <summary>
        /// No explicit values: members count up from 0, so their order must stay as in the native
        /// enum for marshalled states to map correctly.
        /// </summary>
        WTSActive,
        WTSConnected,
        WTSConnectQuery,
        WTSShadow,
        WTSDisconnected,
        WTSIdle,
        WTSListen,
        WTSReset,
        WTSDown,
        WTSInit,
    }

    /// <summary>
    /// Win32 WTSClientProtocolType values.
    /// </summary>
    public enum WTS_PROTOCOL_TYPE : ushort
    {
        /// <summary>
        /// Backed by ushort because the native value is 16 bits, read by
        /// WTSQuerySessionInformationUshort.
        /// </summary>
        WTS_PROTOCOL_TYPE_CONSOLE = 0,
        WTS_PROTOCOL_TYPE_ICA = 1,
        WTS_PROTOCOL_TYPE_RDP = 2,
    }

    /// <summary>
    /// The wParam of WM_WTSSESSION_CHANGE.
    /// </summary>
    public enum SessionChangeEvents
    {
        WTS_CONSOLE_CONNECT = 1,
        WTS_CONSOLE_DISCONNECT = 2,
        WTS_REMOTE_CONNECT = 3,
        WTS_REMOTE_DISCONNECT = 4,
        WTS_SESSION_LOGON = 5,
        WTS_SESSION_LOGOFF = 6,
        WTS_SESSION_LOCK = 7,
        WTS_SESSION_UNLOCK = 8,
        WTS_SESSION_REMOTE_CONTROL = 9,
        WTS_SESSION_CREATE = 10,
        WTS_SESSION_TERMINATE = 11,
    }

    /// <summary>
    /// One session on a terminal server.
    /// </summary>
    [Serializable]
    public class RdpSessionInfo
    {
        public RdpSessionInfo()
        {
        }

        public RdpSessionInfo(int sessionId)
        {
            SessionId = sessionId;
        }

        public int SessionId { get; set; }
        public string Host { get; set; }
        public WTS_CONNECTSTATE_CLASS Status { get; set; }
        public string StationName { get; set; }
        public DateTime ConnectTime { get; set; }
        public string ClientName { get; set; }
        public int ClientBuild { get; set; }

        /// <summary>
        /// "domain\user", or null when nobody is logged on.
        /// </summary>
        public string User { get; set; }
        public WTS_PROTOCOL_TYPE ProtocolType { get; set; }
    }

    /// <summary>
    /// Terminal-server queries through wtsapi32. A zero server handle is the local server.
    /// </summary>
    public static class WtsUtils
    {
        /// <summary>
        /// Win32 WTSINFOW.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct WtsInfo
        {
            /// <summary>
            /// Field order and sizes follow WTSINFOW exactly; Query reads it with PtrToStructure,
            /// so any change shifts every later field.
            /// </summary>
            public WTS_CONNECTSTATE_CLASS State;
            public int SessionId;
            public int IncomingBytes;
            public int OutgoingBytes;
            public int IncomingFrames;
            public int OutgoingFrames;
            public int IncomingCompressedBytes;
            public int OutgoingCompressedBytes;
            /// <summary>
            /// SizeConst counts characters, since CharSet is Unicode; these are inline arrays
            /// inside the struct, not pointers.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string WinStationName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 17)] public string Domain;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)] public string UserName;
            /// <summary>
            /// FILETIME.
            /// </summary>
            public long ConnectTime;
            /// <summary>
            /// Like ConnectTime, a raw FILETIME count of 100-nanosecond ticks since 1601;
            /// DateTime.FromFileTime converts one.
            /// </summary>
            public long DisconnectTime;
            public long LastInputTime;
            public long LogonTime;
            public long CurrentTime;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WTS_SESSION_INFO
        {
            public int SessionId;
            /// <summary>
            /// This is a pointer in the native buffer. Marshalling it as LPWStr copies the text
            /// into a managed string, so the string stays valid after the buffer is freed.
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)] public string WinStationName;
            public WTS_CONNECTSTATE_CLASS State;
        }

        /// <summary>
        /// SetLastError lets GetSessionCount read the error with GetLastWin32Error after OpenServer
        /// returns a zero handle.
        /// </summary>
        [DllImport("wtsapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr WTSOpenServer(string pServerName);

        [DllImport("wtsapi32.dll")]
        private static extern void WTSCloseServer(IntPtr hServer);

        [DllImport("wtsapi32.dll", SetLastError = true)]
        private static extern bool WTSEnumerateSessions(IntPtr hServer, int reserved, int version, out IntPtr ppSessionInfo, out int pCount);

        [DllImport("wtsapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool WTSQuerySessionInformation(IntPtr hServer, int sessionId, WTS_INFO_CLASS wtsInfoClass, out IntPtr ppBuffer, out int pBytesReturned);

        [DllImport("wtsapi32.dll")]
        private static extern void WTSFreeMemory(IntPtr pMemory);

        /// <summary>
        /// IntPtr.Zero when the server cannot be opened.
        /// </summary>
        public static IntPtr OpenServer(string serverName)
        {
            return WTSOpenServer(serverName);
        }

        public static void CloseServer(IntPtr server)
        {
            WTSCloseServer(server);
        }

        /// <summary>
        /// Every session the server reports, listeners and the services session included.
        /// </summary>
        public static List<(int SessionId, string StationName, WTS_CONNECTSTATE_CLASS State)> EnumerateSessions(IntPtr server)
        {
            // Reserved must be 0 and version 1. On failure this throws before the try, so the
            // finally never frees an unset buffer.
            if (!WTSEnumerateSessions(server, 0, 1, out IntPtr buffer, out int count))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            try
            {
                var res = new List<(int, string, WTS_CONNECTSTATE_CLASS)>();
                // The stride between records is 24 bytes in a 64-bit process (int, padding,
                // pointer, enum, padding) and 12 bytes in a 32-bit one.
                int size = Marshal.SizeOf(typeof(WTS_SESSION_INFO));
                for (int i = 0; i < count; i++)
                {
                    // Record i starts at buffer + i * size; with a size of 24, record 2 is read
                    // from offset 48.
                    var si = (WTS_SESSION_INFO)Marshal.PtrToStructure(new IntPtr(buffer.ToInt64() + i * size), typeof(WTS_SESSION_INFO));
                    res.Add((si.SessionId, si.WinStationName, si.State));
                }
                return res;
            }
            finally
            {
                // Runs even if marshalling throws; the strings already copied into res stay
                // usable.
                WTSFreeMemory(buffer);
            }
        }

        /// <summary>
        /// Counts the user sessions (active or disconnected); the console session counts only when
        /// asked for.
        /// </summary>
        public static int GetSessionCount(IntPtr server, bool countConsoleSession, TextWriter infoStream = null)
        {
            int count = 0;
            foreach (var s in EnumerateSessions(server))
            {
                infoStream?.WriteLine($"Session {s.SessionId} {s.StationName} {s.State}");
                // A session counts when it is active or disconnected, and either console sessions
                // are wanted or its station is not named Console (in any case). For example, an
                // active Console session with countConsoleSession false is skipped, a disconnected
                // RDP-Tcp#1 counts, and a listener in WTSListen never counts.
                if ((s.State == WTS_CONNECTSTATE_CLASS.WTSActive || s.State == WTS_CONNECTSTATE_CLASS.WTSDisconnected) &&
                    (countConsoleSession || !string.Equals(s.StationName, "Console", StringComparison.OrdinalIgnoreCase)))
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// A null or local host is the local server; includeSystemSessions also counts the console.
        /// </summary>
        public static int GetSessionCount(string host, bool includeSystemSessions, TextWriter infoStream)
        {
            bool local = NetworkUtilities2.IsLocalHost(host);
            // The local server is reached through the zero handle, with no open call.
            IntPtr server = local ? IntPtr.Zero : OpenServer(host);
            if (!local && server == IntPtr.Zero)
            {
                // GetLastWin32Error must run right after the failed open, before any other call
                // can overwrite the error.
                throw new Win32Exception(Marshal.GetLastWin32Error(), $"Cannot open terminal server {host}.");
            }
            try
            {
                // includeSystemSessions is passed on as countConsoleSession.
                return GetSessionCount(server, includeSystemSessions, infoStream);
            }
            finally
            {
                // Only a handle that OpenServer returned is closed; the zero local handle was
                // never opened.
                if (server != IntPtr.Zero)
                {
                    CloseServer(server);
                }
            }
        }

        public static int WTSQuerySessionInformationInt(IntPtr server, int sessionId, WTS_INFO_CLASS infoClass)
        {
            return Query(server, sessionId, infoClass, p => Marshal.ReadInt32(p));
        }

        public static ushort WTSQuerySessionInformationUshort(IntPtr server, int sessionId, WTS_INFO_CLASS infoClass)
        {
            // Reads 16 bits, matching the native USHORT that WTS_PROTOCOL_TYPE holds.
            return Query(server, sessionId, infoClass, p => (ushort)Marshal.ReadInt16(p));
        }

        public static string WTSQuerySessionInformationString(IntPtr server, int sessionId, WTS_INFO_CLASS infoClass)
        {
            // The string is copied out of the native buffer before Query frees it.
            return Query(server, sessionId, infoClass, p => Marshal.PtrToStringUni(p));
        }

        public static WtsInfo WTSQuerySessionInformationWtsInfo(IntPtr server, int sessionId, WTS_INFO_CLASS infoClass)
        {
            return Query(server, sessionId, infoClass, p => (WtsInfo)Marshal.PtrToStructure(p, typeof(WtsInfo)));
        }

        /// <summary>
        /// read must copy out the data it needs, because the buffer is freed as soon as read
        /// returns; returning the pointer, or anything that aliases it, would leave it dangling.
        /// </summary>
        private static T Query<T>(IntPtr server, int sessionId, WTS_INFO_CLASS infoClass, Func<IntPtr, T> read)
        {
            if (!WTSQuerySessionInformation(server, sessionId, infoClass, out IntPtr buffer, out int bytes))
            {
                // The failure is raised before the try, so no buffer is freed on this path.
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            try
            {
                return read(buffer);
            }
            finally
            {
                WTSFreeMemory(buffer);
            }
        }
    }
}
