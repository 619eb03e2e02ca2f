/*
 * Tests the command line parser with a named command and a nameless default that share the same
 * three option objects. Each handler records its command in m_Ran, so a test checks which handler
 * ran and then reads the parsed values from the options. Output goes to a StringWriter to keep
 * messages off the console.
 */
using System.Collections.Generic;
using System.IO;
using Lorsalia.Utilities.Generic;
using Xunit;

namespace Tests.Utilities
{
    // The parser as the precheck service sets it up: a named command and a nameless default, both with
    // /verbose, /Username and /Password.
    public class CommandLineParserTests
    {
        private readonly CommandLineOption<bool> m_Verbose = CommandLineOption.Create<bool>("verbose", false, "verbose output");
        private readonly CommandLineOption<string> m_Username = CommandLineOption.Create<string>("Username", "", "name of user");
        private readonly CommandLineOption<string> m_Password = CommandLineOption.Create<string>("Password", "", "password of user");
        private readonly List<string> m_Ran = new List<string>();

        private CommandLineParser Parser()
        {
            return new CommandLineParser(null, new[] {
                new CommandDescription { Options = CommandLineParser.Options(m_Verbose, m_Username, m_Password),
                    Name = "SetWindowsServiceCreds", MinArgs = 0, MaxArgs = 0, CommandHandler = (c, a) => m_Ran.Add("creds") },
                new CommandDescription { Options = CommandLineParser.Options(m_Verbose, m_Username, m_Password),
                    MinArgs = 0, MaxArgs = 0, CommandHandler = (c, a) => m_Ran.Add("main") },
            }) { Output = new StringWriter() };
        }

        [Fact]
        public void NamedCommandTakesOptionsByCaseInsensitivePrefix()
        {
            // The command name matches without case. /u and -pass are prefixes of Username and
            // Password, either / or - starts an option, and each value is the following argument.
            Assert.True(Parser().Execute(new[] { "setwindowsservicecreds", "/u", "alice", "-pass", "secret" }));
            Assert.Equal(new[] { "creds" }, m_Ran);
            Assert.Equal("alice", m_Username.Value);
            Assert.Equal("secret", m_Password.Value);
        }

        [Fact]
        public void NoArgumentsRunTheDefaultCommand()
        {
            Assert.True(Parser().Execute(new string[0]));
            Assert.Equal(new[] { "main" }, m_Ran);
            Assert.False(m_Verbose.Value);
        }

        // An unknown option is refused as the service program shows it (Service/PrecheckServiceProcessTests).
        [Fact]
        public void PositionalArgumentBeyondMaxArgsRunsNoHandler()
        {
            // extra names no command, so it counts as a positional argument of the default
            // command, whose MaxArgs is 0. Execute then returns false and no handler runs.
            Assert.False(Parser().Execute(new[] { "extra" }));
            Assert.Empty(m_Ran);
        }

        [Fact]
        public void ArgumentFileSuppliesTheArguments()
        {
            var file = Path.GetTempFileName();
            // The @ prefix reads the arguments from the file. The # line is skipped, and /Username
            // and its value on one line become two arguments.
            File.WriteAllLines(file, new[] { "# service arguments", "SetWindowsServiceCreds", "/Username bob" });
            Assert.True(Parser().Execute(new[] { "@" + file }));
            Assert.Equal("bob", m_Username.Value);
            File.Delete(file);
        }

        [Fact]
        public void NegatedSwitchPicksTheExactNameAmongPrefixMatches()
        {
            // T is an exact name and also a prefix of Template, so /noT sets only T to false and
            // Template keeps its default of true. Negating the nullable Fast turns null into
            // false.
            var t = CommandLineOption.Create<bool>("T", true, "t");
            var template = CommandLineOption.Create<bool>("Template", true, "template");
            var fast = CommandLineOption.Create<bool?>("Fast", null, "fast");
            var parser = new CommandLineParser(null, new[] { new CommandDescription { Options = CommandLineParser.Options(t, template, fast),
                MinArgs = 0, MaxArgs = 0, CommandHandler = (c, a) => { } } }) { Output = new StringWriter() };
            Assert.True(parser.Execute(new[] { "/noT", "/noFast" }));
            Assert.False(t.Value);
            Assert.True(template.Value);
            Assert.False(fast.Value);
        }
    }
}
