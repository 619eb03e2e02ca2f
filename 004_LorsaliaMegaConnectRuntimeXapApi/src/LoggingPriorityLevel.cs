/*
 * Lists eight descriptors with no arguments, one per priority level, keyed as class name, dot,
 * field name. The class only holds these fields and does no ordering or comparison of levels.
 */
using Lorsalia.Utilities.Generic;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [LogMessageDescriptors]
   public static class LoggingPriorityLevel
    {
        /// <summary>
        /// Declaration order runs from Verbose to Audit, but no code here gives that order any
        /// meaning, so do not rely on it.
        /// </summary>
        public static LogMessageDescriptorNoArgs Verbose = new LogMessageDescriptorNoArgs("LoggingPriorityLevel.Verbose");
        public static LogMessageDescriptorNoArgs Debugging = new LogMessageDescriptorNoArgs("LoggingPriorityLevel.Debugging");
        public static LogMessageDescriptorNoArgs Info = new LogMessageDescriptorNoArgs("LoggingPriorityLevel.Info");
        public static LogMessageDescriptorNoArgs Warning = new LogMessageDescriptorNoArgs("LoggingPriorityLevel.Warning");
        public static LogMessageDescriptorNoArgs Error = new LogMessageDescriptorNoArgs("LoggingPriorityLevel.Error");
        public static LogMessageDescriptorNoArgs Reporting = new LogMessageDescriptorNoArgs("LoggingPriorityLevel.Reporting");
        public static LogMessageDescriptorNoArgs Critical = new LogMessageDescriptorNoArgs("LoggingPriorityLevel.Critical");
        public static LogMessageDescriptorNoArgs Audit = new LogMessageDescriptorNoArgs("LoggingPriorityLevel.Audit");
    }
}
