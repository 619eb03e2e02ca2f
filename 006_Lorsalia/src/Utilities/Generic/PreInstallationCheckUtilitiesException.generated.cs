/*
 * Declares three argument-free log message descriptors as shared static fields, each built in its
 * initializer with no other setup.
 */
using Lorsalia.Utilities.Generic;

namespace Lorsalia.Utilities.Generic
{
    [LogMessageDescriptorsAttribute]
    public static class PreInstallationCheckUtilitiesException
    {
        /// <summary>
        /// Each key string is the class name, a dot, then the field name; the other two entries use
        /// the same form.
        /// </summary>
        public static LogMessageDescriptorNoArgs UserNotFound = new LogMessageDescriptorNoArgs("PreInstallationCheckUtilitiesException.UserNotFound");
        public static LogMessageDescriptorNoArgs NoConnectAdminUserDomainWasFound = new LogMessageDescriptorNoArgs("PreInstallationCheckUtilitiesException.NoConnectAdminUserDomainWasFound");
        public static LogMessageDescriptorNoArgs ServiceIsNotInTheExpectedState = new LogMessageDescriptorNoArgs("PreInstallationCheckUtilitiesException.ServiceIsNotInTheExpectedState");
    }
}
