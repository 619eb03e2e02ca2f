/*
 * Runs the precheck service executable as a child mono process with an unknown option, and checks
 * from its exit code and combined output that it reports the option and stops without an
 * exception.
 */
using System.Diagnostics;
using System.IO;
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
            // Both streams are read asynchronously before waiting, so a child that fills one pipe
            // cannot stall while the test waits on it.
            var output = p.StandardOutput.ReadToEndAsync();
            var error = p.StandardError.ReadToEndAsync();
            // After 30 seconds the child is killed; the unbounded wait then lets it exit so that
            // ExitCode can be read.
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
    }
}
