/*
 * Provides asserts that throw when a condition is false, debug and trace output, a timing block
 * and a file log for critical messages. Debugging's translated asserts build a TranslatableMessage
 * from a descriptor and its typed arguments only on failure. Its DebugMessage forms pass straight
 * to DebuggingNoTranslate, whose Format is the shared formatting step that Log also uses. Timed
 * writes through Log when disposed. CriticalMessageLog appends to a file, and ProcessLogRegistered
 * does so only once a folder has been assigned.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// Asserts and debug output whose messages are translatable descriptors. A failed assert throws a
    /// <see cref="TranslationException"/> (or <see cref="ApplicationExceptionNoStack"/> for the NoStack forms).
    /// </summary>
    public static class Debugging
    {
        public static void AlwaysAssert(LogMessageDescriptorNoArgs descriptor, bool condition)
        {
            // The message is built only on failure, though the caller still evaluates the
            // arguments either way.
            if (!condition) throw new TranslationException(TranslatableMessage.Create(descriptor));
        }

        public static void AlwaysAssert<T>(LogMessageDescriptor<T> descriptor, bool condition, T p1)
        {
            // The typed parameters spare each call a params array; only a failing call hands them
            // to TranslatableMessage.Create.
            if (!condition) throw new TranslationException(TranslatableMessage.Create(descriptor, p1));
        }

        public static void AlwaysAssert<T1, T2>(LogMessageDescriptor<T1, T2> descriptor, bool condition, T1 p1, T2 p2)
        {
            if (!condition) throw new TranslationException(TranslatableMessage.Create(descriptor, p1, p2));
        }

        public static void AlwaysAssert<T1, T2, T3>(LogMessageDescriptor<T1, T2, T3> descriptor, bool condition, T1 p1, T2 p2, T3 p3)
        {
            if (!condition) throw new TranslationException(TranslatableMessage.Create(descriptor, p1, p2, p3));
        }

        public static void AlwaysAssertNoStack(LogMessageDescriptorNoArgs descriptor, bool condition)
        {
            // Differs from the matching AlwaysAssert overload only in the type of exception
            // thrown.
            if (!condition) throw new ApplicationExceptionNoStack(TranslatableMessage.Create(descriptor));
        }

        public static void AlwaysAssertNoStack<T>(LogMessageDescriptor<T> descriptor, bool condition, T p1)
        {
            if (!condition) throw new ApplicationExceptionNoStack(TranslatableMessage.Create(descriptor, p1));
        }

        public static void AlwaysAssertNoStack<T1, T2>(LogMessageDescriptor<T1, T2> descriptor, bool condition, T1 p1, T2 p2)
        {
            if (!condition) throw new ApplicationExceptionNoStack(TranslatableMessage.Create(descriptor, p1, p2));
        }

        public static void AlwaysAssertNoStack<T1, T2, T3>(LogMessageDescriptor<T1, T2, T3> descriptor, bool condition, T1 p1, T2 p2, T3 p3)
        {
            if (!condition) throw new ApplicationExceptionNoStack(TranslatableMessage.Create(descriptor, p1, p2, p3));
        }

        public static void DebugMessage(string message)
        {
            // No args are passed, so Format returns the text as is and braces in it are not read
            // as format items.
            DebuggingNoTranslate.OutputDebugString(message);
        }

        public static void DebugMessage(bool enabled, string format, params object[] args)
        {
            // With args, the format goes through string.Format: ("{0} of {1}", 3, 5) gives "3 of
            // 5". With none, braces stay as written.
            DebuggingNoTranslate.OutputDebugString(enabled, format, args);
        }

        public static void DebugMessagePrefix(bool enabled, string prefix, string message)
        {
            // The message is passed as the argument of "{0}", so braces inside it print literally,
            // and a null message prints as empty text.
            DebuggingNoTranslate.OutputDebugStringPrefix(enabled, prefix, "{0}", message);
        }
    }

    /// <summary>
    /// Asserts and debug output with plain (untranslated) text.
    /// </summary>
    public static class DebuggingNoTranslate
    {
        public const string LINUX_LOG_DIR = "/var/log/lorsalia";

        public static void AlwaysAssert(bool condition)
        {
            if (!condition) throw new ApplicationException("Assertion failed");
        }

        public static void AlwaysAssert(bool condition, string format, params object[] args)
        {
            // Formatting happens only on failure; with no args the format string is the message
            // verbatim.
            if (!condition) throw new ApplicationException(Format(format, args));
        }

        public static void AlwaysAssertNoStack(bool condition)
        {
            if (!condition) throw new ApplicationExceptionNoTranslateNoStack("Assertion failed");
        }

        public static void AlwaysAssertNoStack(bool condition, string format, params object[] args)
        {
            if (!condition) throw new ApplicationExceptionNoTranslateNoStack(Format(format, args));
        }

        public static void AlwaysAssertArg(bool condition, string format, params object[] args)
        {
            if (!condition) throw new ArgumentException(Format(format, args));
        }

        public static void AlwaysAssertArgNotNull(object value, string format, params object[] args)
        {
            // The parameter name is passed as null, and the formatted text becomes the exception's
            // message.
            if (value == null) throw new ArgumentNullException(null, Format(format, args));
        }

        public static void AlwaysAssertArgNull(object value, string format, params object[] args)
        {
            // The inverse check: this throws when the value is not null.
            if (value != null) throw new ArgumentException(Format(format, args));
        }

        public static void OutputDebugString(string format, params object[] args)
        {
            Trace.WriteLine(Format(format, args));
        }

        public static void OutputDebugString(bool enabled, string format, params object[] args)
        {
            if (enabled) OutputDebugString(format, args);
        }

        public static void OutputDebugStringPrefix(bool enabled, string prefix, string format, params object[] args)
        {
            if (enabled) Trace.WriteLine(prefix + Format(format, args));
        }

        public static void DebugMessage(bool enabled, TextWriter destination, string prefix, string format, object[] args)
        {
            if (!enabled) return;
            // A given writer gets the prefixed line directly. Without one, the line goes to Trace,
            // passing true because enabled was already checked.
            if (destination != null) destination.WriteLine(prefix + Format(format, args));
            else OutputDebugStringPrefix(true, prefix, format, args);
        }

        public static string InnerMessageOrMessage(this Exception exception)
        {
            // Only the direct InnerException is used, not deeper ones. A null exception throws
            // NullReferenceException, since the extension reads its property.
            return (exception.InnerException ?? exception).Message;
        }

        internal static string Format(string format, object[] args)
        {
            // Null or empty args return the format untouched, so "50% {done}" passes through,
            // whereas with any args string.Format would throw FormatException on it.
            return args == null || args.Length == 0 ? format : string.Format(format, args);
        }
    }

    /// <summary>
    /// Trace output by category.
    /// </summary>
    public static class Log
    {
        public const string UTILS_TRACE_CATEGORY = "Utilities";

        public static void TraceVerbose(string category, string format, params object[] args) => Write(category, "Verbose", format, args);
        public static void TraceInformation(string category, string format, params object[] args) => Write(category, "Information", format, args);
        public static void TraceWarning(string category, string format, params object[] args) => Write(category, "Warning", format, args);
        public static void TraceError(string category, string format, params object[] args) => Write(category, "Error", format, args);

        private static void Write(string category, string level, string format, object[] args)
        {
            // The formatted text is the message, and "category level", such as "Utilities
            // Warning", is passed as Trace's category argument.
            Trace.WriteLine(DebuggingNoTranslate.Format(format, args), category + " " + level);
        }
    }

    /// <summary>
    /// Times a block: <c>using (Timed.Block("name")) { ... }</c> traces the elapsed time when disposed.
    /// </summary>
    public sealed class Timed : IDisposable
    {
        private readonly string m_Name;
        /// <summary>
        /// The stopwatch starts when Block creates the object, so the traced time spans from Block
        /// to Dispose.
        /// </summary>
        private readonly Stopwatch m_Stopwatch = Stopwatch.StartNew();

        private Timed(string name)
        {
            m_Name = name;
        }

        public static IDisposable Block(string name)
        {
            return new Timed(name);
        }

        public void Dispose()
        {
            // The stopwatch is never stopped, so each further Dispose traces again with a larger
            // elapsed time.
            Log.TraceVerbose("Timed", "{0}: {1} ms", m_Name, m_Stopwatch.ElapsedMilliseconds);
        }
    }

    /// <summary>
    /// Appends critical messages to a log file in a folder, for failures that happen where no other log is available.
    /// </summary>
    public static class CriticalMessageLog
    {
        public const string CRITICAL_LOG_FILE_NAME = "CriticalMessages.log";

        /// <summary>
        /// The folder that <see cref="ProcessLogRegistered"/> writes to; null until a process registers one.
        /// </summary>
        public static string UnhandledExceptionLogFolder { get; set; }

        public static void ProcessLog(string folder, string text)
        {
            // CreateDirectory does nothing when the folder exists, so each call can make it on
            // demand.
            Directory.CreateDirectory(folder);
            // Each line has the UTC time in the "u" format, the process id in brackets, then the
            // text and a newline. AppendAllText creates the file if it is missing.
            File.AppendAllText(Path.Combine(folder, CRITICAL_LOG_FILE_NAME),
                string.Format("{0:u} [{1}] {2}{3}", DateTime.UtcNow, Process.GetCurrentProcess().Id, text, Environment.NewLine));
        }

        public static void ProcessLogRegistered(string format, params object[] args)
        {
            // With no folder assigned, the message is dropped and the format is never applied.
            if (UnhandledExceptionLogFolder != null)
            {
                ProcessLog(UnhandledExceptionLogFolder, string.Format(format, args));
            }
        }
    }
}
