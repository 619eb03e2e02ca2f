/*
 * Declares shared static descriptors for connection, redirect and reconnect request messages. Each
 * identifier is the class name plus the field name, and the type arguments fix what each caller
 * passes.
 */
using Lorsalia.Utilities.Generic;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [LogMessageDescriptors]
    public static class EsgServerMessageDescriptors
    {
        public static LogMessageDescriptor<string, string, int> ProcessConnectionRequest = new LogMessageDescriptor<string, string, int>("EsgServerMessageDescriptors.ProcessConnectionRequest");
        public static LogMessageDescriptor<string, string, int> ProcessRedirectRequest = new LogMessageDescriptor<string, string, int>("EsgServerMessageDescriptors.ProcessRedirectRequest");
        /// <summary>
        /// Only the reconnect descriptors take a long. ReconnectRequestSucceeded puts it third,
        /// after a string and an int, while ReconnectRequestFailedTimeout takes it second.
        /// </summary>
        public static LogMessageDescriptor<string, int, long> ReconnectRequestSucceeded = new LogMessageDescriptor<string, int, long>("EsgServerMessageDescriptors.ReconnectRequestSucceeded");
        public static LogMessageDescriptor<string, long> ReconnectRequestFailedTimeout = new LogMessageDescriptor<string, long>("EsgServerMessageDescriptors.ReconnectRequestFailedTimeout");
        public static LogMessageDescriptor<string> ReconnectRequestFailedInvalidToken = new LogMessageDescriptor<string>("EsgServerMessageDescriptors.ReconnectRequestFailedInvalidToken");
    }
}
