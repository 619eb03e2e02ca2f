/*
 * Provides console monitoring commands for RDP sessions, process start/end events, Windows service
 * status, process statistics with optional access-server session counts, and CPU load. Commands()
 * builds descriptors whose options are bound to this instance's fields, so the parser fills those
 * fields before a handler runs and the handler reads them. The RDP watcher sets m_OutFile and
 * m_UseFormat, and the session-change handler then writes rows through them under m_WriteLock.
 * Several handlers loop, block or wait until the user exits or the process ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;

using Lorsalia.Utilities.Generic;
using System.Net;
using System.ServiceProcess;

namespace Lorsalia.Utilities.Generic {
    public class MonitoringCommandLineTools {
        /// <summary>
        /// Its own options are merged into MonitorProcessStatistics, so parsed settings are already
        /// on this instance when MonitorRemoteCmd adds the targets and starts monitoring.
        /// </summary>
        private ProcessMonitorRemote m_ProcessMonitorRemote = new ProcessMonitorRemote();
        /// <summary>
        /// Seconds between samples in MonitorCpuPercent; the "Sample Interval" option overrides it.
        /// </summary>
        private int m_IntervalSec = 60;//by default 1 minute

        private ProcessEventNotificationMode m_NotificationMode = ProcessEventNotificationMode.AsyncLocalSyncRemote;

        /// <summary>
        /// Registered as custom features in MonitorRemoteCmd and filled from the access server's
        /// status counts when TrackAccessServer is set.
        /// </summary>
        public static FeatureId<int> AccessTotalSessions = FeatureId<int>.Create("AccessTotalSessions");
        public static FeatureId<int> AccessCurrentSessions = FeatureId<int>.Create("AccessCurrentSessions");

        /// <summary>
        /// Bound as an option of MonitorProcessStatistics; a non-empty value turns on access-server
        /// polling.
        /// </summary>
        public string TrackAccessServer;

        /// <summary>
        /// These fields are filled by the command-line parser through the options declared in
        /// Commands() and keep their defaults when an option is not given.
        /// </summary>
        private string m_Regex;
        private string m_User;
        private string m_SaveAs;
        private bool m_Append;
        private string m_MonitorUser;
        private string m_MonitorPassword;
        private List<string> m_AdditionalDomains;
        /// <summary>
        /// Either Console.Out or a StreamWriter, chosen in WatchRdpSessionsCmd before any session
        /// handler is attached; the handler writes every row here.
        /// </summary>
        private TextWriter m_OutFile;
        private Task m_ProcessMonitorTask;

        /// <summary>
        /// Each handler lambda captures this instance, so options written into fields by the parser
        /// are visible to the handler of the same command.
        /// </summary>
        public CommandDescription[] Commands() {
            return new CommandDescription[] {
                new CommandDescription() {
                    Name="MonitorRdpSessions",
                    MinArgs=1,MaxArgs=int.MaxValue,Description="[options]* host | host,host,... ... ",
                    Options=CommandLineParser.Options(
                            CommandLineOption.Create( this, () => this.m_SaveAs, "File to save to (if extension is .csv, will save as a csv file)" ),
                            CommandLineOption.Create( this, () => this.m_Append, "Append to the log file")),
                    CommandHandler=(cmd,args)=>this.WatchRdpSessionsCmd(args)
                },
                new CommandDescription() {
                    Name="CanMonitorRdpSessions",
                    MinArgs=1,MaxArgs=int.MaxValue,Description="[options]* host | host,host,... ... ",
                    CommandHandler=(cmd,args)=>this.CanWatchRdpSessionsCmd(args)
                },
                new CommandDescription() {
                    Name="MonitorProcessEvents", MinArgs=0,MaxArgs=1,Description="[options]* [host]",
                    CommandHandler=this.WmiProcessEventsCmd,
                    Options=CommandLineParser.Options(
                            CommandLineOption.Create( this, () => this.m_Regex ),
                            CommandLineOption.Create( this, () => this.m_User ),
                            CommandLineOption.Create( this, () => this.m_MonitorUser ),
                            CommandLineOption.Create( this, () => this.m_MonitorPassword ),
                            CommandLineOption.Create( this, () => this.m_AdditionalDomains ),
                            CommandLineOption.Create( this, () => m_NotificationMode )
                           )
                 },
                new CommandDescription() {
                    Name="MonitorServices", MinArgs=2,MaxArgs=int.MaxValue,
                    Description="[options]* servicenameRegEx host ....",
                    CommandHandler=this.MonitorServices, ExpandWildcards=false
                },
                new CommandDescription() {
                    Name="MonitorProcessStatistics", Description="[options]* processNameOrId ...",
                    CommandHandler = (cmd,args) => MonitorRemoteCmd(args),
                    Options=CommandLineParser.Options(
                        m_ProcessMonitorRemote.Options(),
                        CommandLineOption.Create( this, () => this.TrackAccessServer )
                    ),
                    MinArgs=1,MaxArgs=int.MaxValue
                },
                new CommandDescription() {
                    Name="MonitorCpuPercent", Description="[options]* ...",
                    CommandHandler = (cmd,args) => MonitorCpuPercent(args),
                    Options=CommandLineParser.Options(
                        CommandLineOption.Create( this, () => this.m_IntervalSec, "Sample Interval")
                    ),
                    MinArgs=0,MaxArgs=0
                }
            };
        }

        /// <summary>
        /// Prints busy CPU as 100 minus the idle percent, so an idle reading of 73 prints 27, next
        /// to the remote session count. It never returns.
        /// </summary>
        private void MonitorCpuPercent(IList<string> args) {
            var s = SystemInformationClassFactory.GetSystemInformation(null, null, null, null,
                SystemInfoItem.RemoteSessionCount | SystemInfoItem.IdlePercent, 
                SystemInfoItem.None,
                SystemInfoOption.IdleViaPerformanceCounter,false);
            Console.WriteLine("Time\t\t\t%\tSessions");
            for(;;){
                s.Update(SystemInfoItem.RemoteSessionCount | SystemInfoItem.IdlePercent);
                Console.WriteLine($"{DateTime.Now}\t{100-s.IdlePercent}\t{s.NumberRemoteSessions}");
                // The sleep comes after the print, so the first row appears immediately and later
                // rows follow every m_IntervalSec seconds.
                ThreadUtilities.GuaranteedSleep(TimeSpan.FromSeconds(this.m_IntervalSec));
            }
        }

        /// <summary>
        /// Splits every argument on commas and flattens the result: ["a,b","c"] gives
        /// ["a","b","c"], and "a," gives "a" plus an empty entry.
        /// </summary>
        public static IList<string> ExpandHosts(IEnumerable<string> hosts) {
            return hosts.SelectMany(h => h.Split(',')).ToList();
        }

        public void CanWatchRdpSessionsCmd(IList<string> hosts) {
            // Single quotes are stripped so quoted host names reach the constructor bare.
            hosts = ExpandHosts(hosts).Select(h => h.Replace("'", "")).ToList();

            foreach (string host in hosts) {
                try {
                    // Creating the object is the whole test; it is disposed at once, and any
                    // exception from the constructor counts as "cannot monitor".
                    using (TerminalServerInfoWindows t0 = new TerminalServerInfoWindows(host)) {
                        Console.WriteLine("Can monitor {0}", host);
                    }
                }
                catch (Exception ex) {
                    Console.WriteLine("Cannot monitor {0}: {1}", host, ex.Message);
                    // A failure sets a nonzero exit code but does not stop the loop, so the
                    // remaining hosts are still checked.
                    Environment.ExitCode = 1;
                }
            }
        }

        public void WatchRdpSessionsCmd(IList<string> hosts) {
            hosts = ExpandHosts(hosts);

            // One info object is created per host before the try block, and all of them are
            // disposed in the finally block below.
            var sessionInfo = hosts.Select(h => new TerminalServerInfoWindows(h.Replace("'", ""))).ToArray();
            ITerminalServerInfo[] sessionInfoArray = sessionInfo;
            this.m_OutFile = Console.Out;

            bool appendToExisting = false;
            if (this.m_SaveAs != null) {
                // True only when appending to a file that already exists; it suppresses the header
                // row further down.
                appendToExisting = this.m_Append && File.Exists(this.m_SaveAs);
                this.m_OutFile = new StreamWriter(this.m_SaveAs, this.m_Append);
                Console.WriteLine("Saving to " + m_SaveAs);
                if( StringUtilities.EqualsInvariantIgnoreCase( Path.GetExtension( m_SaveAs ), ".csv" ) ) {
                    // A .csv extension, matched without regard to case, switches to
                    // comma-separated rows; any other name keeps the fixed-width table format.
                    m_UseFormat = WatchSessionFormatCsv;
                }
            }

            try {
                foreach (ITerminalServerInfo session in sessionInfoArray) {
                    Console.WriteLine("Watching {0}", session.Server);
                    // Handlers are attached to every server before any notifier starts, so events
                    // raised once a notifier runs already have a subscriber.
                    session.SessionChanged += WatchSessionsChangedHandler;
                }
                Console.WriteLine("Exit with [^C]");
                if (!appendToExisting) {
                    this.m_OutFile.WriteLine( m_UseFormat, "Time", "Server", "Id", "Event", "SessionName", "User",
                        "Status", "Type", "Connect Time", "Build", "Client Name");
                }

                foreach (ITerminalServerInfo session in sessionInfoArray) {
                    session.StartNotifier();
                }

                // Keeps the command alive while notifiers raise events; it ends only through an
                // exception or termination of the process.
                for (; ;) {
                    Console.ReadLine();
                }
            }
            catch (Exception ex) {
                Console.WriteLine("error: {0}", ex.Message);
                return;
            }
            finally {
                // Each slot is cleared before its server is disposed, and every server in the
                // array is disposed whether the command fails or is interrupted.
                for (int i = 0; i < sessionInfoArray.Length; i++) {
                    ITerminalServerInfo server = sessionInfoArray[i];
                    sessionInfoArray[i] = null;
                    server.Dispose();
                }
            }
        }

        /// <summary>
        /// Defaults to the table layout; WatchRdpSessionsCmd replaces it with the CSV layout for
        /// .csv output files.
        /// </summary>
        private string m_UseFormat = WatchSessionFormatTable;

        /// <summary>
        /// Indexes 0 and 8 are dates formatted as day-month-year time; negative widths left-align
        /// the columns in the table layout.
        /// </summary>
        private static string WatchSessionFormatTable =  @"{0,-20:dd-MMM-yyyy HH:mm:ss} {1,-15} {2,5} {3,-25} {4,-25} {5,-40} {6,-15} {7,-10} {8,-20:dd-MMM-yyyy HH:mm:ss} {9,6} {10}";
        private static string WatchSessionFormatCsv = @"{0:dd-MMM-yyyy HH:mm:ss},{1},{2},{3},{4},{5},{6},{7},{8:dd-MMM-yyyy HH:mm:ss},{9},{10}";

        /// <summary>
        /// Serializes writes from the session-change handler so that rows from different servers
        /// cannot interleave in m_OutFile.
        /// </summary>
        private object m_WriteLock = new Object();
        /// <summary>
        /// Builds one output row per session event. When the lookup misses or throws, a placeholder
        /// carrying only host and session id is written instead.
        /// </summary>
        private void WatchSessionsChangedHandler(ITerminalServerInfo server, SessionChangeEvents ev, int sessionId) {
            object queryFailedString = null;
            RdpSessionInfo info;

            try {
                if (!server.TryGetSession(sessionId, out info)) {
                    info = new RdpSessionInfo() { Host = server.Server, SessionId = sessionId };
                    // A non-null empty string makes each "queryFailedString ?? value" below print
                    // blank Status, Type, Connect Time and Build columns.
                    queryFailedString = "";
                }
            }
            catch (Exception ex) {
                queryFailedString = "";
                // The exception message goes into the Client Name column, and "Error" goes into
                // the SessionName column.
                info = new RdpSessionInfo() { Host = server.Server, SessionId = sessionId , ClientName=ex.Message,StationName="Error" };
            }

            lock (this.m_WriteLock) {
                this.m_OutFile.WriteLine(m_UseFormat,
                    DateTime.Now, info.Host,
                    info.SessionId, ev, info.StationName,
                    info.User, queryFailedString ?? info.Status,
                    queryFailedString ?? info.ProtocolType, queryFailedString ?? info.ConnectTime,
                    queryFailedString ?? info.ClientBuild,
                    info.ClientName);
                // Flushing after every row makes each event visible in the file at once rather
                // than when the writer is disposed.
                this.m_OutFile.Flush();
            }
        }

        /// <summary>
        /// The argument order differs from the column order: the header call passes time, user, op,
        /// pid, sess, prnt, proc, so columns print as time, op, pid, sess, prnt, user, then
        /// argument 6.
        /// </summary>
        private string m_ProcessEventFmt = "{0,-12:HH:mm:ss.fff} {2,-5} {3,5} {4,4} {5,5} {1,-30} {6}";

        private void WmiProcessEventsCmd(CommandDescription arg1, IList<string> args) {
            Console.WriteLine("Waiting for process start events (return of control-C to exit)");
            Console.WriteLine(this.m_ProcessEventFmt, "time", "user", "op", "pid", "sess", "prnt", "proc", "cmd");
            // Monitors localhost when no host is given; empty monitor credentials become null
            // before they are passed on.
            using (ProcessMonitor pm =
                new ProcessMonitor(args.FirstOrDefault() ?? "localhost",
                true,
                this.m_Regex, this.m_User, StringUtilities.EmptyAsNull(this.m_MonitorUser), 
                StringUtilities.EmptyAsNull(this.m_MonitorPassword), this.m_AdditionalDomains,null,null,this.m_NotificationMode,
                (h,e)=>Console.WriteLine($"Background processing error while monitoring {h}: {e}"))) {

                // Start rows use the process's own creation time converted to local time, while
                // end rows use the current local time.
                pm.Start += (s, info) => Console.WriteLine(this.m_ProcessEventFmt,
                    info.CreationTime.ToLocalTime(), info.User, "start",
                    info.ProcessId,
                    info.SessionId,
                    info.ParentId,
                    info.FullCommandLine);
                pm.End += (s, info) => Console.WriteLine(this.m_ProcessEventFmt,
                    TimeUtilities.NowLocal, info.User, "end",
                    info.ProcessId,
                    info.SessionId,
                    info.ParentId,
                    info.FullCommandLine);
                // Blocks until Enter or Ctrl-C; leaving the using block then disposes the monitor.
                ConsoleUtilties.WaitForEnterOrControlC();
            }
        }

        /// <summary>
        /// Returns the name unchanged; the header and the width of each status cell both come from
        /// it.
        /// </summary>
        private string CanonServiceName(string s) {
            return s;
        }

        /// <summary>
        /// args[0] is the service-name regex and every later argument is a host; ExpandWildcards is
        /// off so the regex reaches here unchanged.
        /// </summary>
        private void MonitorServices(CommandDescription arg1, IList<string> args) {
            using (ServiceMonitor sm = new ServiceMonitor(args[0], args.Skip(1))) {
                sm.Update();

                // The host column is as wide as the longest host name, and every row is padded or
                // truncated to that width.
                int hostNameLen = sm.Hosts.Select(v => v.Value.HostName.Length).Max();
                Console.WriteLine("{0}   {1}", StringUtilities.PadRightTruncate("Host", hostNameLen),
                    sm.ServiceNames.Select(s => CanonServiceName(s)).ConcatenateToString(" | "));
                // Hosts that answered are listed first in key order with one status per service;
                // hosts that failed follow below with their error.
                foreach (ServiceMonitorHostInfo host in sm.Hosts.Keys.OrderBy(v => v).Select(v => sm.Hosts[v]).Where(h => h.LastError == null)) {
                    Console.Write("{0}", StringUtilities.PadRightTruncate(host.HostName, hostNameLen));
                    for (int i = 0; i < sm.ServiceNames.Count(); i++) {
                        ServiceControllerStatus? status = host.Status(sm.ServiceNames[i]);
                        string name = CanonServiceName(sm.ServiceNames[i]);
                        if (status != null)
                            Console.Write("   {0}", StringUtilities.PadRightTruncate(status.Value.ToString(), name.Length));
                        else
                            Console.Write("   {0}", StringUtilities.PadRightTruncate("", name.Length));
                    }
                    Console.WriteLine();
                }
                foreach (ServiceMonitorHostInfo host in sm.Hosts.Keys.OrderBy(v => v).Select(v => sm.Hosts[v]).Where(h => h.LastError != null)) {
                    Console.WriteLine("{0}   {1}", StringUtilities.PadRightTruncate(host.HostName, hostNameLen), host.LastError);
                }
            }
        }

        /// <summary>
        /// Reads active and total session counts from the XML served at port 8080 under /astatus. A
        /// missing count element or a non-numeric count throws, while a missing or unparsable
        /// LastConnectionTime leaves DateTime.MinValue.
        /// </summary>
        public static AccessServerState GetAccessServerState( string hostOrFile ) {
            AccessServerState s = new AccessServerState();
            var host = NetworkUtilities.ParseHost( hostOrFile );
            using( WebClient w = new WebClient() ) {
                var url = $"http://{host}:8080/astatus";
                var xmlBytes = w.DownloadData( url );
                var xDoc = XDocument.Parse( Encoding.UTF8.GetString( xmlBytes ) );
                s.CurrentSessions = int.Parse( xDoc.Element( "Status" ).Element( "CountActiveSessions" ).Value );
                s.TotalSessions = int.Parse( xDoc.Element( "Status" ).Element( "CountTotalSessions" ).Value );
                s.LastConnectionTime = DateTime.MinValue;
                var dStr = xDoc.Element("Status").Element("LastConnectionTime")?.Value;
                if( dStr != null ) {
                    DateTime.TryParse( dStr, out s.LastConnectionTime );
                }
            }
            return s;
        }

        private void MonitorRemoteCmd(IList<string> monitorList) {
            // An all-digit argument such as "1234" becomes a process id, and anything else, such
            // as "notepad", is treated as a process name.
            this.m_ProcessMonitorRemote.ProcessNamesOfInterest.AddRange( monitorList.Where(m=>!Regex.IsMatch(m,@"^\d+$")));
            this.m_ProcessMonitorRemote.ProcessIdsOfInterest.AddRange( monitorList.Where( m => Regex.IsMatch( m, @"^\d+$" ) ).Select(m=>int.Parse(m)) );
            this.m_ProcessMonitorRemote.CustomFeatures = new List<FeatureId> { AccessTotalSessions, AccessCurrentSessions };
            if( !string.IsNullOrEmpty( TrackAccessServer ) ) {
                // This first call is outside any try block, so an unreachable server aborts the
                // command before monitoring starts.
                GetAccessServerState( TrackAccessServer );
                // Failures inside the callback are swallowed, so the two access features are
                // simply left unset for that collection.
                this.m_ProcessMonitorRemote.AddCustomFeatures += fs => {
                    try { 
                        var state = GetAccessServerState( TrackAccessServer );
                        fs.Set( AccessTotalSessions, state.TotalSessions );
                        fs.Set( AccessCurrentSessions, state.CurrentSessions );
                    }
                    catch { }
                };
            }
            m_ProcessMonitorTask = this.m_ProcessMonitorRemote.MonitorAsync();
            // Blocks the command until the monitoring task completes.
            m_ProcessMonitorTask.Wait();
        }
    }

    /// <summary>
    /// Holds the counts and last connection time parsed by GetAccessServerState.
    /// </summary>
    public class AccessServerState {
        public int TotalSessions;
        public int CurrentSessions;
        public DateTime LastConnectionTime;
    }
}
