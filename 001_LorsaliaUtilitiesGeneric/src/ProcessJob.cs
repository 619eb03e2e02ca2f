using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Collections;
using Lorsalia.Configuration;


namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// Wraps a Windows job object so that the processes added to it share a memory cap and,
    /// optionally, end when the job handle closes.
    /// </summary>
    public class ProcessJob : IDisposable
    {
        #region Public Const

        public const int BYTES_PER_MEGABYTE = 1024 * 1024;

        #endregion Public Const

        #region Private Members

        private Handle m_JobHandle;
        private List<Process> m_Processes;
        private Process m_LastStringProcess;
        private Handle m_JobCompletionPortHandle;
        private readonly object m_WaitLock = new object();
        private bool m_ZeroProcessReported;

        #endregion Private Members

        #region Public Properties

        public IList<Process> Processes
        {
            get { return m_Processes.AsReadOnly(); }
        }
        #endregion Public Properties

        #region Constructor

        /// <summary>
        /// maxMemMB of 0 means no memory limit. When jobExited is given, a background thread waits
        /// for the job to empty and then calls it once.
        /// </summary>
        public ProcessJob(uint maxMemMB, bool killOnJobClose, Action<ProcessJob> jobExited = null)
        {
            m_Processes = new List<Process>();
            IntPtr jobHandle = NativeMethods.CreateJobObject(IntPtr.Zero, IntPtr.Zero);
            m_JobHandle = new Handle(jobHandle);

            var extendedLimitInformation = new JOBOBJECT_EXTENDED_LIMIT_INFORMATION();


            // These are the expected marshalled sizes of the native limit structures for 32-bit
            // and 64-bit processes. SetInformationJobObject is passed Marshal.SizeOf, so a struct
            // that drifts from the native layout would fail here first.
            int expectedLength = (IntPtr.Size == 4) ? 48 : 64;
            Debugging.AlwaysAssert(UtilityError.SizeOfJobObjectBasicLimitInformationIsButExpectItToBe, Marshal.SizeOf(typeof(JOBOBJECT_BASIC_LIMIT_INFORMATION)) == expectedLength, Marshal.SizeOf(typeof(JOBOBJECT_BASIC_LIMIT_INFORMATION)), expectedLength);

            expectedLength = (IntPtr.Size == 4) ? 112 : 144;
            Debugging.AlwaysAssert(UtilityError.SizeOfJobObjectExtendedLimitInformationIsButExpectItToBe, Marshal.SizeOf(typeof(JOBOBJECT_EXTENDED_LIMIT_INFORMATION)) == expectedLength, Marshal.SizeOf(typeof(JOBOBJECT_EXTENDED_LIMIT_INFORMATION)), expectedLength);

            extendedLimitInformation.basicInfo.LimitFlags = 0;

            if (killOnJobClose)
                extendedLimitInformation.basicInfo.LimitFlags |= LimitFlags.JOB_OBJECT_LIMIT_KILL_ON_JOB_CLOSE;

            if (maxMemMB != 0)
            {
                extendedLimitInformation.basicInfo.LimitFlags |= LimitFlags.JOB_OBJECT_LIMIT_JOB_MEMORY;
                // The cast keeps the product in 64 bits. For example, 4096 MB gives 4294967296
                // bytes instead of wrapping.
                extendedLimitInformation.jobMemoryLimit = (long)maxMemMB * BYTES_PER_MEGABYTE;
            }

            if (!NativeMethods.SetInformationJobObject(m_JobHandle.IntPtr, JobObjectInfoClass.JobObjectExtendedLimitInformation, ref extendedLimitInformation, Marshal.SizeOf(extendedLimitInformation)))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }

            if (jobExited != null)
            {
                // The thread is marked as background so it never keeps the application alive.
                // Failures are only logged and are never passed back to the constructor's caller.
                new Thread(j =>
                {
                    var self = (ProcessJob) j;
                    try
                    {
                        self.WaitForAllProcessesToExit();
                        jobExited(self);
                    }
                    catch (Exception e)
                    {
                        DebuggingNoTranslate.OutputDebugString($"Error in WaitForAllProcessesToExit {e}");
                    }
                })
                { IsBackground = true, Name = "Job wait" }.Start(this);
            }
        }

        #endregion Constructor

        #region Public Methods


        /// <summary>
        /// Returns the process for the first id in the job's list, cached between calls. It looks
        /// the process up again only when the cached one is missing or has exited. It returns null
        /// when the job is empty or the id no longer maps to a running process.
        /// </summary>
        public Process GetFirstProcess()
        {
            if (m_LastStringProcess == null || m_LastStringProcess.HasExited)
            {
                m_LastStringProcess = null;
                var processIds = GetProcessIds();
                if (processIds.Count == 0)
                    return null;

                try
                {
                    m_LastStringProcess = Process.GetProcessById(processIds.First());
                }
                catch
                {
                    return null;
                }
            }
            else
            {
                // Refresh discards cached property values so that callers see the current state of
                // the live process.
                m_LastStringProcess.Refresh();
            }

            try
            {
                return m_LastStringProcess;
            }
            catch
            {
                return null;
            }
        }


        /// <summary>
        /// Returns true once the job reports no active processes. It returns false when the timeout
        /// runs out. A null timeout waits indefinitely.
        /// </summary>
        public bool WaitForAllProcessesToExit(TimeSpan? timeToWait = null)
        {
            var stopwatch = Stopwatch.StartNew();
            if (!Monitor.TryEnter(m_WaitLock, timeToWait ?? Timeout.InfiniteTimeSpan))
                return false;

            try
            {
                if (m_ZeroProcessReported && GetProcessIds().Count == 0)
                    return true;

                // The completion port is created and tied to the job once, on the first call. Later
                // calls reuse it.
                if (m_JobCompletionPortHandle == null)
                {
                    IntPtr completionPortHandle = NativeMethods.CreateIoCompletionPort(Handle.INVALID_HANDLE_VALUE, IntPtr.Zero, UIntPtr.Zero, 1);
                    Debugging.AlwaysAssert(UtilityError.CouldNotOpenCompletionPort, completionPortHandle != IntPtr.Zero);

                    m_JobCompletionPortHandle = new Handle(completionPortHandle);

                    var joacp = new NativeMethods.JOBOBJECT_ASSOCIATE_COMPLETION_PORT();
                    joacp.CompletionKey = m_JobHandle.IntPtr;
                    joacp.CompletionPort = m_JobCompletionPortHandle.IntPtr;

                    if (!NativeMethods.SetInformationJobObject(m_JobHandle.IntPtr, JobObjectInfoClass.JobObjectAssociateCompletionPortInformation,
                        ref joacp, Marshal.SizeOf(joacp)))
                    {
                        throw new Win32Exception(Marshal.GetLastWin32Error());
                    }
                }

                // A null timeout becomes -1, which as a uint is INFINITE. A timeout of 5 seconds
                // becomes 5000.
                var timeOut = (uint)(timeToWait.HasValue ? (int)(uint)timeToWait.Value.TotalMilliseconds : -1 /* Infinite */);

                while (NativeMethods.GetQueuedCompletionStatus(m_JobCompletionPortHandle.IntPtr, out var numberBytes, out var completionKey, out var pOverlapped, timeOut))
                {
                    // The port also delivers other job messages, such as new or exited processes. Only
                    // the message for zero active processes ends the wait.
                    if (numberBytes == NativeMethods.JOB_OBJECT_MSG_ACTIVE_PROCESS_ZERO)
                    {
                        m_ZeroProcessReported = true;
                        return true;
                    }

                    if (timeToWait.HasValue)
                    {
                        // After each non-final message, the remaining budget is recomputed from the
                        // stopwatch. This keeps the total wait close to timeToWait.
                        var newTimeOut = (timeToWait.Value - stopwatch.Elapsed).TotalMilliseconds;
                        if (newTimeOut <= 0)
                            return false;

                        timeOut = (uint)newTimeOut;
                    }
                }

                return false;
            }
            finally
            {
                Monitor.Exit(m_WaitLock);
            }
        }


        public void Close()
        {
            Dispose(true);
        }

        ~ProcessJob()
        {
            Dispose(false);
        }

