using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using Xunit;

namespace Tests.Service
{
    // The precheck service started as a user starts it: `mono LorsaliaConnectConfigurationAnalyzerService.exe /run ...`,
    // in a process of its own, so that its worker thread cannot take the test host down.
    public class PrecheckServiceProcessTests
    {
        private const string PipeName = "LorsaliaConnectConfigurationAnalyzerPipe";

        private static Process Start(string args)
        {
            var exe = Path.Combine(Path.GetDirectoryName(typeof(PrecheckServiceProcessTests).Assembly.Location),
                "LorsaliaConnectConfigurationAnalyzerService.exe");
            var psi = new ProcessStartInfo("mono", "\"" + exe + "\" " + args)
            {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true,
            };
            return Process.Start(psi);
        }

        private static string Finish(Process p, out int exitCode)
        {
            var output = p.StandardOutput.ReadToEndAsync();
            var error = p.StandardError.ReadToEndAsync();
            if (!p.WaitForExit(30000)) p.Kill();
            p.WaitForExit();
            exitCode = p.ExitCode;
            return output.Result + error.Result;
        }

        [Fact]
        public void RunWithAnUnknownOptionReportsItStartsNoWorkerAndExitsCleanly()
        {
            var output = Finish(Start("/run /bogus"), out int exitCode);
            Assert.Equal(0, exitCode);
            Assert.Contains("Unrecognized option: '/bogus'", output);
            Assert.DoesNotContain("Exception", output);
        }

        // Under Mono the worker cannot start: its method creates the InstallationPrechecker, whose
        // List<System.Windows.Controls.ComboBoxItem> field needs WPF. The worker thread dies before it opens the pipe
        // (/tmp/CoreFxPipe_<name> under Mono) and takes the process with it, so a client finds no one listening.
        [Fact]
        public void RunUnderMonoDiesOnTheWorkerBeforeListeningOnThePipe()
        {
            var process = Start("/run");
            using (var client = new NamedPipeClientStream(".", PipeName, PipeDirection.InOut))
            {
                Assert.ThrowsAny<System.Exception>(() => client.Connect(3000));
            }
            var output = Finish(process, out int exitCode);
            Assert.NotEqual(0, exitCode);
            Assert.Contains("TypeLoadException", output);
            Assert.Contains("InstallationPrechecker:m_DatabaseInstances", output);
            Assert.Contains("PresentationFramework", output);
            Assert.False(File.Exists("/tmp/CoreFxPipe_" + PipeName));
        }
    }
}
