/*
 * Holds four runtime log descriptors as static fields keyed by class name and field name. Api
 * shares its name and its string, long, string shape with StandaloneServerMessageDescriptors.Api,
 * but the class prefix keeps the two keys distinct.
 */
using Lorsalia.Utilities.Generic;
namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [LogMessageDescriptors]
    public static class RuntimeMessageDescriptors
    {
        public static LogMessageDescriptor<string> SystemInitialized = new LogMessageDescriptor<string>("RuntimeMessageDescriptors.SystemInitialized");
        public static LogMessageDescriptor<string, long, string> Api = new LogMessageDescriptor<string, long, string>("RuntimeMessageDescriptors.Api");
        public static LogMessageDescriptor<string, string, string> UtilityMessage = new LogMessageDescriptor<string, string, string>("RuntimeMessageDescriptors.UtilityMessage");
        public static LogMessageDescriptor<string> ActiveDirectoryMessage = new LogMessageDescriptor<string>("RuntimeMessageDescriptors.ActiveDirectoryMessage");
    }
}
