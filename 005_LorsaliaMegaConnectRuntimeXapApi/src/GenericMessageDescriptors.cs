/*
 * Holds two log message descriptors keyed "GenericMessageDescriptors.<field>", one typed with
 * three strings and one with a single string.
 */
using Lorsalia.Utilities.Generic;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [LogMessageDescriptors]
    public static class GenericMessageDescriptors
    {
        public static LogMessageDescriptor<string, string, string> GenericException =
        new LogMessageDescriptor<string, string, string>(nameof(GenericMessageDescriptors) + "." + nameof(GenericException));

        public static LogMessageDescriptor<string> GenericMessage =
        new LogMessageDescriptor<string>(nameof(GenericMessageDescriptors) + "." + nameof(GenericMessage));
    }
}
