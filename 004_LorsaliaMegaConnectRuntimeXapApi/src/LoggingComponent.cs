/*
 * Defines one descriptor with no arguments per component name, keyed as class name, dot, field
 * name, so code can refer to a component through a static field rather than a raw key string.
 */
using Lorsalia.Utilities.Generic;
namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [LogMessageDescriptors]
   public static class LoggingComponent
    {
        /// <summary>
        /// Each key must match its field name, so keep the two in step when renaming.
        /// </summary>
        public static LogMessageDescriptorNoArgs Server = new LogMessageDescriptorNoArgs("LoggingComponent.Server");
        public static LogMessageDescriptorNoArgs Esg = new LogMessageDescriptorNoArgs("LoggingComponent.Esg");
        public static LogMessageDescriptorNoArgs BlService = new LogMessageDescriptorNoArgs("LoggingComponent.BlService");
        public static LogMessageDescriptorNoArgs Euws = new LogMessageDescriptorNoArgs("LoggingComponent.Euws");
        public static LogMessageDescriptorNoArgs RemoteAgent = new LogMessageDescriptorNoArgs("LoggingComponent.RemoteAgent");
        public static LogMessageDescriptorNoArgs AdminWs = new LogMessageDescriptorNoArgs("LoggingComponent.AdminWs");
        public static LogMessageDescriptorNoArgs RemoteAgentWs = new LogMessageDescriptorNoArgs("LoggingComponent.RemoteAgentWs");
    }
}
