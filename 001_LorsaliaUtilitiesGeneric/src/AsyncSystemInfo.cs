using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;

namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// Shared background sampler. Callers share one instance per host, user and password, and a
    /// thread refreshes SystemInformationEx on a timer.
    /// </summary>
    public class AsyncSystemInfo : IDisposable
    {
        /// <summary>
        /// The key includes the password, so different credentials for the same host get separate
        /// samplers. An entry is removed when its instance is disposed.
        /// </summary>
        private static ConcurrentDictionary<string, AsyncSystemInfo> s_AsyncInfoCache = new ConcurrentDictionary<string, AsyncSystemInfo>();
        private Thread m_Thread;
        private System.IO.TextWriter m_LogStream;

        /// <summary>
        /// Treated as seconds when waiting. The starting value only acts as an upper bound, because
        /// UpdateSettings keeps the smaller value. For example, Min(10000, 60) = 60.
        /// </summary>
        int m_DynamicResourceRefreshRateSec = 10 * 1000;
        int m_StaticResourceSamplingRateSec = 10 * 1000;
        public ISystemInformation SystemInformationEx { get; private set; }
        bool m_IncludeRemoteSessionCount;
        bool m_IncludeIdle;
        AutoResetEvent AsyncRefreshThreadStop = new AutoResetEvent(false);
        ManualResetEvent m_SettingsChanged = new ManualResetEvent(false);
        /// <summary>
        /// A later caller can only tighten settings: rates only go down and the idle and session
        /// flags only turn on. timeoutAction is used only when the instance is first created.
        /// </summary>
        public static AsyncSystemInfo GetReusableAsyncSystemInfo(string hostname = null, string username = null, string password = null, int? dynamicRefreshRateSec = null, int? staticRefreshRateSec = null, bool includeRemoteSessionCount = true, bool includeIdle = true, Action<TimeSpan> timeoutAction = null)
        {
   
            // Null passes these checks and means "keep the current rate".
            DebuggingNoTranslate.AlwaysAssert((dynamicRefreshRateSec ?? 1) > 0, "dynamicRefreshRateSec must be > 0");
            DebuggingNoTranslate.AlwaysAssert((staticRefreshRateSec ?? 1) > 0, "staticRefreshRateSec must be > 0");
            // Local names are mapped to one key so they share a single sampler. A null host is
            // checked as localhost.
            if (NetworkUtilities2.IsLocalHost(hostname.EmptyAsNull() ?? "localhost"))
                hostname = "localhost";
            string key = $"{hostname};{username};{password}";
            bool isNew = false;
            // isNew only feeds the log message below.
            AsyncSystemInfo ret = s_AsyncInfoCache.GetOrAdd(key, k =>
            {
                isNew = true;
                return new AsyncSystemInfo(hostname, username, password, dynamicRefreshRateSec, staticRefreshRateSec, includeRemoteSessionCount, includeIdle, timeoutAction);
            });
            Debugging.DebugMessage($"Create ReusableAsyncSystemInfo {hostname};{username} => {isNew}");
            // Runs for existing instances too, so each caller's requests are merged in.
            ret.UpdateSettings(dynamicRefreshRateSec, staticRefreshRateSec, includeRemoteSessionCount, includeIdle);
            return ret;

        }
        /// <summary>
        /// Settings only ever tighten. Example: with static 3600 and dynamic 60, a call with
        /// dynamic 30 gives 30. A call with static 20 then gives static 20 and dynamic Min(30, 20)
        /// = 20.
        /// </summary>
        void UpdateSettings(int? dynamicRefreshRateSec, int? staticRefreshRateSec, bool includeRemoteSessionCount, bool includeIdle)
        {
            bool settingsChanged = false;
            if (includeIdle && !m_IncludeIdle)
            {
                settingsChanged = true;
                m_IncludeIdle = true;
            }
            if (includeRemoteSessionCount && !m_IncludeRemoteSessionCount)
            {
                settingsChanged = true;
                m_IncludeRemoteSessionCount = true;
            }
            if (staticRefreshRateSec != null || dynamicRefreshRateSec != null)
            {
                int oldStaticRefreshRateSec = m_StaticResourceSamplingRateSec;
                int oldDynamicRefreshRateSec = m_DynamicResourceRefreshRateSec;
                lock (this)
                {
                    if (staticRefreshRateSec != null)
                        m_StaticResourceSamplingRateSec = Math.Min(m_StaticResourceSamplingRateSec, staticRefreshRateSec.Value);
                    if (dynamicRefreshRateSec != null)
                        m_DynamicResourceRefreshRateSec = Math.Min(m_DynamicResourceRefreshRateSec, dynamicRefreshRateSec.Value);
                    // Keeps dynamic at or below static, so the loop wakes often enough to notice
                    // when the static period has passed.
                    m_DynamicResourceRefreshRateSec = Math.Min(m_DynamicResourceRefreshRateSec, m_StaticResourceSamplingRateSec);
                    settingsChanged = settingsChanged || m_StaticResourceSamplingRateSec != oldStaticRefreshRateSec || m_DynamicResourceRefreshRateSec != oldDynamicRefreshRateSec;
                }
            }
            // Wakes the thread so a shorter interval takes effect without waiting out the old one.
            if (settingsChanged)
                m_SettingsChanged.Set();
        }
        private AsyncSystemInfo(string hostname, string username, string password, int? dynamicRefreshRateSec, int? staticRefreshRateSec, bool includeRemoteSessionCount, bool includeIdle, Action<TimeSpan> timeoutAction)
        {
            m_LogStream = null;
            SystemInformationEx = SystemInformationClassFactory.GetSystemInformation(hostname, username, password, m_LogStream, SystemInfoItem.Default, SystemInfoItem.None, SystemInfoOption.IdleViaPerformanceCounter, false);
            // Defaults are 60 s for the dynamic rate and 3600 s for the static rate.
            UpdateSettings(dynamicRefreshRateSec ?? 60, staticRefreshRateSec ?? 3600, includeRemoteSessionCount, includeIdle);
            // One full update runs before the thread starts, so the first caller sees data.
            SystemInformationEx.Update(SystemInfoItem.Default);
            m_Thread = ThreadUtilities.StartOnBackgroundThread(AsyncRefreshThread, "AsyncRefreshThread");

        }
        private void AsyncRefreshThread() // runs in its own thread
        {
            try
            {
                if (m_LogStream != null)
                    m_LogStream.WriteLine("AsyncSystemInfo: Start thread.");
                DoAsyncRefreshThread();
            }
            catch (ThreadAbortException exc)
            {
                Thread.ResetAbort();
                if (m_LogStream != null)
                    m_LogStream.WriteLine("AsyncSystemInfo: " + exc.StackTrace);
            }
            finally
            {
                if (m_LogStream != null)
                    m_LogStream.WriteLine("AsyncSystemInfo: Thread terminated.");
            }
        }
        private void DoAsyncRefreshThread()
        {
            // Stop comes first because WaitAny returns the lowest signalled index, so stop wins
            // over a settings change.
            WaitHandle[] handles = new WaitHandle[] { AsyncRefreshThreadStop, m_SettingsChanged };

            // The constructor already did a full update, so the static period starts now.
            DateTime lastStaticRefresh = DateTime.UtcNow;
            while (true)
            {
                try
                {
                    int wait = WaitHandle.WaitAny(handles, TimeSpan.FromSeconds(m_DynamicResourceRefreshRateSec));
                    if (wait != WaitHandle.WaitTimeout && handles[wait] == AsyncRefreshThreadStop)
                        break;
                    // This is a manual-reset event. Without this reset, every following WaitAny
                    // would return at once.
                    m_SettingsChanged.Reset();
                    SystemInfoItem items;
                    // The full Default set is fetched once per static period. Between those, only
                    // Memory and DrainMode are refreshed.
                    if (lastStaticRefresh.AddSeconds(m_StaticResourceSamplingRateSec) <= DateTime.UtcNow)
                    {
                        lastStaticRefresh = DateTime.UtcNow;
                        items = SystemInfoItem.Default;
                    }
                    else
                    {
                        items = SystemInfoItem.Memory | SystemInfoItem.DrainMode;
                    }

                    if (m_IncludeIdle)
                        items |= SystemInfoItem.IdlePercent;
                    if (m_IncludeRemoteSessionCount)
                        items |= SystemInfoItem.RemoteSessionCount;
                    SystemInformationEx.Update(items);
                }
                catch (Exception exc)
                {
                    if (m_LogStream != null)
                        m_LogStream.WriteLine("AsyncSystemInfo: " + exc.StackTrace);
                }
            }

        }
        #region IDisposable
        #region IDisposable Support
        private bool disposedValue = false; // To detect redundant calls

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // The thread is stopped before its handles go.
                    AsyncRefreshThreadStop?.Set();
                    m_Thread?.Join();
                    foreach (var entry in s_AsyncInfoCache.Where(kv => kv.Value == this).ToList())
                        s_AsyncInfoCache.TryRemove(entry.Key, out _);
                    m_LogStream?.Dispose();
                    m_LogStream = null;
                    AsyncRefreshThreadStop?.Dispose();
                    AsyncRefreshThreadStop = null;
                    m_SettingsChanged?.Dispose();
                    m_SettingsChanged = null;
                }
                disposedValue = true;
            }
        }


        // This code added to correctly implement the disposable pattern.
        ~AsyncSystemInfo()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(false);
        }

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
        #endregion
    }
}
