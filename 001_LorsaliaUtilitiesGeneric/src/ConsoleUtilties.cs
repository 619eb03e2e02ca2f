using System;
using System.IO;
using System.Threading;

namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// An object that writes a description of itself (see <see cref="ReflectionUtilities"/>).
    /// </summary>
    public interface IDescribable
    {
        void Describe(TextWriter stream);
    }

    /// <summary>
    /// Key presses, from the console or from another source.
    /// </summary>
    public interface IConsoleKeyPress
    {
        bool KeyAvailable { get; }

        ConsoleKeyInfo ReadKey(bool intercept);
    }

    /// <summary>
    /// The console's keyboard.
    /// </summary>
    public class ConsoleKeyReader : IConsoleKeyPress
    {
        public bool KeyAvailable => !Console.IsInputRedirected && Console.KeyAvailable;

        public ConsoleKeyInfo ReadKey(bool intercept) => Console.ReadKey(intercept);
    }

    public static class ConsoleUtilties
    {
        public const int DEFAULT_WINDOW_WIDTH = 80;

        /// <summary>
        /// The console window's width, or 80 columns where output goes to no window.
        /// </summary>
        public static int WindowWidth()
        {
            try
            {
                return Console.IsOutputRedirected || Console.WindowWidth <= 0 ? DEFAULT_WINDOW_WIDTH : Console.WindowWidth;
            }
            catch (IOException)
            {
                return DEFAULT_WINDOW_WIDTH;
            }
        }

        /// <summary>
        /// Blocks until a line is entered (or input ends) or Control-C is pressed; Control-C does not end the process.
        /// </summary>
        public static void WaitForEnterOrControlC()
        {
            using (var done = new ManualResetEvent(false))
            {
                ConsoleCancelEventHandler handler = (s, e) => { e.Cancel = true; done.Set(); };
                Console.CancelKeyPress += handler;
                try
                {
                    var reader = new Thread(() => { Console.ReadLine(); try { done.Set(); } catch (ObjectDisposedException) { } }) { IsBackground = true };
                    reader.Start();
                    done.WaitOne();
                }
                finally
                {
                    Console.CancelKeyPress -= handler;
                }
            }
        }
    }
}
