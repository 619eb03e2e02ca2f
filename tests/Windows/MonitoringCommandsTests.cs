using System.IO;
using Lorsalia.Utilities.Generic;
using Xunit;

namespace Tests.Windows
{
    // The monitoring command set as CommandLineParser takes it: argument counts and typed options
    // are checked before any handler reaches WMI, the SCM or terminal services.
    public class MonitoringCommandsTests
    {
        [Fact]
        public void CommandsRejectWrongArgumentsBeforeRunning()
        {
            var parser = new CommandLineParser(null, new MonitoringCommandLineTools().Commands()) { Output = new StringWriter() };
            Assert.False(parser.Execute(new[] { "MonitorServices", "Lorsalia.*" }));
            Assert.False(parser.Execute(new[] { "MonitorCpuPercent", "extra" }));
            Assert.False(parser.Execute(new[] { "MonitorProcessStatistics", "/intervalSec", "soon", "notepad" }));
            Assert.Equal(new[] { "a", "b", "c" }, MonitoringCommandLineTools.ExpandHosts(new[] { "a,b", "c" }));
        }
    }
}
