/*
 * A Windows service that serves installation prechecks over a named pipe: each connected client
 * sends serialized precheck data, the service runs Active Directory tests on it and writes the XML
 * results back. Main selects the mode from the first argument: with none, the Service Control
 * Manager runs it; "/run" runs it in a console; the other switches install, uninstall, start, stop
 * or restart it. OnStart parses its arguments and either sets the service account or starts the
 * worker thread that runs MainThread. The worker and StopWorker share m_StopEvent, which ends the
 * worker's wait for a client.
 */
using System;
using System.Linq;

namespace Lorsalia.Connect.PrecheckService
{
    // An enumeration of the various ActiveDirectoryServiceTool Events that can be logged
    // to the Windows Event Log
    public enum ActiveDirectoryServiceToolEventLogId
    {
        ServiceStart = 1, // Event Log ID for when the Service is started
        ExceptionOnStartAsConsole = 2, // Event Log ID for when the Service could not be started
    }

    public class ActiveDirectoryServiceTool : System.ServiceProcess.ServiceBase
    {
        /// <summary>
        /// Passed to NamedPipeServerStream as the maximum number of server instances, so only one
        /// instance of this pipe name can exist and clients are served one after another.
        /// </summary>
        private const int NUMBER_PENDING_CONNECTIONS = 1; //can only handle a single precheck at a time

        /// <summary>
        /// Clients must open a pipe with exactly this name to reach MainThread.
        /// </summary>
        private const string ACTIVE_DIR_SCANNER_STREAM_NAME = "LorsaliaConnectConfigurationAnalyzerPipe";

        /// <summary>
        /// A folder under the machine-wide application data folder, used by RunAsConsole as the
        /// directory for its critical error log.
        /// </summary>
        private static string CLOUD_CONNECT_APP_DIR {
            get
            {
                return System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "LorsaliaConnect");
            }
        }


        /// <summary>
        /// Set by MainCommand, joined by RunAsConsole and StopWorker, cleared by OnStop; it stays
        /// null when OnStart ran the credentials command instead.
        /// </summary>
        private System.Threading.Thread m_Worker;

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Only the first argument is matched, ignoring case; a switch matching none of the
        /// branches does nothing and the process exits.
        /// </summary>
        public static void Main(string[] args)
        {
            Lorsalia.Utilities.Generic.DebuggingNoTranslate.OutputDebugString("in main");

            if (args == null || args.Length == 0) 
            {
                RunAsService(args);
            }
            else 
            {
                if (args[0].Equals("/run", StringComparison.OrdinalIgnoreCase))
                {
                    // The switch itself is dropped so only the remaining words reach the command
                    // parser, e.g. {"/run","a","b"} becomes {"a","b"}.
                    RunAsConsole(args.Skip(1).ToArray());
                }
                else if (args[0].Equals("/install", StringComparison.OrdinalIgnoreCase))
                {
                    InstallService();
                }
                else if (args[0].Equals("/uninstall", StringComparison.OrdinalIgnoreCase))
                {
                    UninstallService();
                }
                else if (args[0].Equals("/start", StringComparison.OrdinalIgnoreCase))
                {
                    StartService(args.Skip(1).ToArray());
                }
                else if (args[0].Equals("/stop", StringComparison.OrdinalIgnoreCase))
                {
                    StopService();
                }
                else if (args[0].Equals("/restart", StringComparison.OrdinalIgnoreCase))
                {
                    RestartService(args.Skip(1).ToArray());
                }
            }
        }

        private static void RunAsConsole(string[] args)
        {
            using (ActiveDirectoryServiceTool windowsService = new ActiveDirectoryServiceTool())
            {
                try
                {
                    windowsService.OnStart(args);
                    // OnStart returns as soon as the thread is started, so Join keeps the console
                    // process alive until MainThread returns; when no worker was created the null
                    // check skips the wait.
                    windowsService.m_Worker?.Join();
                }
                catch (System.Exception e)
                {
                    System.Console.WriteLine(e);
                    // Any exception from OnStart or the worker join is printed and also written to
                    // the critical log under the application data folder.
                    Lorsalia.Utilities.Generic.CriticalMessageLog.ProcessLog(CLOUD_CONNECT_APP_DIR, e.ToString());
                }
            }
        }

        // Entry point when this executable is started by the Windows Service Manager
        private static void RunAsService(string[] args)
        {
            System.ServiceProcess.ServiceBase.Run(new ActiveDirectoryServiceTool());
        }

        // Installs this executable as a Windows Service
        private static void InstallService()
        {
            // Runs the installer components found in this assembly; the same state dictionary must
            // be passed to Install, Commit and Rollback so they act on one installation.
            using (System.Configuration.Install.AssemblyInstaller installer = new System.Configuration.Install.AssemblyInstaller(typeof(ActiveDirectoryServiceTool).Assembly, null))
            {
                System.Collections.IDictionary state = new System.Collections.Hashtable();
                try
                {
                    installer.UseNewContext = true;
                    installer.Install(state);
                    // Commit runs only after Install succeeded; any failure in either leads to
                    // Rollback with the same state, and an error from Rollback itself is swallowed
                    // so only the first message is printed.
                    installer.Commit(state);
                }
                catch (System.Exception e)
                {
                    System.Console.WriteLine(e.Message);
                    try
                    {
                        installer.Rollback(state);
                    }
                    catch
                    {
                    }
                }
            }
        }

