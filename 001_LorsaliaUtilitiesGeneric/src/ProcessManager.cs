using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using Lorsalia.Configuration;

using Environment = System.Environment;
using System.Runtime.InteropServices;


namespace Lorsalia.Utilities.Generic
{
    public class ProcessManager : IDisposable
    {
        /// <summary>
        /// Run returns this value instead of an exit code when its wait times out.
        /// </summary>
        public const int PROCESS_TIMEOUT = -12345;

        #region Public Static Methods

        [DllImport("user32.dll")]
        private static extern bool SetWindowText(IntPtr hWnd, string text);

        /// <summary>
        /// Starts the process and wraps it. Without a job, the process goes into a new job that has
        /// no memory cap and kill-on-close set.
        /// </summary>
        public static ProcessManager Start(string executable, string cmdline = "",
            TextWriter stdout = null, TextWriter stderr = null, string workingDirectory = null,
            EventWaitHandle exitEvent = null, Action onExit = null,
            ProcessPriorityClass priority = ProcessPriorityClass.BelowNormal, bool createConsoleWindow = false,
            bool? useShellExecute = null, ProcessJob job = null,
            IDictionary<string, string> setEnvironmentVariables = null,
            Func<string, string> ioFilter = null, ProcessWindowStyle windowStyle = ProcessWindowStyle.Normal, string user=null, string password=null, bool loadUserProfile = false, bool redirectStandardInput = false)
        {
            var process = StartProcess(executable, cmdline, stdout, stderr, workingDirectory, exitEvent, onExit, priority,
                createConsoleWindow, useShellExecute, setEnvironmentVariables, ioFilter, windowStyle, user, password, redirectStandardInput, loadUserProfile);


            return new ProcessManager(process, job);
        }

        public static int Run(string executable, string cmdline,
            TextWriter stdout = null, TextWriter stderr = null, string workingDirectory = null,
            ProcessPriorityClass priority = ProcessPriorityClass.BelowNormal, bool createConsoleWindow = false, int timeoutMilliseconds=0, TimeSpan? timeout = null, ProcessJob job = null,
            bool? useShellExecute = null,
            IDictionary<string, string> setEnvironmentVariables = null, ProcessWindowStyle windowStyle=ProcessWindowStyle.Normal, string user = null, string password = null, bool loadUserProfile = false)
        {
            // A TimeSpan takes precedence over timeoutMilliseconds. A result of 0 or less means
            // wait without limit.
            if (timeout != null)
                timeoutMilliseconds = (int)timeout.Value.TotalMilliseconds;


            // Leaving the using block disposes the manager. On a timeout, that kills the
            // still-running child before PROCESS_TIMEOUT is returned.
            using (var manager = Start(executable, cmdline, stdout, stderr, workingDirectory,
                priority: priority, createConsoleWindow: createConsoleWindow, job: job, useShellExecute: useShellExecute, setEnvironmentVariables: setEnvironmentVariables, windowStyle: windowStyle, user:user, password:password, loadUserProfile: loadUserProfile))
            {
                if (timeoutMilliseconds > 0)
                {
                    if (!manager.Process.WaitForExit(timeoutMilliseconds))
                    {
                        return PROCESS_TIMEOUT;
                    }

                    return manager.Process.ExitCode;
                }

                // The untimed wait also waits for redirected output to drain, so every line has
                // been written before ExitCode is read.
                manager.Process.WaitForExit();

                return manager.Process.ExitCode;
            }
        }

        #endregion Public Static Methods

        #region Public Static Methods

        public static int RunBatScript(string script, string cmdline, TextWriter stdout, TextWriter stderr)
        {
            string cmdExe = Environment.GetEnvironmentVariable("COMSPEC");
            Debugging.AlwaysAssert(UtilityError.CannotFindCmdExe, !string.IsNullOrEmpty(cmdExe) && File.Exists(cmdExe));

            // With no script, cmdline is handed to cmd /c directly. Otherwise the script path is
            // quoted so that paths with spaces still work.
            if (string.IsNullOrEmpty(script))
            {
                return Run(cmdExe, $"/c  {cmdline}", stdout, stderr);
            }

            return Run(cmdExe, $"/c \"{script}\" {cmdline}", stdout, stderr);
        }
    