#region IDisposable Pattern
        private bool m_Disposed;
        /// <summary>
        /// Only an explicit Dispose or Close does any work. The finalizer path leaves handles
        /// alone.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!m_Disposed && (disposing == true))
            {
                m_Disposed = true;
                if (m_JobHandle != null)
                {
                    // Closing the job handle triggers kill-on-close, if the job was created with
                    // it.
                    m_JobHandle.Close();
                    m_JobHandle = null;

                    foreach (var process in m_Processes)
                    {
                        // The unbounded wait only follows a process that exits within 100 ms.
                        // Waiting without a timeout also lets redirected output finish draining.
                        if (process.WaitForExit(100)) // check if killed on job close process already gone
                            process.WaitForExit();
                    }
                }

                if (m_JobCompletionPortHandle != null)
                {
                    m_JobCompletionPortHandle.Close();
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Returns false when assignment fails because the process has already exited. Any other
        /// failure throws. Only assigned processes are tracked.
        /// </summary>
        public bool Add(Process process)
        {
            if (!NativeMethods.AssignProcessToJobObject(m_JobHandle.IntPtr, process.Handle))
            {
                if (!process.HasExited)
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }
                else
                {
                    return false;
                }
            }

            m_Processes.Add(process);
            return true;
        }

        public JOBOBJECT_EXTENDED_LIMIT_INFORMATION Query()
        {
            return GetJobInfo(m_JobHandle);
        }

        public JOBOBJECT_BASIC_ACCOUNTING_INFORMATION GetAccountingInfo()
        {
            return GetJobBasicAcountingInfo(m_JobHandle);
        }

        public static JOBOBJECT_EXTENDED_LIMIT_INFORMATION GetJobInfo(Handle jobHandle=null)
        {
            // A null handle becomes a zero handle, and QueryInformationJobObject then reports on
            // the job that contains the calling process.
            jobHandle = jobHandle ?? new Handle(IntPtr.Zero);

            var extendedLimitInformation = new JOBOBJECT_EXTENDED_LIMIT_INFORMATION();

            var length = 0;
            extendedLimitInformation.basicInfo.LimitFlags = 0;
            if (!NativeMethods.QueryInformationJobObject(jobHandle.IntPtr, JobObjectInfoClass.JobObjectExtendedLimitInformation, ref extendedLimitInformation, Marshal.SizeOf(extendedLimitInformation), ref length))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }

            Debugging.AlwaysAssert(UtilityError.IncorrectReturnSizeFromQueryInformationJobObject, length == Marshal.SizeOf(extendedLimitInformation));

            return extendedLimitInformation;
        }

        public static JOBOBJECT_BASIC_ACCOUNTING_INFORMATION GetJobBasicAcountingInfo(Handle jobHandle=null)
        {
            jobHandle = jobHandle ?? new Handle(IntPtr.Zero);

            var basicAccountingInfo = new JOBOBJECT_BASIC_ACCOUNTING_INFORMATION();

            var length = 0;
            if (!NativeMethods.QueryInformationJobObject(jobHandle.IntPtr, JobObjectInfoClass.JobObjectBasicAccountingInformation, ref basicAccountingInfo, Marshal.SizeOf(basicAccountingInfo), ref length))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }

            Debugging.AlwaysAssert(UtilityError.IncorrectReturnSizeFromQueryInformationJobObject, length == Marshal.SizeOf(basicAccountingInfo));

            return basicAccountingInfo;
        }

        public static JOBOBJECT_PROCESS_ID_LIST GetJobProcessIds(Handle jobHandle = null)
        {
            jobHandle = jobHandle ?? new Handle(IntPtr.Zero);


            var processIdList = new JOBOBJECT_PROCESS_ID_LIST();

            var length = 0;
            // The list structure has a fixed size and the returned length is not checked, so a job
            // can hold more ids than are copied here.
            if (!NativeMethods.QueryInformationJobObject(jobHandle.IntPtr, JobObjectInfoClass.JobObjectBasicProcessIdList, ref processIdList, Marshal.SizeOf(processIdList), ref length))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }

            return processIdList;
        }

        public List<int> GetProcessIds()
        {
            var processIdList = GetJobProcessIds(this.m_JobHandle);
            // Only the first NumberOfProcessIdsInList entries are valid. Each one is stored
            // pointer-sized and narrowed to an int id.
            return processIdList.ProcessIdList.Take((int) processIdList.NumberOfProcessIdsInList).Select(x => ((IntPtr)x).ToInt32()).ToList();
        }

        public static bool CurrentProcessIsInJob()
        {
            int result;
            // Passing a zero job handle asks whether the process belongs to any job.
            if (! NativeMethods.IsProcessInJob(Process.GetCurrentProcess().Handle, IntPtr.Zero, out result))
                throw new Win32Exception(Marshal.GetLastWin32Error());

            return result != 0;
        }


        #endregion Private Methods
    }
}
