/*
 * Writes indented verbose trace messages. Block brackets a scope with Enter and Exit lines whose
 * indentation follows a per-thread nesting depth.
 */
using System;
using System.Runtime.CompilerServices;
using Lorsalia.Utilities;


namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// Functions to make Tracing easier to add.
    /// </summary>
    public static class Traced
    {
        /// <summary>
        /// Nesting depth for each thread, giving two spaces of indent per level; every thread
        /// starts at zero.
        /// </summary>
        [ThreadStatic]
        internal static int tls_TraceLevel = 0;

        public static IDisposable Block([CallerMemberName] string name = null)
        {
            return new TracedSectionHelper(name);
        }

        public static IDisposable Block(bool trace, [CallerMemberName] string name = null)
        {
            if (!trace)
            {
                // A using statement accepts null, so callers can wrap their code the same way
                // whether tracing is on or off.
                return null;
            }

            return Block(name);
        }

        // void Message with caller name
        public static void Message([CallerMemberName] string name = null)
        {
            DebuggingEx.VerboseDebugMessage(StringUtilities.Spaces(tls_TraceLevel * 2) + name);
        }
    }
}