        public static int RunPowershellScript(TextWriter stdout, TextWriter stderr, string scriptFile, params string[] parameters)
        {
            var paramString = CommandLineParser.MakeCommandLine(parameters);
            // This clears the variable for the current process, which affects this child and every
            // process started here afterwards.
            Environment.SetEnvironmentVariable("PSModulePath", null);

            return Run(@"C:\Windows\System32\WindowsPowerShell\v1.0\powershell.exe",
                "-ExecutionPolicy Unrestricted -Noninteractive -File \"" + scriptFile + "\" " + paramString, stdout, stderr);
        }

        #endregion 

        #region Public Properties
        public Process Process { get; private set; }
        public ProcessJob Job { get; private set; }

        #endregion Public Properties

        #region Constructor

        public ProcessManager(Process process, ProcessJob job=null)
        {
            this.Process = process;
            // If adding the process to the job fails, Job is set to null and the process keeps
            // running outside any job. The warning is logged only while it is still alive.
            this.Job = job ?? new ProcessJob(0, true);

            try
            {
                Job.Add(process);
            }
            catch
            {
                Job = null;

                if (!process.HasExited)
                {
                    Log.TraceWarning(Log.UTILS_TRACE_CATEGORY, "Warning: current process is already in a job so child process cannot be added");
                }
            }


        }

        public Task ExitedAsync()
        {
            var tcs = new TaskCompletionSource<object>();
            // The handler is subscribed before HasExited is checked, so an exit in between is not
            // missed. TrySetResult tolerates both paths completing.
            Process.Exited += (s, e) => tcs.TrySetResult(null);
            if (Process.HasExited)
            {
                tcs.TrySetResult(null);
            }
            return tcs.Task;
        }

        #endregion Constructor

        #region Public Methods

