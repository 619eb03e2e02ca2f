using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.ComponentModel;
using System.ServiceModel;
using Lorsalia.Utilities.Generic;
using System.Linq;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Security.Principal;
using System.Text.RegularExpressions;

namespace Lorsalia.Utilities.Generic
{
    public partial class TerminalServerInfoWindows : ITerminalServerInfo, IDisposable
    {
        /// <summary>
        /// m_ServerName stays null unless a named server was opened; m_ServerNameConfigured then
        /// holds the host name to report, or the local DNS name if the open failed.
        /// </summary>
        protected string m_ServerNameConfigured;
        protected string m_ServerName;

        private SessionChangeNotifierWindowsForm m_Form;

        public string Server
        {
            get
            {
                return m_ServerName;
            }
        }

        public event SessionChangedDelegate SessionChanged;

        /// <summary>
        /// False whenever GetSession swallowed a failure, so a session that exists but could not be
        /// queried looks the same as a missing one.
        /// </summary>
        public bool TryGetSession(int sessionId, out RdpSessionInfo sessionInfo)
        {
            sessionInfo = GetSession(sessionId);
            return sessionInfo != null;
        }

        [DllImport("Wtsapi32.dll", SetLastError = true)]
        static extern bool WTSLogoffSession(IntPtr hServer, Int32 SessionId, bool bWait);

        [DllImport("Wtsapi32.dll", SetLastError = true)]
        static extern bool WTSDisconnectSession(IntPtr hServer, Int32 sessionId, bool bWait);

        [DllImport("Wtsapi32.dll", SetLastError = true)]
        static extern bool WTSSendMessage(
            IntPtr hServer,
            [MarshalAs(UnmanagedType.I4)] int SessionId,
            String pTitle,
            [MarshalAs(UnmanagedType.U4)] int TitleLength,
            String pMessage,
            [MarshalAs(UnmanagedType.U4)] int MessageLength,
            [MarshalAs(UnmanagedType.U4)] int Style,
            [MarshalAs(UnmanagedType.U4)] int Timeout,
            [MarshalAs(UnmanagedType.U4)] out int pResponse,
            bool bWait);

        [DllImport("Wtsapi32.dll", SetLastError = true)]
        private static extern bool WTSRegisterSessionNotificationEx(IntPtr hServer, IntPtr hWnd, [MarshalAs(UnmanagedType.U4)] int dwFlags);

        [DllImport("Wtsapi32.dll", SetLastError = true)]
        private static extern bool WTSUnRegisterSessionNotificationEx(IntPtr hServer, IntPtr hWnd);

        [DllImport("Wtsapi32.dll", SetLastError = true)]
        public static extern bool WTSVirtualChannelWrite(IntPtr channelHandle, byte[] data, int length, ref int bytesWritten);

        [DllImport("Wtsapi32.dll", SetLastError = true)]
        public static extern bool WTSVirtualChannelRead(IntPtr channelHandle, uint TimeOut, byte[] data, int length, ref int bytesReaded);

        [DllImport("Wtsapi32.dll")]
        public static extern IntPtr WTSVirtualChannelOpen(
            IntPtr server,
            int sessionId,
            [MarshalAs(UnmanagedType.LPStr)] string virtualName);

        [DllImport("Wtsapi32.dll")]
        public static extern bool WTSVirtualChannelClose(IntPtr channelHandle);

        /// <summary>
        /// Called from WndProc on the notifier thread, so SessionChanged handlers run on that STA
        /// thread and not on the caller's.
        /// </summary>
        internal void OnNotify(SessionChangeEvents ev, int sessionId)
        {
            if (SessionChanged != null)
            {
                SessionChanged(this, ev, sessionId);
            }
        }

        /// <summary>
        /// Reads UserAuthenticationRequired from every Win32_TSGeneralSetting instance; the last
        /// one read wins, and with no instances the result is false.
        /// </summary>
        public static bool RequiresNla(string hostname, string user = null, string password = null)
        {
            ManagementScope scope = WmiUtils.ConnectToManagementScope(@"\\{0}\root\cimv2\TerminalServices", hostname, user, password);
            bool nlaRequired = false;

            using (var termService = new System.Management.ManagementClass(scope, new System.Management.ManagementPath("Win32_TSGeneralSetting"), null))
            {
                WmiUtils.WithManagementCollection(termService,
                    mo =>
                    {
                        nlaRequired = (uint)mo["UserAuthenticationRequired"] == 1;
                    }, int.MaxValue);
            }

            return nlaRequired;
        }

