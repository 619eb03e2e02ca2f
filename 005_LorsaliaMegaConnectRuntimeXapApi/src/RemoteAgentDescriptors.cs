/*
 * Holds one descriptor, keyed by class name and field name, declared with a SessionChangeEvents
 * value and an int.
 */
using Lorsalia.Utilities.Generic;
namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [LogMessageDescriptors]
    public static class RemoteAgentDescriptors
    {
        public static LogMessageDescriptor<SessionChangeEvents, int> RdpSessionOfInterestStateChanged = new LogMessageDescriptor<SessionChangeEvents, int>("RemoteAgentDescriptors.RdpSessionOfInterestStateChanged");
    }
}
