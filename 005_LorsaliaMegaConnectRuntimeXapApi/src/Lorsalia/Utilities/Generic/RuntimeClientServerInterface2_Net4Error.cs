/*
 * Groups seven descriptors, six argument-free and one typed with a single string, each keyed by
 * class and field name joined with a dot. Unlike the other holders, it sits in the utilities
 * namespace itself, so it needs no using directive for the descriptor types.
 */
namespace Lorsalia.Utilities.Generic
{
    [LogMessageDescriptorsAttribute]
    public static class RuntimeClientServerInterface2_Net4Error {
        /// <summary>
        /// The only descriptor here with a type argument, a single string; every other field in
        /// this class is the NoArgs kind.
        /// </summary>
        public static LogMessageDescriptor<string> IdTooLong = new LogMessageDescriptor<string>(
            @"RuntimeClientServerInterface2_Net4Error.IdTooLong");

        public static LogMessageDescriptorNoArgs NotInitialized = new LogMessageDescriptorNoArgs(
            @"RuntimeClientServerInterface2_Net4Error.NotInitialized");

        public static LogMessageDescriptorNoArgs DoNotHaveAnEventToLog = new LogMessageDescriptorNoArgs(
            @"RuntimeClientServerInterface2_Net4Error.DoNotHaveAnEventToLog");

        public static LogMessageDescriptorNoArgs LogFilterFunctionNotSet = new LogMessageDescriptorNoArgs(
            @"RuntimeClientServerInterface2_Net4Error.LogFilterFunctionNotSet");

        public static LogMessageDescriptorNoArgs ConfigInitMustOnlyBeCalledOnce = new LogMessageDescriptorNoArgs(
            @"RuntimeClientServerInterface2_Net4Error.ConfigInitMustOnlyBeCalledOnce");

        public static LogMessageDescriptorNoArgs ModuleNameMustNotBeNull = new LogMessageDescriptorNoArgs(
            @"RuntimeClientServerInterface2_Net4Error.ModuleNameMustNotBeNull");

        public static LogMessageDescriptorNoArgs ExpectedRestriction = new LogMessageDescriptorNoArgs(
            @"RuntimeClientServerInterface2_Net4Error.ExpectedRestriction");

    }
}
