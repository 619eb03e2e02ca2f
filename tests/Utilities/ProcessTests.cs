using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lorsalia.Utilities.Generic;
using Xunit;

namespace Tests.Utilities
{
    // Processes on host ".": two of the test's own, started through ProcessManager and found through ProcessStatisticsCollection.
    public class ProcessTests
    {
        // Mono reads a listed process's name only when asked, so any process on the machine ending meanwhile throws: list again.
        private static List<ProcessInformation> Find(string spec)
        {
            for (int attempt = 1; ; attempt++)
            {
                try { return ProcessStatisticsCollection.FindProcesses(new[] { spec }); }
                catch (AggregateException e) when (attempt < 10 && e.InnerException is InvalidOperationException) { }
            }
        }

        [Fact]
        public void StartedProcessesAreFoundByNameAndById()
        {
            var name = "prc" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var executable = Path.Combine(Path.GetTempPath(), name);
            File.Copy("/bin/sleep", executable);
            var first = ProcessManager.StartProcess(executable, "60");
            var second = ProcessManager.StartProcess(executable, "60");
            try
            {
                Assert.True(ProcessManager.WaitForProcess(name, TimeSpan.FromSeconds(10), 2));

                // The name is matched without regard to case or a trailing ".exe".
                var byName = Find(".:" + name.ToUpper() + ".EXE");
                Assert.Equal(new[] { first.Id, second.Id }.OrderBy(i => i), byName.Select(p => p.ProcessId).OrderBy(i => i));

                var byId = Find(".:" + second.Id);
                Assert.Equal(name, byId.Single().Name);
            }
            finally
            {
                first.Kill();
                second.Kill();
                File.Delete(executable);
            }
            Assert.True(ProcessManager.WaitForProcess(name, TimeSpan.FromSeconds(10), 0));
        }
    }
}
