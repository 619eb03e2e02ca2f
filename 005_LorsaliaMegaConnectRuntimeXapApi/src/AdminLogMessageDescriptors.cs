/*
 * Declares two log message descriptors, each typed with two string arguments and keyed by a string
 * that joins the class name and field name with a dot.
 */
using Lorsalia.Utilities.Generic;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [LogMessageDescriptorsAttribute]
    public static class AdminLogMessageDescriptors
	{
        public static LogMessageDescriptor<string, string> LogRolesOfOperation = new LogMessageDescriptor<string, string>(@"AdminLogMessageDescriptors.LogRolesOfOperation");
        public static LogMessageDescriptor<string, string> LogTenantOfOperation = new LogMessageDescriptor<string, string>(@"AdminLogMessageDescriptors.LogTenantOfOperation");
	}
}