        public static Process StartProcess(string executable, string cmdline = "", TextWriter stdout = null, TextWriter stderr = null, string workingDirectory = null, EventWaitHandle exitEvent = null, Action onExit = null, ProcessPriorityClass priority = ProcessPriorityClass.BelowNormal, bool createConsoleWindow = false, 
            bool? useShellExecute = null, IDictionary<string, string> setEnvironmentVariables = null, Func<string, string> ioFilter = null,
            ProcessWindowStyle windowStyle = ProcessWindowStyle.Normal, string user = null, string password = null, bool redirectStandardInput = false, bool loadUserProfile = false)
        {
            // A name that is not an existing file is looked up on PATH, and the call asserts if it
            // is still not found.
            if (!File.Exists(executable))
            {
                var pathExecutable = FileUtilities.FindOnPath(executable);
                Debugging.AlwaysAssert(UtilityError.CannotFind, File.Exists(pathExecutable), executable);
                executable = pathExecutable;
            }

            var process = new Process();

            try
            {
                process.StartInfo.FileName = executable;
                process.StartInfo.Arguments = cmdline;

                process.StartInfo.WindowStyle = windowStyle;
                if (!string.IsNullOrEmpty(user))
                {
                    process.StartInfo.UserName = user;
                    SecureString sec = new SecureString();
                    // A non-empty user requires a non-null password, because its characters are
                    // copied into the SecureString.
                    foreach (var ch in password)
                    {
                        sec.AppendChar(ch);
                    }
                    password = "";
                    process.StartInfo.Password = sec;
                    process.StartInfo.LoadUserProfile = loadUserProfile;
                }

                process.StartInfo.RedirectStandardInput = redirectStandardInput;

                if (setEnvironmentVariables != null)
                {
                    foreach (var envVar in setEnvironmentVariables)
                        process.StartInfo.EnvironmentVariables[envVar.Key] = envVar.Value;
                }

                // When UseShellExecute ends up true, Start rejects redirected streams, environment
                // variables and credentials. Callers combining those with a console window must
                // pass useShellExecute false.
                if (createConsoleWindow)
                {
                    process.StartInfo.UseShellExecute = useShellExecute ?? true;
                    process.StartInfo.CreateNoWindow = false;
                }
                else
                {
                    process.StartInfo.UseShellExecute = useShellExecute ?? false;
                    process.StartInfo.CreateNoWindow = true;
                }



                // This must be set before Start so that the Exited handlers, and ExitedAsync,
                // fire.
                process.EnableRaisingEvents = true;

                if (!string.IsNullOrEmpty(workingDirectory))
                    process.StartInfo.WorkingDirectory = workingDirectory;

                if (stderr != null)
                {
                    process.StartInfo.RedirectStandardError = true;
                    process.ErrorDataReceived += (sender, args) =>
                        HandleDataReceived(stderr, ioFilter, args);
                }

                if (stdout != null)
                {
                    process.StartInfo.RedirectStandardOutput = true;
                    process.OutputDataReceived += (sender, args) =>
                        HandleDataReceived(stdout, ioFilter, args);
                }

                if (exitEvent != null)
                    process.Exited += (s, e) => exitEvent.Set();

                if (onExit != null)
                    process.Exited += (s, e) => onExit();

                Log.TraceInformation(Log.UTILS_TRACE_CATEGORY, "Start process: {0} {1}", process.StartInfo.FileName,
                    process.StartInfo.Arguments);

                process.Start();

                // If reading or setting priority fails after launch, the child is killed and the
                // error is rethrown, so no process keeps running without a manager.
                try
                {
                    if (process.StartInfo.RedirectStandardOutput)
                        process.BeginOutputReadLine();

                    if (process.StartInfo.RedirectStandardError)
                        process.BeginErrorReadLine();

                    // Setting PriorityClass on a process that has already exited throws, so this
                    // is skipped for very short-lived children.
                    if (!process.HasExited)
                        process.PriorityClass = priority;
                }
                catch (Exception)
                {
                    try
                    {
                        process.Kill();
                    }
                    catch
                    {
                    }

                    throw;
                }

                return process;
            }
            catch
            {
                process.Dispose();
                throw;
            }
        }


        private static void HandleDataReceived(TextWriter stream, Func<string, string> ioFilter,
            DataReceivedEventArgs args)
        {
            // Data is null at end of stream. A filter returning null drops that line.
            if (args.Data != null && stream != null)
            {
                try
                {
                    var str = args.Data;
                    if (ioFilter != null)
                        str = ioFilter(args.Data);

                    if (str != null)
                    {
                        // Output and error handlers run on different threads and may share one
                        // writer, so writes are serialised on it.
                        lock (stream)
                        {
                            stream.WriteLine(str);
                        }
                        
                    }
                }
                catch (ObjectDisposedException)
                {
                    
                }
            }
        }

#endregion Public Methods

        /// <summary>
        /// With numberExpected 0, this waits until no process of that name remains. Otherwise it
        /// waits until at least that many exist. It polls every 250 ms and returns false once
        /// maxTime passes.
        /// </summary>
        public static bool WaitForProcess(string procName, TimeSpan maxTime, int numberExpected = 1)
        {
            var stopWatch = Stopwatch.StartNew();
            while (stopWatch.Elapsed <= maxTime)
            {
                var processes = Process.GetProcessesByName(procName);
                if (numberExpected == 0 && processes.Length == 0)
                    return true;
                if (numberExpected > 0 && processes.Length >= numberExpected)
                    return true;

                ThreadUtilities.GuaranteedSleep(250);
            }

            return false;
        }

        #region IDisposable Pattern
        private bool m_Disposed;

