/*
 * Declares one argument-free log message descriptor as a shared static field, built from the key
 * string given to its constructor.
 */
using Lorsalia.Utilities.Generic;

namespace Lorsalia.Utilities.Generic
{
    [LogMessageDescriptorsAttribute]
    public static class PreInstallationCheckUtilitiesError
    {
        public static LogMessageDescriptorNoArgs AlreadyRunning = new LogMessageDescriptorNoArgs("PreInstallationCheckUtilitiesError.AlreadyRunning");
    }
}
