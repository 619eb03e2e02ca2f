using System;
using System.Management;
using System.Text.RegularExpressions;

namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// Connecting to WMI namespaces on a host and walking query results, disposing each object.
    /// </summary>
    public static class WmiUtils
    {
        /// <summary>
        /// pathFormat holds {0} for the host, e.g. @"\\{0}\root\cimv2". Credentials are used only for
        /// a remote host (WMI refuses them locally). A failed connection is reported to onError
        /// with its message and error code, then rethrown.
        /// </summary>
        public static ManagementScope ConnectToManagementScope(string pathFormat, string host, string user = null, string password = null,
            Action<string, int> onError = null)
        {
            bool local = NetworkUtilities2.IsLocalHost(host);
            var options = new ConnectionOptions { Impersonation = ImpersonationLevel.Impersonate, EnablePrivileges = true };
            if (!local && !string.IsNullOrEmpty(user))
            {
                options.Username = user;
                options.Password = password;
            }
            var scope = new ManagementScope(string.Format(pathFormat, local ? "localhost" : host), options);
            try
            {
                scope.Connect();
            }
            catch (Exception e)
            {
                int code = e is ManagementException me ? (int)me.ErrorCode : e.HResult;
                onError?.Invoke($"Unable to connect to {scope.Path}: {e.Message}", code);
                throw;
            }
            return scope;
        }

        public static void WithManagementCollection(ManagementClass managementClass, Action<ManagementObject> action, int max = int.MaxValue)
        {
            using (var collection = managementClass.GetInstances())
            {
                ForEach(collection, action, max);
            }
        }

        public static void WithManagementCollection(ManagementObjectSearcher searcher, Action<ManagementObject> action, int max = int.MaxValue)
        {
            using (var collection = searcher.Get())
            {
                ForEach(collection, action, max);
            }
        }

        /// <summary>
        /// Runs the action on the first instance of the class, reading only the listed properties
        /// (comma separated).
        /// </summary>
        public static void WithSingletonManagementObject(ManagementScope scope, string className, string properties, Action<ManagementObject> action)
        {
            using (var searcher = new ManagementObjectSearcher(scope, new ObjectQuery($"SELECT {properties} FROM {className}")))
            {
                WithManagementCollection(searcher, action, 1);
            }
        }

        /// <summary>
        /// The SMBIOS UUID, or null when the firmware reports none (empty or all zeros).
        /// </summary>
        public static string GetBiosUuid(ManagementScope scope)
        {
            string uuid = null;
            WithSingletonManagementObject(scope, "Win32_ComputerSystemProduct", "UUID", mo => uuid = (string)mo["UUID"]);
            return string.IsNullOrEmpty(uuid) || Regex.IsMatch(uuid, "^[-0]*$") ? null : uuid;
        }

        private static void ForEach(ManagementObjectCollection collection, Action<ManagementObject> action, int max)
        {
            int count = 0;
            foreach (ManagementObject mo in collection)
            {
                using (mo)
                {
                    if (count++ >= max)
                    {
                        break;
                    }
                    action(mo);
                }
            }
        }
    }
}
