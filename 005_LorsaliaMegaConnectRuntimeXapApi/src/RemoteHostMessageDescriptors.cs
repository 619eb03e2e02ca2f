/*
 * Holds descriptors for remote host and RDP session events as public static fields, each created
 * by a field initializer and keyed by the class name, a dot and the field name. Six take two
 * strings. Others are typed by WTS_CONNECTSTATE_CLASS, int, nullable booleans, or HostType and
 * RemoteHostState, and two take nothing. There are no methods.
 */
using Lorsalia.Utilities.Generic;
namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [LogMessageDescriptors]
    public static class RemoteHostMessageDescriptors
    {
        public static LogMessageDescriptor<string, string> NewRdpSession = new LogMessageDescriptor<string, string>("RemoteHostMessageDescriptors.NewRdpSession");
        public static LogMessageDescriptorNoArgs RdpSessionShare = new LogMessageDescriptorNoArgs("RemoteHostMessageDescriptors.RdpSessionShare");
        public static LogMessageDescriptor<string, string> NewProcessOfInterest = new LogMessageDescriptor<string, string>("RemoteHostMessageDescriptors.NewProcessOfInterest");
        public static LogMessageDescriptor<string, string> NewProcessOfInterestNewRdpSession = new LogMessageDescriptor<string, string>("RemoteHostMessageDescriptors.NewProcessOfInterestNewRdpSession");
        public static LogMessageDescriptor<string, string> NewProcessNotOfInterest = new LogMessageDescriptor<string, string>("RemoteHostMessageDescriptors.NewProcessNotOfInterest");
        /// <summary>
        /// WTS_CONNECTSTATE_CLASS is the Win32 Terminal Services enumeration of session connection
        /// states, so the value declared here is one of those states.
        /// </summary>
        public static LogMessageDescriptor<WTS_CONNECTSTATE_CLASS> RdpSessionStateChange = new LogMessageDescriptor<WTS_CONNECTSTATE_CLASS>("RemoteHostMessageDescriptors.RdpSessionStateChange");
        public static LogMessageDescriptor<string, string> MatchingSessionRequestNotFound = new LogMessageDescriptor<string, string>("RemoteHostMessageDescriptors.MatchingSessionRequestNotFound");
        public static LogMessageDescriptorNoArgs RdpSessionDisconnected = new LogMessageDescriptorNoArgs("RemoteHostMessageDescriptors.RdpSessionDisconnected");
        public static LogMessageDescriptor<string> RdpSessionActivated = new LogMessageDescriptor<string>("RemoteHostMessageDescriptors.RdpSessionActivated");
        public static LogMessageDescriptor<int> RemoveRemoteSessionsFromHost = new LogMessageDescriptor<int>("RemoteHostMessageDescriptors.RemoveRemoteSessionsFromHost");
        /// <summary>
        /// The two bool? arguments admit null as well as true and false, so each can hold three
        /// distinct values. This descriptor and the next share the same argument types and differ
        /// only by key.
        /// </summary>
        public static LogMessageDescriptor<string, bool?, bool?> RemoteHostUsableChange = new LogMessageDescriptor<string, bool?, bool?>("RemoteHostMessageDescriptors.RemoteHostUsableChange");
        public static LogMessageDescriptor<string, bool?, bool?> RemoteHostUsableChangeReason = new LogMessageDescriptor<string, bool?, bool?>("RemoteHostMessageDescriptors.RemoteHostUsableChangeReason");
        public static LogMessageDescriptor<string, string> RemoteHostNoMatchingTenant = new LogMessageDescriptor<string, string>("RemoteHostMessageDescriptors.RemoteHostNoMatchingTenant");
        /// <summary>
        /// The three arguments have three different types, so the types themselves fix which value
        /// goes in which position.
        /// </summary>
        public static LogMessageDescriptor<HostType, string, RemoteHostState> RemoteHostStateChange = new LogMessageDescriptor<HostType, string, RemoteHostState>("RemoteHostMessageDescriptors.RemoteHostStateChange");
    }
}
