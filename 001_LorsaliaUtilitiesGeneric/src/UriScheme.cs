/*
 * Registers or removes a custom URI scheme in the Windows registry so that opening such a link
 * launches an application, either for all users under HKEY_CLASSES_ROOT or for the current user
 * under SOFTWARE\Classes. The public method dispatches on the command. Each register path deletes
 * any existing key tree first and then writes a fresh one, so re-registering replaces the old
 * entry rather than merging with it.
 */
using Microsoft.Win32;
using System;
using System.IO;

namespace Lorsalia.Utilities.Generic
{
    public static class UriScheme
    {
        /// <summary>
        /// None does nothing, and an enum value not listed throws ApplicationException.
        /// </summary>
        public static void RegisterUriScheme(UrlSchemeRegistration command, string uriScheme, string friendlyName = null, string applicationPath = null, string programArgs = null)
        {
            switch (command)
            {
                case UrlSchemeRegistration.RegisterAllUsers:
                    UnregisterUriScheme(Registry.ClassesRoot, uriScheme);
                    RegisterUriScheme(Registry.ClassesRoot, uriScheme, friendlyName, applicationPath, programArgs);
                    break;
                case UrlSchemeRegistration.UnregisterAllUsers:
                    UnregisterUriScheme(Registry.ClassesRoot, uriScheme);
                    break;
                case UrlSchemeRegistration.RegisterCurrentUser:
                    // Opened writable, and disposed once the nested calls finish.
                    using (var parent = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Classes", true))
                    {
                        UnregisterUriScheme(parent, uriScheme);
                        RegisterUriScheme(parent, uriScheme, friendlyName, applicationPath, programArgs);
                    }
                    break;
                case UrlSchemeRegistration.UnregisterCurrentUser:
                    using (var parent = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Classes", true))
                    {
                        UnregisterUriScheme(parent, uriScheme);
                    }
                    break;
                case UrlSchemeRegistration.None:
                    break;
                default:
                    throw new ApplicationException(string.Format("Unexpected case {0}", command));
            }
        }

        /// <summary>
        /// Layout written: the scheme key's default value "URL:" + friendly name, an empty "URL
        /// Protocol" value, DefaultIcon pointing at icon index 1 of the executable, and
        /// shell\open\command holding the quoted path followed by programArgs. Example: path
        /// C:\a\b.exe with args %1 gives "\"C:\a\b.exe\" %1". The friendly name falls back to the
        /// scheme name when null or empty.
        /// </summary>
        private static void RegisterUriScheme(RegistryKey parent, string uriScheme, string friendlyName, string applicationLocation, string programArgs)
        {
            DebuggingNoTranslate.AlwaysAssert(!string.IsNullOrEmpty(uriScheme));
            DebuggingNoTranslate.AlwaysAssert(File.Exists(applicationLocation));

            friendlyName = StringUtilities.EmptyAsNull(friendlyName) ?? uriScheme;
            using (var key = parent.CreateSubKey(uriScheme))
            {
                key.SetValue("", "URL:" + friendlyName);
                key.SetValue("URL Protocol", "");

                using (var defaultIcon = key.CreateSubKey(@"DefaultIcon"))
                {
                    defaultIcon.SetValue("", applicationLocation + ",1");
                }

                using (var commandKey = key.CreateSubKey(@"shell\open\command"))
                {
                    commandKey.SetValue("", $"\"{applicationLocation}\" {programArgs}");
                }
            }
        }

        private static void UnregisterUriScheme(RegistryKey parent, string uriScheme)
        {
            DebuggingNoTranslate.AlwaysAssert(!string.IsNullOrEmpty(uriScheme));
            // With false, a missing key is not an error, so unregistering before a first
            // registration works.
            parent.DeleteSubKeyTree(uriScheme, false);
        }


    }
}
