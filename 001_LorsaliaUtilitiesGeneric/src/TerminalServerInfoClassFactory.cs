/*
 * Chooses the terminal server information implementation for the running platform, returning the
 * Windows one for the local machine or a named server. On Linux both methods throw
 * NotImplementedException.
 */
using System;

namespace Lorsalia.Utilities.Generic
{
    public class TerminalServerInfoClassFactory
    {
        /// <summary>
        /// Reads the EC_DEBUG_SESSION_TRACKING system environment variable on every access; nothing
        /// is cached.
        /// </summary>
        public static bool DebugTerminalServerInfo
        {
            get
            {
                return EnvironmentVariableUtils.GetSystemEnvironmentVariable(
                    "EC_DEBUG_SESSION_TRACKING", false, true);
            }
        }

        public static ITerminalServerInfo GetInstance()
        {
            if (OperatingSystemVersionExtensions.IsLinux())
            {
                //This is where we would create the Linux equivalents
                throw new System.NotImplementedException();
            }
            else
            {
                return new TerminalServerInfoWindows();
            }
        }

        /// <summary>
        /// Same platform choice as the parameterless overload, passing the server name to the
        /// Windows implementation.
        /// </summary>
        public static ITerminalServerInfo GetInstance(string serverName)
        {
            if (OperatingSystemVersionExtensions.IsLinux())
            {
                //This is where we would create the Linux equivalents
                throw new System.NotImplementedException();
            }
            else
            {
                return new TerminalServerInfoWindows(serverName);
            }
        }
    }
}
