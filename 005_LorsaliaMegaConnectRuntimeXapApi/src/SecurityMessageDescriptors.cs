/*
 * Declares login and directory log message descriptors keyed "SecurityMessageDescriptors.<field>".
 * The failed-login entries are typed with three strings and the succeeded ones with two, so each
 * failed and succeeded pair differs in the number of values it carries as well as in its key.
 */
using Lorsalia.Utilities.Generic;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [LogMessageDescriptors]
    public static class SecurityMessageDescriptors
    {
        public static LogMessageDescriptor<string, string, string> EndUserLoginFailed =
        new LogMessageDescriptor<string, string, string>(nameof(SecurityMessageDescriptors) + "." + nameof(EndUserLoginFailed));

        public static LogMessageDescriptor<string, string> EndUserLoginSucceeded =
        new LogMessageDescriptor<string, string>(nameof(SecurityMessageDescriptors) + "." + nameof(EndUserLoginSucceeded));

        public static LogMessageDescriptor<string, string, string> AdminLoginFailed =
        new LogMessageDescriptor<string, string, string>(nameof(SecurityMessageDescriptors) + "." + nameof(AdminLoginFailed));

        public static LogMessageDescriptor<string, string> AdminLoginSucceeded =
        new LogMessageDescriptor<string, string>(nameof(SecurityMessageDescriptors) + "." + nameof(AdminLoginSucceeded));

        /// <summary>
        /// Typed with two strings, like the succeeded-login entries.
        /// </summary>
        public static LogMessageDescriptor<string, string> ActiveDirectoryNotAvailable =
        new LogMessageDescriptor<string, string>(nameof(SecurityMessageDescriptors) + "." + nameof(ActiveDirectoryNotAvailable));
    }
}
