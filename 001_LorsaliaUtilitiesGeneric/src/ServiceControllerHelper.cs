/*
 * Sets a Windows service's logon account by calling the service control manager's
 * ChangeServiceConfig directly, leaving the rest of the service's configuration alone. The
 * validating path first logs the account on with the given password and, if asked, checks the
 * Administrators role. It then closes the token and only after that writes the configuration, so a
 * rejected account leaves the service untouched.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.ServiceProcess;

namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// Service configuration through the service control manager: start mode and logon account.
    /// </summary>
    public static class ServiceControllerHelper
    {
        /// <summary>
        /// The account name ChangeServiceConfig takes for the built-in local system account;
        /// UnsetCredentials pairs it with an empty password.
        /// </summary>
        public const string LOCAL_SYSTEM_ACCOUNT = "LocalSystem";

        public static ServiceStartMode GetStartMode(this ServiceController sc)
        {
            return sc.StartType;
        }

        /// <summary>
        /// Checks the credentials first, then makes the account the service's logon account.
        /// </summary>
        public static void SetWindowsServiceCreds(string serviceName, string user, string password)
        {
            using (var sc = new ServiceController(serviceName))
            {
                SetCredentialsWithValidation(sc, user, password, false);
            }
        }

        /// <summary>
        /// Skips the logon check and always targets the local machine, whatever host a
        /// ServiceController would name.
        /// </summary>
        public static void SetWindowsServiceCredsWithoutValidation(string serviceName, string user, string password)
        {
            ChangeLogonAccount(".", serviceName, user, password);
        }

        /// <summary>
        /// A wrong password throws AuthenticationException with InvalidPassword. With
        /// requireLocalAdmin the account must also be in this machine's Administrators group.
        /// </summary>
        public static void SetCredentialsWithValidation(ServiceController sc, string user, string password, bool requireLocalAdmin)
        {
            // A network logon proves the password without needing the interactive logon right; any
            // failure throws here, before the configuration is touched.
            var token = LogonUser(user, password, LOGON32_TYPE.LOGON32_LOGON_NETWORK);
            try
            {
                if (requireLocalAdmin)
                {
                    using (var identity = new WindowsIdentity(token))
                    {
                        if (!new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator))
                        {
                            throw new UnauthorizedAccessException($"'{user}' is not a local administrator.");
                        }
                    }
                }
            }
            finally
            {
                // The token is only needed for the role check, so it is closed before the
                // configuration change, and also when that check throws.
                NativeMethods.CloseHandle(token);
            }
            ChangeLogonAccount(sc.MachineName, sc.ServiceName, user, password);
        }

        /// <summary>
        /// The service goes back to running as the local system account.
        /// </summary>
        public static void UnsetCredentials(ServiceController sc)
        {
            ChangeLogonAccount(sc.MachineName, sc.ServiceName, LOCAL_SYSTEM_ACCOUNT, "");
        }

        /// <summary>
        /// Returns the logon token; the caller closes it.
        /// </summary>
        internal static IntPtr LogonUser(string user, string password, LOGON32_TYPE logonType)
        {
            string domain = null;
            int index = user.IndexOf('\\');
            if (index > 0)
            {
                domain = user.Substring(0, index);
                user = user.Substring(index + 1);
            }
            if (!NativeMethods.LogonUser(user, domain, password, logonType, LOGON32_PROVIDER.LOGON32_PROVIDER_DEFAULT, out IntPtr token))
            {
                int error = Marshal.GetLastWin32Error();
                // Only a bad name or password becomes AuthenticationException; any other logon
                // error stays a Win32Exception.
                if (error == NativeMethods.ERROR_LOGON_FAILURE)
                {
                    throw new AuthenticationException($"Invalid user name or password for '{user}'.", true, AuthenticationErrorId.InvalidPassword, new Win32Exception(error));
                }
                throw new Win32Exception(error);
            }
            return token;
        }

        private static void ChangeLogonAccount(string machineName, string serviceName, string user, string password)
        {
            // A null machine name opens the local service control manager, so "." is mapped to
            // null; connect access is enough to open a service by name.
            var scm = NativeMethods.OpenSCManager(machineName == "." ? null : machineName, null, NativeMethods.SC_MANAGER_CONNECT);
            if (scm == IntPtr.Zero)
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            try
            {
                var service = NativeMethods.OpenService(scm, serviceName, NativeMethods.SERVICE_CHANGE_CONFIG | NativeMethods.SERVICE_QUERY_CONFIG);
                if (service == IntPtr.Zero)
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }
                try
                {
                    // SERVICE_NO_CHANGE and the null arguments keep the type, start mode, error
                    // control, binary path, group, tag, dependencies and display name; only the
                    // account and password are written.
                    if (!NativeMethods.ChangeServiceConfig(service, NativeMethods.SERVICE_NO_CHANGE, NativeMethods.SERVICE_NO_CHANGE,
                        NativeMethods.SERVICE_NO_CHANGE, null, null, IntPtr.Zero, null, user, password, null))
                    {
                        throw new Win32Exception(Marshal.GetLastWin32Error());
                    }
                }
                finally
                {
                    // Handles are closed innermost first, each in its own finally, so the manager
                    // handle is released even when opening or changing the service fails.
                    NativeMethods.CloseServiceHandle(service);
                }
            }
            finally
            {
                NativeMethods.CloseServiceHandle(scm);
            }
        }
    }
}
