using System;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.Management;
using System.Security.Principal;

namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// A process start (or stop) read from a Win32_ProcessStartTrace / Win32_ProcessStopTrace event,
    /// with the command line and, when asked for, the user.
    /// </summary>
    public class ProcessStartInformation
    {
        public int ProcessId { get; private set; }
        public string ProcessName { get; private set; }
        public int ParentId { get; private set; }
        public int SessionId { get; private set; }
        public DateTime CreationTime { get; private set; }

        /// <summary>
        /// The command line while the process still runs, else the process name.
        /// </summary>
        public string FullCommandLine { get; private set; }

        /// <summary>
        /// "domain\user", or null when not asked for or not resolvable.
        /// </summary>
        public string User { get; private set; }

        /// <param name="domains">Domains searched for the user's SID when this machine cannot translate it.</param>
        public ProcessStartInformation(ManagementBaseObject evt, ManagementScope scope, bool includeUser, IList<string> domains,
            string adUser = null, string adPassword = null)
        {
            ProcessId = (int)(uint)evt["ProcessID"];
            ProcessName = (string)evt["ProcessName"];
            ParentId = (int)(uint)evt["ParentProcessID"];
            SessionId = (int)(uint)evt["SessionID"];
            CreationTime = DateTime.FromFileTimeUtc((long)(ulong)evt["TIME_CREATED"]);
            FullCommandLine = ProcessName;
            try
            {
                using (var searcher = new ManagementObjectSearcher(scope, new ObjectQuery($"SELECT CommandLine FROM Win32_Process WHERE ProcessId = {ProcessId}")))
                {
                    WmiUtils.WithManagementCollection(searcher, mo => FullCommandLine = (string)mo["CommandLine"] ?? ProcessName, 1);
                }
            }
            catch
            {
                // The process may already be gone.
            }
            if (includeUser && evt["Sid"] is byte[] sid)
            {
                User = LookupUser(new SecurityIdentifier(sid, 0), domains, adUser, adPassword);
            }
        }

        private static string LookupUser(SecurityIdentifier sid, IList<string> domains, string adUser, string adPassword)
        {
            try
            {
                return sid.Translate(typeof(NTAccount)).Value;
            }
            catch (Exception)
            {
            }
            foreach (var domain in domains ?? new string[0])
            {
                try
                {
                    using (var context = new PrincipalContext(ContextType.Domain, domain, adUser, adPassword))
                    using (var principal = Principal.FindByIdentity(context, IdentityType.Sid, sid.Value))
                    {
                        if (principal != null)
                        {
                            return domain + "\\" + principal.SamAccountName;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            return null;
        }
    }
}
