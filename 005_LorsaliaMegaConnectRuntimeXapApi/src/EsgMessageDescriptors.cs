/*
 * Declares two shared static log message descriptors whose identifiers join the class name and
 * field name. One takes a single string, and the other takes three strings.
 */
using Lorsalia.Utilities.Generic;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [LogMessageDescriptors]
    public static class EsgMessageDescriptors
    {
        public static LogMessageDescriptor<string> EsgMsg = new LogMessageDescriptor<string>("EsgMessageDescriptors.EsgMsg");
        public static LogMessageDescriptor<string, string, string> EsgException = new LogMessageDescriptor<string, string, string>("EsgMessageDescriptors.EsgException");
    }
}
