/*
 * Declares two no-argument log message descriptors, keyed "SessionShadow.Initializing" and
 * "SessionShadow.Negotiating" from the class and field names.
 */
using Lorsalia.Utilities.Generic;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [LogMessageDescriptors]
    public static class SessionShadow
    {
        public static LogMessageDescriptorNoArgs Initializing =
        new LogMessageDescriptorNoArgs(nameof(SessionShadow) + "." + nameof(Initializing));

        public static LogMessageDescriptorNoArgs Negotiating =
        new LogMessageDescriptorNoArgs(nameof(SessionShadow) + "." + nameof(Negotiating));
    }
}