        private IntPtr m_CurrentServerHandle = IntPtr.Zero;
        /// <summary>
        /// All bits set; in the WTS calls this selects the session of the calling process.
        /// </summary>
        static int WTS_CURRENT_SESSION = unchecked((int)0xFFFFFFFF);
        private IntPtr m_serverHandle = IntPtr.Zero;

        /// <summary>
        /// A zero handle makes the WTS calls act on the local server, and Dispose never closes a
        /// zero handle.
        /// </summary>
        public TerminalServerInfoWindows()
        {
            m_serverHandle = m_CurrentServerHandle;
            m_ServerName = null;
            m_ServerNameConfigured = null;
        }

        /// <summary>
        /// If the server cannot be opened, the handle stays zero and every call silently acts on
        /// the local server, with Server returning null.
        /// </summary>
        public TerminalServerInfoWindows(string serverName)
        {
            m_serverHandle = WtsUtils.OpenServer(serverName);
            if (m_serverHandle == IntPtr.Zero)
            {
                m_ServerName = null;
                m_ServerNameConfigured = NetworkUtilities.DnsGetHostName();
                return;
            }

            m_ServerName = serverName;
            m_ServerNameConfigured = serverName;
        }

        public int GetCurrentSessionId()
        {
            return WtsUtils.WTSQuerySessionInformationInt(m_serverHandle, WTS_CURRENT_SESSION, WTS_INFO_CLASS.WTSSessionId);
        }

        public int GetSessionCount(bool countConsoleSession)
        {
            return WtsUtils.GetSessionCount(m_serverHandle, countConsoleSession);
        }