        // Uninstalls this executable as a Windows Service
        private static void UninstallService()
        {
            using (System.Configuration.Install.AssemblyInstaller installer = new System.Configuration.Install.AssemblyInstaller(typeof(ActiveDirectoryServiceTool).Assembly, null))
            {
                System.Collections.IDictionary state = new System.Collections.Hashtable();
                try
                {
                    installer.UseNewContext = true;
                    // A failed uninstall is rolled back the same way as a failed install.
                    installer.Uninstall(state);
                }
                catch (System.Exception e)
                {
                    System.Console.WriteLine(e.Message);
                    try
                    {
                        installer.Rollback(state);
                    }
                    catch
                    {
                    }
                }
            }
        }

        // Starts the Windows Service
        private static void StartService(string[] args)
        {
            // An instance is created only to read the ServiceName set in InitializeComponent, so
            // the controller targets the name the service registers under.
            using (ActiveDirectoryServiceTool windowsService = new ActiveDirectoryServiceTool())
            using (System.ServiceProcess.ServiceController controller = new System.ServiceProcess.ServiceController(windowsService.ServiceName))
                try
                {
                    controller.Start(args);
                    // Waits at most 5000 ms for Running; a timeout raises an exception that is
                    // printed like any other start error.
                    controller.WaitForStatus(System.ServiceProcess.ServiceControllerStatus.Running, TimeSpan.FromMilliseconds(5000));
                }
                catch (System.Exception e)
                {
                    System.Console.WriteLine(e.Message);
                }
        }

        // Stops the Windows Service
        private static void StopService()
        {
            using (ActiveDirectoryServiceTool windowsService = new ActiveDirectoryServiceTool())
            using (System.ServiceProcess.ServiceController controller = new System.ServiceProcess.ServiceController(windowsService.ServiceName))
                if (controller.Status == System.ServiceProcess.ServiceControllerStatus.Running)
                {
                    try
                    {
                        controller.Stop();
                        controller.WaitForStatus(System.ServiceProcess.ServiceControllerStatus.Stopped, TimeSpan.FromMilliseconds(5000));
                    }
                    catch (System.Exception e)
                    {
                        //ignore
                        System.Console.WriteLine(e.Message);
                    }
                }
        }

        // Restart the Windows Service
        private static void RestartService(string[] args)
        {
            // Stop runs first and waits up to 5000 ms for Stopped before the start request is sent
            // with the given arguments.
            StopService();
            StartService(args);
        }

        /// <summary>
        /// These options are shared by both command descriptions in OnStart; their values are
        /// filled in when the parser runs.
        /// </summary>
        private Lorsalia.Utilities.Generic.CommandLineOption<bool> m_Verbose = Lorsalia.Utilities.Generic.CommandLineOption.Create<bool>(
            "verbose", false, "verbose output");

        private Lorsalia.Utilities.Generic.CommandLineOption<string> m_Username = Lorsalia.Utilities.Generic.CommandLineOption.Create<string>(
            "Username", "", "name of user for the service");
        private Lorsalia.Utilities.Generic.CommandLineOption<string> m_Password = Lorsalia.Utilities.Generic.CommandLineOption.Create<string>(
            "Password", "", "password of user for the service");

        /// <summary>
        /// Manual reset, so once set it stays signaled for every later WaitAny until MainCommand
        /// resets it.
        /// </summary>
        private System.Threading.ManualResetEvent m_StopEvent = new System.Threading.ManualResetEvent(false);

        public static ActiveDirectoryServiceTool sm_ServiceInstance = new ActiveDirectoryServiceTool();

