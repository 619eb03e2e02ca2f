/*
 * Finds processes on local or remote hosts from text specs and samples their CPU and memory over
 * repeated polls. FindProcesses parses each spec into a host-to-names map, queries every host in
 * parallel and returns ProcessInformation objects. ProcessStatisticsCollection keeps those objects
 * across SetProcesses calls, keyed by host and pid, and disposes entries no longer listed.
 * UpdateAll then refreshes every entry in parallel: the first Update connects, reading the command
 * line and core count through WMI and finding the performance counter instance, and later calls
 * only sample. Any failure marks an entry out of use with an Error, so the next SetProcesses drops
 * it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace Lorsalia.Utilities.Generic
{
    public class ProcessStatisticsCollection : IDisposable
    {
        /// <summary>
        /// Keyed by ProcessInformation.Key; each entry's m_InUse flag decides whether it survives
        /// RemoveUnused.
        /// </summary>
        private Dictionary<string, ProcessInformation> m_Processes = new Dictionary<string, ProcessInformation>();
        public List<ProcessInformation> Processes => m_Processes.Values.ToList();

        public ProcessStatisticsCollection()
        {
        }

        public ProcessStatisticsCollection(List<ProcessInformation> procs)
        {
            SetProcesses(procs);
        }

        public void SetProcesses(IEnumerable<ProcessInformation> toRetain)
        {
            // Drops entries that already failed, so a failed process listed again is rebuilt from
            // scratch rather than revived with its broken connection.
            RemoveUnused();
            // Clearing every flag means only entries matched in toRetain below are kept by the
            // final RemoveUnused.
            foreach (var v in m_Processes.Values)
            {
                v.m_InUse = false;
            }

            foreach (var proc in toRetain)
            {
                if (proc == null)
                    continue;

                if (m_Processes.TryGetValue(proc.Key, out ProcessInformation existingProc))
                {
                    existingProc.m_InUse = true;
                    // An existing entry keeps its connection and counters, and keeps its old Data
                    // when the new one is null; a duplicate in toRetain lands here too.
                    existingProc.Data = proc.Data ?? existingProc.Data;
                }
                else
                {
                    // A fresh object is stored rather than the caller's, so this collection never
                    // disposes what the caller passed in; it starts in use but unconnected.
                    var newP = new ProcessInformation(proc.Host, proc.ProcessId, proc.Data);
                    m_Processes[newP.Key] = newP;
                }
            }

            RemoveUnused();
        }

        public void UpdateAll(CancellationToken? token = null)
        {
            // Update catches its own exceptions, cancellation included, so a cancelled run leaves
            // the affected entries out of use rather than throwing here.
            Parallel.ForEach(m_Processes.Values, new ParallelOptions { MaxDegreeOfParallelism = 32 }, p => p.Update(token));
        }

        private void RemoveUnused()
        {
            // ToList takes a snapshot first, because removing from the dictionary while
            // enumerating its values would throw.
            foreach (var unused in m_Processes.Values.Where(pi => !pi.m_InUse).ToList())
            {
                m_Processes.Remove(unused.Key);
                unused.Dispose();
            }
        }
        /// <summary>
        /// Text before the first colon is the host list and text after it the names; without a
        /// colon the host is localhost, and anything after a second colon is ignored.
        /// </summary>
        private static Dictionary<string, List<string>> ParseProcessSpec(string spec)
        {
            if (String.IsNullOrEmpty(spec))
                return new Dictionary<string, List<string>>();

            string hosts;
            string procNames;
            if (spec.Contains(':'))
            {
                hosts = spec.Split(':')[0];
                procNames = spec.Split(':')[1];
            }
            else
            {
                hosts = "localhost";
                procNames = spec;
            }

            // The token connectProcesses, in any case, is replaced by a fixed set of names that is
            // then split like the rest.
            procNames = Regex.Replace(procNames, @"connectProcesses",
                "gs-cli,gs,RemoteAgentWebService,RemoteAgentService,RemoteAgentServiceNRA,CloudConnectBLService,ClientWebServiceWindowService,AdminWebService,LorsaliaSecureGateway|AccessServer|AccessServer64"
                , RegexOptions.IgnoreCase);
            // Names are lowercased, a trailing .exe removed, and duplicates dropped, so "Foo.EXE"
            // and "foo" become the single entry "foo".
            var allProcs = procNames.CslSplit().Select(CanonicalizeProcessName).Distinct().ToList();
            // Every host gets its own copy, so appending to one host's list in FindProcesses
            // leaves the others from the same spec alone.
            return hosts.ToLower().CslSplit().Distinct().ToList().ToDictionary(h => h, h => allProcs.ToList());
        }

        /// <summary>
        /// An empty spec list gives FirstOrDefault null, which parses to an empty map and so an
        /// empty result.
        /// </summary>
        public static List<ProcessInformation> FindProcesses(IEnumerable<string> processSpecList, bool useRegex = false, CancellationToken? token = null)
        {
            Dictionary<string, List<string>> hostsToProcNames = ParseProcessSpec(processSpecList.FirstOrDefault());
            foreach (var more in processSpecList.Skip(1))
            {
                foreach (var a in ParseProcessSpec(more))
                {
                    // A host named in several specs gets all their names appended to one list;
                    // repeats are harmless since matching only asks whether any value fits.
                    if (hostsToProcNames.TryGetValue(a.Key, out var p))
                        p.AddRange(a.Value);
                    else
                        hostsToProcNames.Add(a.Key, a.Value);
                }
            }

            var results = new List<ProcessInformation>();
            // Each host is queried on its own thread, up to 32 at once; results is a plain List,
            // so each AddRange is taken under a lock.
            Parallel.ForEach(hostsToProcNames, new ParallelOptions { MaxDegreeOfParallelism = 32 }, kv =>
            {
                try
                {
                    var r = FindProcesses(kv.Key, kv.Value, token, useRegex);
                    lock (results)
                        results.AddRange(r);
                }
                catch (OperationCanceledException) { }
            });
            return results;
        }
        /// <summary>
        /// Only a trailing ".exe" is removed: "Notepad.EXE" gives "notepad", while "my.exe.tool" is
        /// left as it is.
        /// </summary>
        private static string CanonicalizeProcessName(string nm) => Regex.Replace(nm.ToLower(), @"[.]exe$", "");

        /// <summary>
        /// A value matches by pid text, by equality with the canonical name, or, with useRegex, by
        /// an unanchored case-insensitive pattern, so "note" then matches "notepad".
        /// </summary>
        private static List<ProcessInformation> FindProcesses(string host, List<string> values, CancellationToken? token = null, bool useRegex = false)
        {
            token?.ThrowIfCancellationRequested();
            return Process.GetProcesses(host).Where(p => values.Any(v => v == p.Id.ToString() || v == CanonicalizeProcessName(p.ProcessName) || (useRegex && Regex.IsMatch(p.ProcessName, v, RegexOptions.IgnoreCase)))).Select(p => new ProcessInformation(p)).ToList();
        }

        protected virtual void Dispose(bool disposing)
        {
            // Setting the map to null makes a second Dispose do nothing.
            if (disposing && m_Processes != null)
            {
                foreach (var proc in m_Processes.Values)
                {
                    proc.Dispose();
                }
                m_Processes = null;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
        }
    }

    public class ProcessInformation : IDisposable
    {
        private Process m_Process;
        /// <summary>
        /// Shared with the collection: true on construction, cleared by SetProcesses before
        /// matching and by any failure here; while false, Update and ProcessData do nothing.
        /// </summary>
        internal bool m_InUse;

        public string Host { get; private set; }
        public string CommandLine { get; private set; }
        public int ProcessId { get; private set; }
        public string Name { get; private set; }
        public object Data { get; set; }

        public double CpuPercent { get; private set; }
        public string Error { get; private set; }

        private int m_NumProcessors;
        private PerformanceCounter m_PeformanceCounter;
        /// <summary>
        /// Set before the connect steps run, so a connection that fails partway is never retried;
        /// the failure leaves the entry out of use instead.
        /// </summary>
        private bool m_Connected = false;


        public long PrivateMemorySize64 { get; set; }
        public long VirtualMemorySize64 { get; set; }

        /// <summary>
        /// For example "srv1;1234"; the host text is compared as given, with no change of case.
        /// </summary>
        internal string Key => Host + ";" + ProcessId.ToString();

        /// <summary>
        /// Any exception from the reader is taken to mean the process is gone, which marks the
        /// entry out of use and returns the type's default value.
        /// </summary>
        private T ProcessData<T>(Func<Process, T> f)
        {
            try { return (m_Process == null || !m_InUse) ? default(T) : f(m_Process); }
            catch
            {
                m_InUse = false;
                Error = "Process not running";
                return default(T);
            }
        }

        public ProcessInformation(string host, int pid, object data = null)
        {
            Host = host;
            ProcessId = pid;
            m_InUse = true;
            m_Connected = false;
            Data = data;
        }

        public ProcessInformation(Process p) : this(p.MachineName, p.Id) => Name = p.ProcessName;

        public void Update(CancellationToken? token = null)
        {
            try
            {
                if (m_InUse)
                {
                    if (!m_Connected)
                    {
                        m_Connected = true;
                        token?.ThrowIfCancellationRequested();

                        m_Process = Process.GetProcessById(ProcessId, Host);
                        Name = m_Process.ProcessName;

                        token?.ThrowIfCancellationRequested();
                        // The core count is cached per host, so only the first process on each
                        // host pays for the WMI query.
                        m_NumProcessors = ProcInfoUtils.NumberCores(Host);

                        token?.ThrowIfCancellationRequested();
                        this.CommandLine = ProcInfoUtils.GetCommandLine(Host, ProcessId);
                        string program = CommandLineParser.CommandLineProgram(this.CommandLine);
                        var args = CommandLineParser.CommandLineArgs(this.CommandLine);
                        // Path.GetFileName reduces a program such as C:\tools\app.exe to app.exe
                        // before the arguments are appended after a space.
                        program = System.IO.Path.GetFileName(program);
                        this.CommandLine = program + " " + args;

                        token?.ThrowIfCancellationRequested();
                        string instanceName = ProcInfoUtils.GetPerformanceCounterInstanceName(Host, m_Process.ProcessName, ProcessId);

                        token?.ThrowIfCancellationRequested();
                        m_PeformanceCounter = new PerformanceCounter("Process", "% Processor Time", instanceName, Host);

                        token?.ThrowIfCancellationRequested();
                        // The first read of a rate counter only sets a baseline and returns zero,
                        // so it is taken here to make the next sample meaningful.
                        m_PeformanceCounter.NextValue();
                    }
                    token?.ThrowIfCancellationRequested();
                    // % Processor Time adds up every core, so it is divided by the core count: 400
                    // on an 8-core host reports 50.
                    CpuPercent = m_PeformanceCounter.NextValue() / m_NumProcessors;

                    token?.ThrowIfCancellationRequested();
                    // Refresh is needed because Process caches its values; without it the memory
                    // figures would stay at their first reading.
                    m_Process.Refresh();
                    VirtualMemorySize64 = m_Process.VirtualMemorySize64;
                    PrivateMemorySize64 = m_Process.PrivateMemorySize64;
                }
            }
            catch (Exception e)
            {
                // Cancellation lands here too, so a cancelled entry is treated like a failed one
                // and is dropped at the next SetProcesses.
                m_InUse = false;
                Error = e.Message;
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            var perfCounter = m_PeformanceCounter;
            var proc = m_Process;
            // The fields are cleared even when not disposing, so this object never touches the
            // process or counter again.
            m_PeformanceCounter = null;
            m_Process = null;
            if (disposing)
            {
                proc?.Dispose();
                perfCounter?.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
        }
    }

    static class ProcInfoUtils
    {
        /// <summary>
        /// Keys are lowercased, so "SRV1" and "srv1" share one entry.
        /// </summary>
        static ConcurrentDictionary<string, int> s_HostProcessorCount = new ConcurrentDictionary<string, int>();
        internal static string GetCommandLine(string host, int pid)
        {
            using (var searcher = new ManagementObjectSearcher(@"\\" + host + @"\root\cimv2", "SELECT CommandLine FROM Win32_Process WHERE ProcessId = " + pid.ToString()))
            using (var results = searcher.Get())
            {
                // With no process of that pid the result is empty, so SingleOrDefault gives null
                // and the command line comes back null.
                var cmdLineMo = results.Cast<ManagementBaseObject>().SingleOrDefault();
                return cmdLineMo?["CommandLine"]?.ToString();
            }
        }

        internal static int NumberCores(string host)
        {
            return s_HostProcessorCount.GetOrAdd(host.ToLower(), k =>
            {
                int procs = -1;
                using (ManagementClass mc = new ManagementClass(WmiUtils.ConnectToManagementScope(@"\\{0}\root\cimv2", host), new ManagementPath("Win32_ComputerSystem"), null))
                {
                    // WMI reports NumberOfLogicalProcessors as an unsigned 32-bit value, so it is
                    // unboxed as uint before the cast to int.
                    WmiUtils.WithManagementCollection(mc, mo => procs = (int)(uint)mo[@"NumberOfLogicalProcessors"]);
                }
                return procs;
            });
        }

        /// <summary>
        /// Performance counter instances of same-named processes carry suffixes "#1", "#2" and so
        /// on; each one's "ID Process" is read until it equals pid. If app#1 and app#2 hold other
        /// pids and app#3 does not exist, the loop stops and the bare name "app" is returned.
        /// </summary>
        internal static string GetPerformanceCounterInstanceName(string host, string processName, int pid)
        {
            int i = 1;
            string name = processName;
            var str = processName + "#" + i.ToString();

            var pcCounter = new PerformanceCounter("Process", "ID Process", str, host);
            while (true)
            {
                try
                {
                    if (pid == (int)pcCounter.NextValue())
                    {
                        name = str;
                        break;
                    }
                    else
                    {
                        i++;
                        str = processName + "#" + i.ToString();
                        pcCounter = new PerformanceCounter("Process", "ID Process", str, host);
                    }
                }
                catch (SystemException e)
                {
                    // Running off the end of the numbered instances is detected by asking the
                    // category whether the instance exists, whatever the message's language.
                    if (!PerformanceCounterCategory.InstanceExists(str, "Process", host))
                        break;
                    else
                        throw;
                }
            }
            return name;
        }
    }
}
