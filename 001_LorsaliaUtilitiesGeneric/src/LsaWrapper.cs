using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;

namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// Account lookups and user rights through the local security authority (advapi32).
    /// </summary>
    public static class LsaWrapper
    {
        /// <summary>
        /// Win32 SID_NAME_USE.
        /// </summary>
        public enum SidType
        {
            SidTypeUser = 1,
            SidTypeGroup,
            SidTypeDomain,
            SidTypeAlias,
            SidTypeWellKnownGroup,
            SidTypeDeletedAccount,
            SidTypeInvalid,
            SidTypeUnknown,
            SidTypeComputer,
            SidTypeLabel,
        }

        public class AccountInfo
        {
            public string AccountName { get; set; }

            /// <summary>
            /// The (NetBIOS) name of the domain that holds the account.
            /// </summary>
            public string Domain { get; set; }

            /// <summary>
            /// The SID in its "S-1-5-..." form.
            /// </summary>
            public string SID { get; set; }

            public SidType AccountType { get; set; }
        }

        public const string SE_SERVICE_LOGON_NAME = "SeServiceLogonRight";

        /// <summary>
        /// Looks the account up as "domain\user", "user@domain" or a bare name; throws Win32Exception
        /// when the name is unknown.
        /// </summary>
        public static AccountInfo FindUserDomain(string user)
        {
            var sid = LookupAccount(user, out string domain, out SidType type);
            var sidValue = new SecurityIdentifier(sid, 0);
            var account = sidValue.Translate(typeof(NTAccount)).Value;
            return new AccountInfo
            {
                AccountName = account.Substring(account.IndexOf('\\') + 1),
                Domain = domain,
                SID = sidValue.Value,
                AccountType = type,
            };
        }

        /// <summary>
        /// Adds the "log on as a service" right for the account on this machine.
        /// </summary>
        public static void GrantUserLogOnAsAService(string user)
        {
            var sid = LookupAccount(user, out string domain, out SidType type);
            var attributes = new NativeMethods.LSA_OBJECT_ATTRIBUTES { Length = Marshal.SizeOf(typeof(NativeMethods.LSA_OBJECT_ATTRIBUTES)) };
            CheckStatus(NativeMethods.LsaOpenPolicy(IntPtr.Zero, ref attributes,
                NativeMethods.POLICY_CREATE_ACCOUNT | NativeMethods.POLICY_LOOKUP_NAMES, out IntPtr policy));
            try
            {
                CheckStatus(NativeMethods.LsaAddAccountRights(policy, sid,
                    new[] { new NativeMethods.LSA_UNICODE_STRING(SE_SERVICE_LOGON_NAME) }, 1));
            }
            finally
            {
                NativeMethods.LsaClose(policy);
            }
        }

        private static void CheckStatus(uint status)
        {
            if (status != 0)
            {
                throw new Win32Exception(NativeMethods.LsaNtStatusToWinError(status));
            }
        }

        private static byte[] LookupAccount(string user, out string domain, out SidType type)
        {
            int sidSize = 0, domainSize = 0;
            // The first call only reports the buffer sizes.
            NativeMethods.LookupAccountName(null, user, null, ref sidSize, null, ref domainSize, out type);
            int error = Marshal.GetLastWin32Error();
            if (error != NativeMethods.ERROR_INSUFFICIENT_BUFFER)
            {
                throw new Win32Exception(error, $"Cannot look up the account '{user}'.");
            }
            var sid = new byte[sidSize];
            var domainName = new StringBuilder(domainSize);
            if (!NativeMethods.LookupAccountName(null, user, sid, ref sidSize, domainName, ref domainSize, out type))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error(), $"Cannot look up the account '{user}'.");
            }
            domain = domainName.ToString();
            return sid;
        }
    }
}
