using System;
using System.Text.RegularExpressions;
using System.IO;

namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// Default implementation of IConsoleProgrm for easily making command line utilities.
    /// </summary>
    public abstract class BasicConsoleProgram : IConsoleProgram
    {
        /// <summary>
        /// Write your main method here.
        /// </summary>
        /// <param name="args"></param>
        public abstract void DoMain(string[] args);

        /// <summary>
        /// Define a prompt if you are writing a command line loop in an interactive program
        /// </summary>
        public string Prompt { get; set; } = "> ";

        /// <summary>
        /// Define translations if you have can throw TranslationExceptions
        /// </summary>
        public virtual TranslationDatabase Translations
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Implement this method to control how custom exceptions are reported.
        /// </summary>
        /// <param name="ex"></param>
        /// <returns></returns>
        public virtual bool CustomErrorHandler(Exception ex)
        {
            return false;
        }

        /// <summary>
        /// Implement this method to control whether a stack trace is produced with an unknown error
        /// </summary>
        /// <param name="ex"></param>
        /// <returns></returns>
        public virtual bool IncludeStackTrace(Exception ex)
        {
            return true;
        }

        /// <summary>
        /// Return true when the command loop should exit.
        /// </summary>
        public virtual bool AllDone
        {
            get
            {
                return false;
            }
        }
    }

    /// <summary>
    /// This class provides utilities for creating command line programs and programs that take commands on the command line until told to quit.
    /// </summary>
    public class ConsoleProgramUtils
    {
        /// <summary>
        /// Use this at the entry point of your console program.  A simple derivation of IConsoleProgram is the BasicConsoleProgram
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="args"></param>
        public static void Main<T>(String[] args) where T : IConsoleProgram, new()
        {
            // Only an interactive console gets the larger reader, so lines longer than the default
            // buffer can be read. Redirected input keeps the standard reader.
            if (!Console.IsInputRedirected)
            {
                // replace Console.In with a reader that has a larger buffer
                Console.SetIn(new StreamReader(Console.OpenStandardInput(), Console.InputEncoding, false, bufferSize: 8192));
            }

            // program stays default, which is null for classes, if the constructor throws. Render
            // accepts a null program.
            T program = default(T);
            try
            {
                program = new T();
                program.DoMain(args);
            }
            catch (Exception ex)
            {
                Render(program, ex);
                // Exceptions are reported and become exit code 1 instead of escaping Main.
                Environment.ExitCode = 1;
            }
        }

        /// <summary>
        /// Enter a command loop for an interactive command line program. Usually used for "interactive" programs that then run as Windows Services
        /// IConsoleProgram.AllDone must return true when it's time to quit
        /// </summary>
        /// <param name="pgm"></param>
        public static void CommandLoop(BasicConsoleProgram pgm, string prompt, CommandDescription[] commands)
        {
            pgm.Prompt = prompt;
            CommandLoop(pgm, commands);
        }

        /// <summary>
        /// Enter a command loop for an interactive command line program. Usually used for "interactive" programs that then run as Windows Services
        /// IConsoleProgram.AllDone must return true when it's time to quit
        /// </summary>
        /// <param name="pgm"></param>
        public static void CommandLoop(IConsoleProgram pgm, CommandDescription[] commands)
        {
            // AllDone is checked only between commands. End of input also ends the loop.
            while (!pgm.AllDone)
            {
                // Read
                Console.Write(pgm.Prompt);
                var lines = "";
                while (true)
                {
                    var line = Console.ReadLine();
                    if (line == null)
                    {
                        return;
                    }
                    // A trailing ^ continues the command on the next line. The caret is dropped
                    // and the pieces are joined with no space: "copy a^" then "b" reads as "copy
                    // ab".
                    if (!line.EndsWith("^"))
                    {
                        lines += line;
                        break;
                    }
                    lines += line.Substring(0, line.Length - 1);

                    Console.Write("^ ");
                }

                // Scripted input is echoed, so the output shows each command after its prompt.
                if (Console.IsInputRedirected)
                {
                    Console.WriteLine(lines);
                }

                // A command whose first non-blank character is # becomes empty and is skipped. A #
                // later in the line is kept.
                lines = Regex.Replace(lines, @"^\s*#.*$", "");

                if (!string.IsNullOrWhiteSpace(lines))
                {
                    try
                    {
                        var args = CommandLineParser.ParseCommandLine(lines, true);
                        CommandLineParser.Execute(commands, args.ToArray(), null, null);
                    }
                    catch (Exception ex)
                    {
                        // An error in one command is reported, and the loop carries on.
                        Render(pgm, ex);
                    }
                }
            }
        }

        public static void Render(IConsoleProgram prog, Exception ex)
        {
            // A handler that returns true has reported the error itself. With no program, the
            // stack trace is always included.
            if (prog == null || !prog.CustomErrorHandler(ex))
            {
                Console.WriteLine(TranslationDatabase.Render(ex,
                    prog == null ? null : prog.Translations, "en-us", prog == null || prog.IncludeStackTrace(ex)));
            }
        }
    }
}