        public void EnsureExited()
        {
            try
            {
                if (!Process.HasExited)
                {
                    // The async reads are cancelled before the kill, so no handlers run against
                    // the caller's writers while the process is torn down.
                    if (Process.StartInfo.RedirectStandardError)
                        try
                        {
                            Process.CancelErrorRead();
                        }
                        catch
                        {
                        }

                    if (Process.StartInfo.RedirectStandardOutput)
                        try
                        {
                            Process.CancelOutputRead();
                        }
                        catch
                        {
                        }

                    try
                    {
                        Process.Kill();
                    }
                    catch
                    {
                        
                    }
                }
            }
            catch
            {
                
            }
            try
            {
                var stopWatch = Stopwatch.StartNew();
                // The second, 20-second wait runs only when the first 10-second wait saw the exit.
                // Neither wait can block indefinitely.
                if (Process.WaitForExit(10000))
                {
                    Process.WaitForExit((int) TimeSpan.FromSeconds(20).TotalMilliseconds);
                }
            }
            catch
            {
                
            }

            if (this.Job != null)
            {
                // Disposing the job comes after the wait. With kill-on-close, it also ends any
                // other processes left in the job.
                Job.Dispose();
                Job = null;
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // This runs for both Dispose and the finalizer, so an undisposed manager still kills
            // its process when finalized.
            if (!m_Disposed && Process != null)
            {
                m_Disposed = true;
                EnsureExited();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~ProcessManager()
        {
            Dispose(false);
        }

        public bool WaitForExit(TimeSpan timeSpan)
        {
            return Process.WaitForExit((int)timeSpan.TotalMilliseconds);
        }

        #endregion

        public static void KillProcessesByName(params string[] processNames)
        {
            var stopWatch = Stopwatch.StartNew();
            using (var sw = new StringWriter())
            {
                Process[] procs;
                // Each round looks up all names again and kills every match. It returns as soon as
                // a round finds none. Rounds are one second apart for up to 15 seconds.
                do
                {
                    procs =
                    (
                        from nm in processNames
                        from p in Process.GetProcessesByName(nm)
                        select p
                    ).ToArray();

                    if (!procs.Any())
                        return;

                    foreach (var p in procs)
                    {
                        try
                        {
                            DebuggingEx.VerboseDebugMessage($@"Killing {p.ProcessName}");
                            p.Kill();
                        }
                        catch (Exception ex)
                        {
                            sw.WriteLine($@"Error killing {p.ProcessName}: {ex.Message}");
                        }
                    }

                    ThreadUtilities.GuaranteedSleep(TimeSpan.FromSeconds(1));
                } while (stopWatch.Elapsed < TimeSpan.FromSeconds(15));


                // The assert lists the processes from the last round together with every kill
                // error collected across rounds.
                var names = (from p in procs
                    select p.ProcessName).CslString();

                DebuggingNoTranslate.AlwaysAssert(false, ($@"Unable to kill processes: {names}" + "\r\n" + sw.ToString()));
            }
        }

        /// <summary>
        ///     Attempts to set the title of <paramref name="process"/>'s MainWindow after waiting up to <paramref name="maxWaitForStart"/> for the process own process window to become ready to interact with.
        /// </summary>
        /// <returns>Returns Task of whether the action was successful or not.</returns>
        public static Task<bool> SetMainWindowTitleAsync(Process process, string title, TimeSpan maxWaitForStart)
        {
            return Task.Run(async () =>
            {
                var timer = Stopwatch.StartNew();
                // It polls every 10 ms until the window has a title, the process exits, or the
                // time runs out. Refresh is needed because Process caches MainWindowTitle and
                // MainWindowHandle.
                while (timer.Elapsed < maxWaitForStart && process.HasExited == false && string.IsNullOrEmpty(process.MainWindowTitle))
                {
                    await Task.Delay(TimeSpan.FromMilliseconds(10));
                    process.Refresh();
                }
                return (process.HasExited == false && SetWindowText(process.MainWindowHandle, title));
            });
        }
    }
}
