/*
 * Runs ConsoleProgramUtils.CommandLoop by swapping Console.In and Console.Out for a StringReader
 * and a StringWriter, and restores both in a finally block. Two commands are defined: "add"
 * records the sum of its two arguments, and "quit" sets the flag that the program's AllDone
 * reports.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Lorsalia.Utilities.Generic;
using Xunit;

namespace Tests.Network
{
    // ConsoleProgramUtils.CommandLoop fed from a string in place of the console.
    public class ConsoleTests
    {
        private class Program : BasicConsoleProgram
        {
            public bool Quit;
            public override void DoMain(string[] args) { }
            /// <summary>
            /// CommandLoop reads AllDone to decide when to stop, so setting Quit from the quit
            /// handler ends the loop.
            /// </summary>
            public override bool AllDone { get { return Quit; } }
        }

        [Fact]
        public void CommandLoopRunsEachCommandUntilTheProgramIsDone()
        {
            var program = new Program();
            var sums = new List<int>();
            var commands = new[] {
                new CommandDescription { Name = "add", MinArgs = 2, MaxArgs = 2, CommandHandler = (c, a) => sums.Add(int.Parse(a[0]) + int.Parse(a[1])) },
                new CommandDescription { Name = "quit", MinArgs = 0, MaxArgs = 0, CommandHandler = (c, a) => program.Quit = true },
            };
            var input = Console.In;
            var output = Console.Out;
            var written = new StringWriter();
            // Trace: "add 1 2" records 3. The line starting with # is skipped. The trailing ^
            // carries "add 3" on to the next line, so it records 7. "add x 1" throws a
            // FormatException, which is written to the output while the loop goes on. After
            // "quit", "add 9 9" is never run.
            Console.SetIn(new StringReader("add 1 2\n  # add 5 5\nadd 3^\n 4\nadd x 1\nquit\nadd 9 9\n"));
            Console.SetOut(written);
            try
            {
                ConsoleProgramUtils.CommandLoop(program, "$ ", commands);
            }
            finally
            {
                // The real console streams are put back even if the loop throws, so later tests
                // still write to the console.
                Console.SetIn(input);
                Console.SetOut(output);
            }
            Assert.Equal(new[] { 3, 7 }, sums);
            Assert.Contains("FormatException", written.ToString());
        }
    }
}
