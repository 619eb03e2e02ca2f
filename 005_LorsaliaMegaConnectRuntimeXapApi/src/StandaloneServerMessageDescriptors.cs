/*
 * Holds descriptors for standalone server events as static fields created by initializers and
 * keyed by class name, a dot and the field name. The events are state changes, reconnects, an
 * internal restart, API calls, the access portal and message floods. The four Reconnect
 * descriptors differ in shape: three take two strings, and ConfigurationChangeReconnect takes one.
 */
using Lorsalia.Utilities.Generic;
namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [LogMessageDescriptors]
    public static class StandaloneServerMessageDescriptors
    {
        public static LogMessageDescriptor<StandaloneServerType, string, StandaloneServerState> ServerStateChange = new LogMessageDescriptor<StandaloneServerType, string, StandaloneServerState>("StandaloneServerMessageDescriptors.ServerStateChange");
        public static LogMessageDescriptor<string, string> CriticalErrorReconnect = new LogMessageDescriptor<string, string>("StandaloneServerMessageDescriptors.CriticalErrorReconnect");
        public static LogMessageDescriptor<string, string> InvalidConfigurationDataReconnect = new LogMessageDescriptor<string, string>("StandaloneServerMessageDescriptors.InvalidConfigurationDataReconnect");
        public static LogMessageDescriptor<string> ConfigurationChangeReconnect = new LogMessageDescriptor<string>("StandaloneServerMessageDescriptors.ConfigurationChangeReconnect");
        public static LogMessageDescriptor<string, string> UnableToConnectReconnect = new LogMessageDescriptor<string, string>("StandaloneServerMessageDescriptors.UnableToConnectReconnect");
        public static LogMessageDescriptor<string> ConfigurationChangeInternalRestart = new LogMessageDescriptor<string>("StandaloneServerMessageDescriptors.ConfigurationChangeInternalRestart");
        /// <summary>
        /// The key "StandaloneServerMessageDescriptors.Api" differs from the runtime class's Api
        /// key only by its prefix.
        /// </summary>
        public static LogMessageDescriptor<string, long, string> Api = new LogMessageDescriptor<string, long, string>("StandaloneServerMessageDescriptors.Api");
        public static LogMessageDescriptor<string> AccessPortal = new LogMessageDescriptor<string>("StandaloneServerMessageDescriptors.AccessPortal");
        /// <summary>
        /// Uses the same types as Api, but with the long first instead of second, so the two
        /// signatures are not interchangeable.
        /// </summary>
        public static LogMessageDescriptor<long, string, string> MessageFlood = new LogMessageDescriptor<long, string, string>("StandaloneServerMessageDescriptors.MessageFlood");
    }
}