        /// <summary>
        /// Returns null on any failure except ApplicationException, which is rethrown. The extra
        /// queries for client name, build and protocol each cost another WTS round trip.
        /// </summary>
        public RdpSessionInfo GetSession(int sessionId)
        {
            try
            {
                var info = WtsUtils.WTSQuerySessionInformationWtsInfo(m_serverHandle, sessionId, WTS_INFO_CLASS.WTSSessionInfo);
                // A listener session can report id 0 while in the listen state, so that case is
                // let through.
                DebuggingNoTranslate.AlwaysAssertNoStack(sessionId == info.SessionId || (info.SessionId == 0 && info.State == WTS_CONNECTSTATE_CLASS.WTSListen));

                var sess = new RdpSessionInfo(sessionId);
                sess.Host = this.Server ?? m_ServerNameConfigured;
                sess.Status = info.State;
                sess.StationName = info.WinStationName;
                sess.ConnectTime = DateTime.FromFileTime(info.ConnectTime);
                sess.ClientName = WtsUtils.WTSQuerySessionInformationString(m_serverHandle, sessionId, WTS_INFO_CLASS.WTSClientName);
                sess.ClientBuild = WtsUtils.WTSQuerySessionInformationInt(m_serverHandle, sessionId, WTS_INFO_CLASS.WTSClientBuildNumber);
                if (String.IsNullOrEmpty(info.UserName))
                {
                    sess.User = null;
                }
                else
                {
                    if (!String.IsNullOrEmpty(info.Domain))
                    {
                        sess.User = info.Domain + @"\" + info.UserName;
                    }
                    else
                    {
                        sess.User = info.UserName;
                    }
                }
                // The protocol query can fail for some sessions; RDP is then assumed.
                try
                {
                    sess.ProtocolType = (WTS_PROTOCOL_TYPE)WtsUtils.WTSQuerySessionInformationUshort(m_serverHandle, sessionId, WTS_INFO_CLASS.WTSClientProtocolType);
                }
                catch
                {
                    sess.ProtocolType = WTS_PROTOCOL_TYPE.WTS_PROTOCOL_TYPE_RDP;
                }
                // Only the session whose station is named "console" keeps the console protocol;
                // any other session reporting it is treated as RDP.
                if (sess.ProtocolType == WTS_PROTOCOL_TYPE.WTS_PROTOCOL_TYPE_CONSOLE && !sess.StationName.EqualsInvariantIgnoreCase("console"))
                {
                    sess.ProtocolType = WTS_PROTOCOL_TYPE.WTS_PROTOCOL_TYPE_RDP;
                }
                return sess;
            }
            catch (ApplicationException)
            {
                throw;
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// The Win32Exception takes the last error from the failed call, so nothing may run between
        /// the call and GetLastWin32Error.
        /// </summary>
        public bool LogoffSession(int sessionId, bool wait, bool throwIfError = true)
        {
            if (WTSLogoffSession(m_serverHandle, sessionId, wait))
            {
                return true;
            }
            else if (throwIfError)
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            else
            {
                return false;
            }
        }

        public bool DisconnectSession(int sessionId, bool wait, bool throwIfError = true)
        {
            if (WTSDisconnectSession(m_serverHandle, sessionId, wait))
            {
                return true;
            }
            else if (throwIfError)
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            else
            {
                return false;
            }
        }

        private static readonly string RESET_EXE_PATH = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "reset.exe");

        /// <summary>
        /// Returns false without throwing when reset.exe is missing, whatever throwIfError says.
        /// With wait, it waits at most 5 seconds; on timeout it returns false and the reset process
        /// is left running.
        /// </summary>
        public bool ResetSession(int sessionId, bool wait, bool throwIfError = true)
        {
            if (!File.Exists(RESET_EXE_PATH))
            {
                return false;
            }

            var args = string.Format("session {0}", sessionId);
            if (m_ServerName != null)
            {
                // Quotes are removed and a trailing backslash is trimmed so that the name cannot
                // end the quoted argument early; for example, srv1\ becomes /server:"srv1".
                args += string.Format(" /server:\"{0}\"", m_ServerName.Replace("\"", string.Empty).TrimEnd('\\'));
            }

            using (Process process = new Process())
            {
                try
                {
                    process.StartInfo.FileName = RESET_EXE_PATH;
                    process.StartInfo.Arguments = args;
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.CreateNoWindow = true;
                    process.Start();
                    if (wait)
                    {
                        if (!process.WaitForExit((int)TimeSpan.FromSeconds(5d).TotalMilliseconds))
                        {
                            return false;
                        }
                        return process.ExitCode == 0;
                    }
                    else
                    {
                        return true;
                    }
                }
                catch
                {
                    if (throwIfError)
                    {
                        throw;
                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// Patterns are case-insensitive regexes that are not anchored, so "adm" also matches
        /// "DOMAIN\admin". Sessions without a user are tested as "", so a pattern that matches
        /// empty text also logs them off and adds null to the list. Logoffs are not awaited and
        /// their errors are ignored, so the list names requested logoffs, not confirmed ones. An
        /// unreachable hostname falls back to the local server.
        /// </summary>
        public static List<string> LogoffMatchingUsers(string hostname, params string[] userPatterns)
        {
            var res = new List<string>();
            using (ITerminalServerInfo tsinfo = new TerminalServerInfoWindows(hostname))
            {
                foreach (var s in tsinfo.GetSessions().Values)
                {
                    if (userPatterns.Any(p => Regex.IsMatch(s.User ?? "", p, RegexOptions.IgnoreCase)))
                    {
                        tsinfo.LogoffSession(s.SessionId, false, false);
                        res.Add(s.User);
                    }
                }
            }
            return res;
        }

        public static void LogoffSession(string host, int sessionId, bool wait)
        {
            using (ITerminalServerInfo tsinfo = new TerminalServerInfoWindows(host))
            {
                tsinfo.LogoffSession(sessionId, wait);
            }
        }

        /// <summary>
        /// The title and message must not be null, because their lengths are read here. The style
        /// is 0 and the response code is discarded.
        /// </summary>
        public bool SendMessage(int sessionId, string title, string message, int timeout, bool wait, bool throwIfError = true)
        {
            var res = 0;
            if (WTSSendMessage(m_serverHandle, sessionId, title, title.Length, message, message.Length, 0, timeout, out res, wait))
            {
                return true;
            }
            else if (throwIfError)
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            else
            {
                return false;
            }
        }

        public IntPtr WTSVirtualChannelOpen(int sessionId, string virtualName)
        {
            return WTSVirtualChannelOpen(m_serverHandle, sessionId, virtualName);
        }

        protected bool m_Disposed = false;

        ~TerminalServerInfoWindows()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The form is shut down only on an explicit Dispose, never from the finalizer thread. The
        /// server handle is zeroed before it is closed so that a repeated call cannot close it
        /// twice.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!m_Disposed)
            {
                if (disposing)
                {
                    try
                    {
                        if (m_Form != null)
                        {
                            m_Form.Shutdown();
                        }
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        m_Form = null;
                    }
                }
                if (m_serverHandle != IntPtr.Zero)
                {
                    var value = m_serverHandle;
                    m_serverHandle = IntPtr.Zero;
                    WtsUtils.CloseServer(value);
                }
                m_Disposed = true;
            }
        }

        public WTS_CONNECTSTATE_CLASS GetSessionStatus(int sessionId)
        {
            return (WTS_CONNECTSTATE_CLASS)WtsUtils.WTSQuerySessionInformationInt(m_serverHandle, sessionId, WTS_INFO_CLASS.WTSConnectState);
        }

        internal void UpdateStatus(RdpSessionInfo info)
        {
            info.Status = (WTS_CONNECTSTATE_CLASS)WtsUtils.WTSQuerySessionInformationInt(m_serverHandle, info.SessionId, WTS_INFO_CLASS.WTSConnectState);
        }

        /// <summary>
        /// Always queries the local server and the calling process's own session.
        /// </summary>
        public static WTS_CONNECTSTATE_CLASS CurrentSessionConnectionState()
        {
            return (WTS_CONNECTSTATE_CLASS)WtsUtils.WTSQuerySessionInformationInt(IntPtr.Zero, WTS_CURRENT_SESSION, WTS_INFO_CLASS.WTSConnectState);
        }

        /// <summary>
        /// Only one notifier per instance. The form constructor blocks until registration is done
        /// and rethrows any registration failure here.
        /// </summary>
        public void StartNotifier()
        {
            DebuggingNoTranslate.AlwaysAssert(m_Form == null);
            m_Form = new SessionChangeNotifierWindowsForm(this);
        }

        /// <summary>
        /// Asks for change events for every session on the server, not only the caller's.
        /// </summary>
        const int NOTIFY_FOR_ALL_SESSIONS = 1;

        internal void WTSRegisterSessionNotificationEx(IntPtr handle)
        {
            if (!WTSRegisterSessionNotificationEx(m_serverHandle, handle, NOTIFY_FOR_ALL_SESSIONS))
            {
                // The parameterless Win32Exception reads the last Win32 error itself.
                throw new Win32Exception();
            }
        }

        internal void WTSUnRegisterSessionNotificationEx(IntPtr handle)
        {
            if (!WTSUnRegisterSessionNotificationEx(m_serverHandle, handle))
            {
                throw new Win32Exception();
            }
        }

        public void StopNotifier()
        {
            if (m_Form != null)
            {
                m_Form.Shutdown();
            }
            m_Form = null;
        }

        const string APP_ALLOW_LIST = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Terminal Server\TSAppAllowList\Applications";
        /// <summary>
        /// The entry is keyed by the file name without its extension, so two programs with the same
        /// base name overwrite each other. Any old entry is deleted first so that stale values do
        /// not survive. Nothing happens if the allow-list key does not exist; opening it for
        /// writing needs administrative rights.
        /// </summary>
        public static void RegisterRemoteAppCmd(string prog)
        {
            var path = prog;
            var appName = Path.GetFileNameWithoutExtension(path);

            using (var appsKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(APP_ALLOW_LIST, true))
            {
                if (appsKey == null)
                {
                    return;
                }
                appsKey.DeleteSubKeyTree(appName, false);
                using (var tempKey = appsKey.CreateSubKey(appName))
                {
                    tempKey.SetValue("CommandLineSetting", 1, Microsoft.Win32.RegistryValueKind.DWord);
                    tempKey.SetValue("Path", path, Microsoft.Win32.RegistryValueKind.String);
                    tempKey.SetValue("ShowInTSWA", 0, Microsoft.Win32.RegistryValueKind.DWord);
                    tempKey.SetValue("Name", appName, Microsoft.Win32.RegistryValueKind.String);
                }
            }
        }
    }
}
