using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using System.Management;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace Lorsalia.Utilities.Generic
{
  /// <summary>
  /// Watches Win32_ProcessTrace through WMI on one host and raises Start and End for processes
  /// whose command line, and optionally user, match regex filters. Events are raised on thread-pool
  /// threads.
  /// </summary>
  public class ProcessMonitor : IDisposable
  {
    // Try getting the last process creation event for up to 250ms
    static TimeSpan s_TimeToWaitForStartEvent = TimeSpan.FromMilliseconds(250);

    ManagementEventWatcher m_ProcessEvent;
    string m_UserFilter;
    IList<string> m_additionalDomains;
    string m_AdUser;
    string m_AdPassword;
    string m_ProcessFilter;
    ManagementScope m_Scope;
    bool m_IncludeUser;
    /// <summary>
    /// The delegate may be called on any thread, including some that have not been initialized for COM.
    /// </summary>
    Action<string, Exception> m_BackgroundErrorHandler;
    /// <summary>
    /// Maps a process id to its start information so End can reuse it. The OS reuses ids, so
    /// lookups also compare the process name.
    /// </summary>
    ConcurrentDictionary<Int32, ProcessStartInformation> m_ProcessDictionary = new ConcurrentDictionary<Int32, ProcessStartInformation>();
    Thread m_MonitorThread;
    ManualResetEvent m_Shutdown;

    /// <summary>
    /// The environment variable is read again on every access.
    /// </summary>
    static public bool DebugProcessMonitor =>
      EnvironmentVariableUtils.GetSystemEnvironmentVariable("EC_DEBUG_PROCESS_MONITOR", false);

    /// <summary>
    /// Start or Stop/End event receiver
    /// </summary>
    public delegate void ProcessMonitorEventArgs(ProcessMonitor sender, ProcessStartInformation eventArgs);

    /// <summary>
    /// ProcessMonitor start event (a new process was created)
    /// </summary>
    public event ProcessMonitorEventArgs Start;

    /// <summary>
    /// ProcessMonitor end event (an existing process exited)
    /// </summary>
    public event ProcessMonitorEventArgs End;

    /// <summary>
    /// Constructor. Uses WMI without filtering to receive process events. Do not use if CPU temperature is a concern.
    /// </summary>
    /// <param name="processFilter">Filter to match process names. All process names will match if null.</param>
    /// <param name="includeUser">Enable using and domains info (this can be an expensive operation and will delay 
    /// process-start events)</param>
    /// <param name="domains">AD Domains to search for user SID</param>
    /// <param name="user">A user with WMI administrator access on the remote computer, ignored if host is localhost</param>
    /// <param name="password">Password to use when WMI access is made to a remote host using the user credentials</param>
    /// <param name="host">The host to monitor. Use null to monitor local host</param>
    /// <param name="mode">Defines the preferred method for events notification: sync, async or auto</param>
    /// <param name="adUser">AD user to use for adding domains</param>
    /// <param name="adPassword">AD user password to use for adding domains</param>
    public ProcessMonitor(string host, bool includeUser = false, string processFilter = null, string userFilter = null, 
      string user = null, string password = null, IList<string> domains = null, string adUser = null, string adPassword = null,
      ProcessEventNotificationMode mode = ProcessEventNotificationMode.AsyncLocalSyncRemote, 
      Action<string, Exception> backgroundErrorHandler = null)
    {
      // The user filter is only applied when includeUser is set, so any other filter without it
      // would be silently ignored.
      DebuggingNoTranslate.AlwaysAssert(includeUser || userFilter == null || userFilter == ".*", "Must set includeUser if a non-default user filter is specified");
      // Null or empty becomes ".*", which matches everything.
      m_UserFilter = StringUtilities.EmptyAsNull(userFilter) ?? ".*";
      m_ProcessFilter = StringUtilities.EmptyAsNull(processFilter) ?? ".*";
      m_IncludeUser = includeUser;
      m_additionalDomains = domains;
      m_AdUser = adUser;
      m_AdPassword = adPassword;
      m_BackgroundErrorHandler = backgroundErrorHandler;

      ConnectionOptions options = new ConnectionOptions();
      // Credentials are set only for remote hosts, since WMI rejects explicit credentials on local
      // connections.
      if (user != null && !NetworkUtilities2.IsLocalHost(host, true))
      {
        options.Username = user;
        options.Password = password;
      }

      // if prefer async local, sync remote, then select correct option
      if (mode == ProcessEventNotificationMode.AsyncLocalSyncRemote)
      {
        // Resolves AsyncLocalSyncRemote here, so the dispatch below only ever sees Sync, Async or
        // PreferAsync.
        mode = NetworkUtilities2.IsLocalHost(host, true) ? ProcessEventNotificationMode.Async : ProcessEventNotificationMode.Sync;
      }

      string hostname = StringUtilities.EmptyAsNull(host)==null?"localhost" : host;
      // A null or empty host becomes localhost and then ".". A remote host keeps its given name.
      string computer = NetworkUtilities2.IsLocalHost(hostname, true) ? "." : host;
      var scopePath = $@"\\{computer}\root\cimv2";
      m_Scope = new ManagementScope(scopePath, options);

      // Win32_ProcessTrace is the parent class, so both start and stop trace events arrive. They
      // are told apart by ClassPath.ClassName.
      var query = new EventQuery(@"SELECT * FROM Win32_ProcessTrace");
      m_ProcessEvent = new ManagementEventWatcher(m_Scope, query);
      // The handler is attached in every mode but only fires after Start(). Sync mode reads events
      // through WaitForNextEvent instead.
      m_ProcessEvent.EventArrived += ProcessEvent_EventArrived;

      // async only: callback assigned, can return
      // sync only: don't use callback, just sync
      // preferasync: callback assigned, if error, convert to sync

      if (mode == ProcessEventNotificationMode.Sync)
        MonitorWithSync(m_ProcessEvent, host);
      else if (mode == ProcessEventNotificationMode.Async)
        m_ProcessEvent.Start();
      else if (mode == ProcessEventNotificationMode.PreferAsync)
      {
        try
        {
          m_ProcessEvent.Start();
        }
        catch (UnauthorizedAccessException)
        {
          // Without access for asynchronous delivery, this falls back to polling on a background
          // thread.
          MonitorWithSync(m_ProcessEvent, host);
        }
        catch (COMException ex) when (ex.HResult == -2147023174)   // asynchronous calls are not valid on local machine, no node lan support
        {
          MonitorWithSync(m_ProcessEvent, host);
        }
      }
      else
        DebuggingNoTranslate.AlwaysAssert(false, $"Unexpected NotificationMode mode: {mode}");
    }

    /// <summary>
    /// Sync mode: a dedicated thread pulls events, and m_Shutdown and m_MonitorThread exist only in
    /// this mode.
    /// </summary>
    void MonitorWithSync(ManagementEventWatcher watcher, string host)
    {
      // Perform an initial wait on the watcher to initialize it
      watcher.Options.Timeout = TimeSpan.FromSeconds(0.1);
      try
      {
        // The first wait is expected to time out after 0.1 s. Any other error propagates out of
        // the constructor.
        watcher.WaitForNextEvent();
      }
      catch (ManagementException ex) when (ex.ErrorCode == ManagementStatus.Timedout)
      {
        // ignore initial timeout;
      }
      // In the async modes m_Shutdown stays null, and Dispose checks for that.
      m_Shutdown = new ManualResetEvent(false);
      m_MonitorThread = ThreadUtilities.StartOnBackgroundThread(() => MonitorThreadMain(watcher,host), "Process Monitor", true);
    }

    void MonitorThreadMain(ManagementEventWatcher watcher, string host)
    {
      try
      {
        // Set the timeout so that we have to unblock every second to check if we need to exit early
        watcher.Options.Timeout = TimeSpan.FromSeconds(1);

        while (true)
        {
          ManagementBaseObject e = null;
          try
          {
            // Returns one event, or throws Timedout after 1 s when none arrives.
            e = watcher.WaitForNextEvent();
          }
          catch (ManagementException ex) when (ex.ErrorCode == ManagementStatus.Timedout)
          {
            // Ignore a timeout, that's just a quick way to check if we need to retry in case the management event call
            // did not throw an error on controlled shutdown
          }
          // Check if we need to shut down in response to our controlling thread
          if (this.m_Shutdown.WaitOne(TimeSpan.Zero))
          {
            // Shutdown is checked after every wait, so it is noticed within about one second. An
            // event received in that same iteration is dropped.
            Debugging.DebugMessage(DebugProcessMonitor, "ProcessMonitor: shutdown");
            break;
          }

          // Check if we got new process event
          if (e != null)
          {
            // process in a separate thread in case user/domain look-up is slow
            //   (remote queries can take seconds and can time-out)
            // dispatch events on thread pool
            // necessary because will otherwise block waiting for start event from updating new process dictionary
            if (e.ClassPath.ClassName == "Win32_ProcessStartTrace")
            {
              // e is declared inside the loop, so each task captures its own event object.
              Task.Run(() => ProcessStartedHandler(e));
            }
            else if (e.ClassPath.ClassName == "Win32_ProcessStopTrace")
            {
              Task.Run(() => ProcessEndHandler(e));
            }
          }
        }
      }
      catch (AccessViolationException ex)
      {
        Console.WriteLine($"Access violation while monitoring {host}: {ex}");
        // Ends the whole process with exit code 1, not just the monitor thread.
        Environment.Exit(1);
      }
      catch (Exception ex)
      {
        // Report exceptions that terminated the monitor loop, but that we didn't expect
        m_BackgroundErrorHandler?.Invoke(host, ex);
        // After this the loop has ended and no further events are delivered. The monitor does not
        // restart itself.
        Debugging.DebugMessage(true, $"ProcessMonitor: Exception in monitor thread while monitoring {host}: {ex}");
      }
      
    }

    bool CheckFilter(ProcessStartInformation info)
    {
      bool result;
      // Regex.IsMatch is unanchored and ignores case, so the filter may match any part of the
      // command line. A null User is matched as an empty string.
      if ((String.IsNullOrWhiteSpace(m_ProcessFilter) || Regex.IsMatch(info.FullCommandLine, m_ProcessFilter, RegexOptions.IgnoreCase)) &&
          (!m_IncludeUser || String.IsNullOrWhiteSpace(m_UserFilter) || Regex.IsMatch(info.User ?? "", m_UserFilter, RegexOptions.IgnoreCase)))
      {
        result = true;
      }
      else
      {
        result = false;
      }

      // Logged only when EC_DEBUG_PROCESS_MONITOR is set.
      Debugging.DebugMessage(DebugProcessMonitor, $"ProcessMonitor: {m_ProcessFilter} {info.FullCommandLine} {m_IncludeUser} {m_UserFilter} {info.User} => {result}");

      return result;
    }

    /// <summary>
    /// Async delivery: runs on a WMI callback thread and hands work straight to the thread pool.
    /// </summary>
    void ProcessEvent_EventArrived(object sender, EventArrivedEventArgs e)
    {
      if (e.NewEvent.ClassPath.ClassName == "Win32_ProcessStartTrace")
      {
        // process in a separate thread in case user/domain look-up is slow
        //   (remote queries can take seconds and can time-out)
        // dispatch events on thread pool
        // necessary because will otherwise block waiting for start event from updating new process dictionary
        Task.Run(() => ProcessStartedHandler(e.NewEvent));
      }
      else if (e.NewEvent.ClassPath.ClassName == "Win32_ProcessStopTrace")
      {
        Task.Run(() => ProcessEndHandler(e.NewEvent));
      }
    }

    void ProcessStartedHandler(ManagementBaseObject e)
    {
      var info = new ProcessStartInformation(e, m_Scope, m_IncludeUser, m_additionalDomains);
      // Stored before filtering so End can find it. An older entry for a reused id is overwritten.
      m_ProcessDictionary[info.ProcessId] = info;
      if (CheckFilter(info))
      {
        // Exceptions from Start subscribers are swallowed. End subscribers are not wrapped this
        // way: their exceptions end in ProcessEndHandler's task.
        try { Start?.Invoke(this, info); } catch { }
      }
    }

    /// <summary>
    /// Runs on the thread pool. When the start entry is missing or has a different name, it waits
    /// briefly for ProcessStartedHandler to add it. An exception stays in the returned task, as
    /// one from ProcessStartedHandler stays in its own.
    /// </summary>
    async Task ProcessEndHandler(ManagementBaseObject e)
    {
      var processName = e.Properties["ProcessName"].Value.ToString();
      // WMI gives ProcessID as a boxed UInt32. Unboxing must use that exact type before the int
      // conversion.
      int processID = (int) (UInt32) e.Properties["ProcessID"].Value;

      ProcessStartInformation info = null;
      if (!m_ProcessDictionary.TryGetValue(processID, out info) || info.ProcessName!=processName)
      {
        // ProcessStart event has not yet been called. Wait until it has.
        // This often happens for processes started from a taskbar shortcut. It appears that it takes up to 50ms
        // for process start to be called after process end is called
        var pollingInterval = TimeSpan.FromMilliseconds(50);

        var timer = Stopwatch.StartNew();
        // 250 ms of polling every 50 ms gives about five lookups before giving up.
        while (timer.Elapsed<s_TimeToWaitForStartEvent)
        {
          if (m_ProcessDictionary.TryGetValue(processID, out info) && info.ProcessName==processName)
          {
            // The entry is removed once matched. TryRemove returns the same entry into info.
            m_ProcessDictionary.TryRemove(processID, out info);
            // Found the matching process, stop waiting    
            break;
          }
          await Task.Delay(pollingInterval);
        }
        // An entry that an older process left under a reused id is not this process's.
        if (info != null && info.ProcessName != processName)
          info = null;
      }

      // End event
      if (End != null)
      {
        if (info == null)
        {
          // With no start information, the record is built from the stop event itself, with the AD
          // credentials supplied for domain lookup.
          info = new ProcessStartInformation(e, m_Scope, m_IncludeUser, m_additionalDomains, m_AdUser, m_AdPassword);
        }

        if (CheckFilter(info))
        {
          End?.Invoke(this, info);
        }
      }
    }

    #region IDisposable Support
    private bool m_Disposed = false; // To detect redundant calls
    /// <summary>
    /// With disposing false, as from the finalizer, no managed objects are touched; only the flag
    /// is set.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (!m_Disposed)
      {
        if (disposing)
        {
          // A monitor thread exists only in Sync mode.
          if (m_MonitorThread?.IsAlive ?? false)
          {
            m_Shutdown?.Set();
            // Sanity check to make sure the monitor thread noticed that we want it down
            if (!m_MonitorThread.Join(TimeSpan.FromSeconds(5)))
            {
              // The problem is reported, but disposal continues even if the thread is still
              // running.
              m_BackgroundErrorHandler?.Invoke("cleanup", new Exception("Monitor thread did not exit in time"));
            }
          }
          // Ensure known cleanup event handlers aren't left registered
          if (m_ProcessEvent != null)
          {
            m_ProcessEvent.EventArrived -= ProcessEvent_EventArrived;
            // Only if the eventing is still running, otherwise it could block
            if (m_MonitorThread != null)
            {
              m_ProcessEvent.Stop();
            }
            // Disposal happens in every mode, after the handler is detached so no late callback
            // reaches this instance.
            m_ProcessEvent.Dispose();
            m_ProcessEvent = null;
          }
          if (m_Shutdown != null)
          {
            m_Shutdown.Dispose();
            m_Shutdown = null;
          }
        }

        m_Disposed = true;
      }
    }

    ~ProcessMonitor()
    {
      // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
      Dispose(false);
    }

    // This code added to correctly implement the disposable pattern.
    public void Dispose()
    {
      Dispose(true);
      // The finalizer has nothing left to do once Dispose(true) has run.
      GC.SuppressFinalize(this);
    }
    #endregion
  }

  /// <summary>
  /// Typed feature identifiers named after process properties. The generic argument fixes the value
  /// type each feature carries.
  /// </summary>
  public static class ProcessFeatures
  {
    public static FeatureId<UInt32> HandleCount                = FeatureId<UInt32>.Create("HandleCount");
    public static FeatureId<UInt32> ThreadCount                = FeatureId<UInt32>.Create("ThreadCount");
    public static FeatureId<String> Description                = FeatureId<String>.Create("Description");
    public static FeatureId<String> Name                       = FeatureId<String>.Create("Name");
    public static FeatureId<UInt64> PrivateBytes               = FeatureId<UInt64>.Create("PrivateBytes");
    public static FeatureId<String> Caption                    = FeatureId<String>.Create("Caption");
    public static FeatureId<String> CommandLine                = FeatureId<String>.Create("CommandLine");
    public static FeatureId<String> CreationClassName          = FeatureId<String>.Create("CreationClassName");
    public static FeatureId<DateTime> CreationDate             = FeatureId<DateTime>.Create("CreationDate");
    public static FeatureId<String> CSCreationClassName        = FeatureId<String>.Create("CSCreationClassName");
    public static FeatureId<String> CSName                     = FeatureId<String>.Create("CSName");
    public static FeatureId<String> ExecutablePath             = FeatureId<String>.Create("ExecutablePath");
    public static FeatureId<ushort> ExecutionState             = FeatureId<ushort>.Create("ExecutionState");
    public static FeatureId<String> Handle                     = FeatureId<String>.Create("Handle");
    public static FeatureId<DateTime> InstallDate              = FeatureId<DateTime>.Create("InstallDate");
    public static FeatureId<UInt64> KernelModeTime             = FeatureId<UInt64>.Create("KernelModeTime");
    public static FeatureId<UInt32> MaximumWorkingSetSize      = FeatureId<UInt32>.Create("MaximumWorkingSetSize");
    public static FeatureId<UInt32> MinimumWorkingSetSize      = FeatureId<UInt32>.Create("MinimumWorkingSetSize");
    public static FeatureId<String> OSCreationClassName        = FeatureId<String>.Create("OSCreationClassName");
    public static FeatureId<String> OSName                     = FeatureId<String>.Create("OSName");
    public static FeatureId<UInt64> OtherOperationCount        = FeatureId<UInt64>.Create("OtherOperationCount");
    public static FeatureId<UInt64> OtherTransferCount         = FeatureId<UInt64>.Create("OtherTransferCount");
    public static FeatureId<UInt32> PageFaults                 = FeatureId<UInt32>.Create("PageFaults");
    public static FeatureId<UInt32> PageFileUsage              = FeatureId<UInt32>.Create("PageFileUsage");
    public static FeatureId<UInt32> ParentProcessId            = FeatureId<UInt32>.Create("ParentProcessId");
    public static FeatureId<UInt32> PeakPageFileUsage          = FeatureId<UInt32>.Create("PeakPageFileUsage");
    public static FeatureId<UInt64> PeakVirtualSize            = FeatureId<UInt64>.Create("PeakVirtualSize");
    public static FeatureId<UInt32> PeakWorkingSetSize         = FeatureId<UInt32>.Create("PeakWorkingSetSize");
    public static FeatureId<UInt32> Priority                   = FeatureId<UInt32>.Create("Priority");
    public static FeatureId<UInt64> PrivatePageCount           = FeatureId<UInt64>.Create("PrivatePageCount");
    public static FeatureId<UInt32> ProcessId                  = FeatureId<UInt32>.Create("ProcessId");
    public static FeatureId<UInt32> QuotaNonPagedPoolUsage     = FeatureId<UInt32>.Create("QuotaNonPagedPoolUsage");
    public static FeatureId<UInt32> QuotaPagedPoolUsage        = FeatureId<UInt32>.Create("QuotaPagedPoolUsage");
    public static FeatureId<UInt32> QuotaPeakNonPagedPoolUsage = FeatureId<UInt32>.Create("QuotaPeakNonPagedPoolUsage");
    public static FeatureId<UInt32> QuotaPeakPagedPoolUsage    = FeatureId<UInt32>.Create("QuotaPeakPagedPoolUsage");
    public static FeatureId<UInt64> ReadOperationCount         = FeatureId<UInt64>.Create("ReadOperationCount");
    public static FeatureId<UInt64> ReadTransferCount          = FeatureId<UInt64>.Create("ReadTransferCount");
    public static FeatureId<UInt32> SessionId                  = FeatureId<UInt32>.Create("SessionId");
    public static FeatureId<String> Status                     = FeatureId<String>.Create("Status");
    public static FeatureId<DateTime> TerminationDate          = FeatureId<DateTime>.Create("TerminationDate");
    public static FeatureId<UInt64> UserModeTime               = FeatureId<UInt64>.Create("UserModeTime");
    public static FeatureId<UInt64> VirtualSize                = FeatureId<UInt64>.Create("VirtualSize");
    public static FeatureId<String> WindowsVersion             = FeatureId<String>.Create("WindowsVersion");
    public static FeatureId<UInt64> WorkingSetSize             = FeatureId<UInt64>.Create("WorkingSetSize");
    public static FeatureId<UInt64> WriteOperationCount        = FeatureId<UInt64>.Create("WriteOperationCount");
    public static FeatureId<UInt64> WriteTransferCount         = FeatureId<UInt64>.Create("WriteTransferCount");
  }
}