        public ActiveDirectoryServiceTool()
        {
            InitializeComponent();
        }
        public void StartInProcess(string[] args)
        {
            OnStart(args);
        }
        /// <summary>
        /// Builds a parser with two commands: one named for setting the service account and one
        /// without a name that starts the worker. Which words select which handler is decided by
        /// CommandLineParser. OnStart itself does no long work, because MainCommand only starts a
        /// thread.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            Lorsalia.Utilities.Generic.CommandLineParser parser = new Lorsalia.Utilities.Generic.CommandLineParser(
              null,
              new[] {
                        new Lorsalia.Utilities.Generic.CommandDescription { Options = Lorsalia.Utilities.Generic.CommandLineParser.Options(
                            m_Verbose, m_Username, m_Password),
                            Name = "SetWindowsServiceCreds", MinArgs = 0, MaxArgs=0, CommandHandler = SetWindowsServiceCredsCommand },
                        new Lorsalia.Utilities.Generic.CommandDescription { Options = Lorsalia.Utilities.Generic.CommandLineParser.Options(
                            m_Verbose, m_Username, m_Password), MinArgs=0, MaxArgs=0, CommandHandler = MainCommand },
                          }
              );

            parser.Execute(args, false);
        }

        private void SetWindowsServiceCredsCommand(Lorsalia.Utilities.Generic.CommandDescription arg1, System.Collections.Generic.IList<string> arg2)
        {
            // With a null or empty user name the command does nothing.
            if (!Lorsalia.Utilities.Generic.StringUtilities.IsNullOrEmpty(m_Username.Value))
            {
                Lorsalia.Utilities.Generic.ServiceControllerHelper.SetWindowsServiceCreds("BraraRia", m_Username.Value, m_Password.Value);
            }
        }


        private void MainCommand(Lorsalia.Utilities.Generic.CommandDescription arg1, System.Collections.Generic.IList<string> arg2)
        {
            // Start the worker thread
            m_Worker = new System.Threading.Thread(MainThread);
            // A background thread does not keep the process alive once the foreground threads have
            // ended.
            m_Worker.IsBackground = true;
            // Resetting before the start keeps a stop signaled for an earlier worker from ending
            // the new one at once.
            m_StopEvent.Reset();
            m_Worker.Start();
        }

        protected override void OnStop()
        {
            StopWorker();

            // Cleared so RunAsConsole and a later StopWorker see no worker.
            m_Worker = null;
        }

        // Stops the worker thread
        //
        private void StopWorker()
        {
            // Does nothing when no worker was started or it has already ended.
            if (m_Worker != null && m_Worker.IsAlive)
            {
                // Signal the thread to stop. If the thread does not stop
                // within a timeout, then kill it by force.
                //
                m_StopEvent.Set();

                // Waits up to 2000 ms for a clean exit after the signal, then aborts the thread
                // and waits up to another 2000 ms.
                if (!m_Worker.Join(2000))
                {
                    m_Worker.Abort();
                    m_Worker.Join(2000);
                }
            }
        }

        // Main thread routine (executed on a separate worker thread)
        //
        private void MainThread(object obj)
        {
            // The Asynchronous option lets BeginWaitForConnection be waited on together with the
            // stop event instead of blocking until a client arrives.
            using (System.IO.Pipes.NamedPipeServerStream activeDirScannerServiceHostStream = new System.IO.Pipes.NamedPipeServerStream(ACTIVE_DIR_SCANNER_STREAM_NAME,
                                                                                     System.IO.Pipes.PipeDirection.InOut,
                                                                                     NUMBER_PENDING_CONNECTIONS,
                                                                                     System.IO.Pipes.PipeTransmissionMode.Byte,
                                                                                     System.IO.Pipes.PipeOptions.Asynchronous))
            {
                // Each client is served until it closes the pipe; the pipe then waits for the next
                // one, until the service stops.
                while (true)
                {
                    var waitResult = activeDirScannerServiceHostStream.BeginWaitForConnection(null, null);

                    var waitHandles = new System.Threading.WaitHandle[] { m_StopEvent, waitResult.AsyncWaitHandle };
                    // WaitAny returns the lowest index among signaled handles, so the stop event
                    // at index 0 wins even when a client connects at the same moment.
                    var signaledWaitHandleIndex = System.Threading.WaitHandle.WaitAny(waitHandles);

                    if (waitHandles[signaledWaitHandleIndex] == m_StopEvent)
                    {
                        return;
                    }

                    // Completes the pending connection; from here the stream is connected to one
                    // client.
                    activeDirScannerServiceHostStream.EndWaitForConnection(waitResult);

                    try
                    {
                        while (true)
                        {
                            // Reads one request per pass; several requests can be served on one
                            // connection, and a null result ends this client's session.
                            var installerData = Lorsalia.Utilities.Generic.SerializationUtilities.ReadObject<Lorsalia.Connect.PreInstallationCheckUtilities.InstallationPrecheckerData>
                                (activeDirScannerServiceHostStream);

                            if (installerData == null)
                                break;

                            var installationChecks = new Lorsalia.Connect.PreInstallationCheckUtilities.InstallationPrechecker(installerData);

                            System.Xml.Linq.XElement resultsXml;
                            try
                            {
                                resultsXml = installationChecks.RunActiveDirectoryTests();
                            }
                            catch (System.Exception ex)
                            {
                                // A failing test run is turned into an XML element holding the
                                // exception text, so the client still gets one reply per request.
                                resultsXml = new System.Xml.Linq.XElement("ToplevelException", ex.ToString());
                            }

                            Lorsalia.Utilities.Generic.SerializationUtilities.SendXml(activeDirScannerServiceHostStream, resultsXml);
                        }
                    }
                    catch (System.IO.IOException)
                    {
                        // The client closed the pipe while its request was read or its answer sent.
                    }
                    // Disconnecting frees the single pipe instance so the next
                    // BeginWaitForConnection can accept another client.
                    activeDirScannerServiceHostStream.Disconnect();
                }
            }

        }
        /// <summary>
        /// Disposes the designer components and stops the worker, so disposing the console instance
        /// in RunAsConsole also ends its thread.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
                StopWorker();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ServiceName = "BraraRia";
        }

        #endregion
    }
}
