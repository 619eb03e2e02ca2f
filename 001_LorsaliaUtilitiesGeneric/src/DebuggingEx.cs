namespace Lorsalia.Utilities.Generic
{
    public static class DebuggingEx
    {
        /// <summary>
        /// Null means not overridden: the environment variable is read again on every access until
        /// a value is assigned.
        /// </summary>
        static bool? m_VerboseDebugging;
        public static bool VerboseDebugging
        {
            get
            {
                return m_VerboseDebugging == null ? EnvironmentVariableUtils.GetSystemEnvironmentVariable("EC_DEBUG_VERBOSE", false, true) : m_VerboseDebugging.Value;
            }

            set
            {
                m_VerboseDebugging = value;
            }
        }

        /// <summary>
        /// Same rule as m_VerboseDebugging: null means the variable is consulted on each read.
        /// </summary>
        static bool? m_DebugModeEnabled;
        public static bool DebugModeEnabled
        {
            get
            {
                return m_DebugModeEnabled == null ? EnvironmentVariableUtils.GetSystemEnvironmentVariable("EC_DEBUG_MODE", false, true) : m_DebugModeEnabled.Value;
            }

            set
            {
                m_DebugModeEnabled = value;
            }
        }

        /// <summary>
        /// Print a debugging message controlled by the environment variable EC_DEBUG_VERBOSE
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="args"></param>
        public static void VerboseDebugMessage(string msg, params object[] args)
        {
            Debugging.DebugMessage(VerboseDebugging, msg, args);
        }

        /// <summary>
        /// Print a debugging message controlled by the environment variable EC_DEBUG_MODE (or EC_DEBUG_VERBOSE if it's set)
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="args"></param>
        public static void DebugMessage(string msg, params object[] args)
        {
            // Verbose mode implies normal debug output, so either setting enables these messages.
            Debugging.DebugMessage(DebugModeEnabled || VerboseDebugging, msg, args);
        }
    }
}
