using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Security.Principal;

namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// Administrator checks for the current identity and for a directory user.
    /// </summary>
    public static class SecurityUtilities
    {
        /// <summary>
        /// The well-known SID of the local Administrators group (BUILTIN\Administrators).
        /// </summary>
        public const string LocalAdministratorsSid = "S-1-5-32-544";

        /// <summary>
        /// True when the current token (the impersonated one, while impersonating) holds the
        /// Administrators role; a filtered (not elevated) token does not.
        /// </summary>
        public static bool UserIsElevated()
        {
            using (var identity = WindowsIdentity.GetCurrent())
            {
                return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
            }
        }

        /// <summary>
        /// True when the user is a member of this machine's Administrators group, directly or through
        /// nested groups.
        /// </summary>
        public static bool UserHasLocalAdminPrivledges(UserPrincipal up)
        {
            using (var machine = new PrincipalContext(ContextType.Machine))
            using (var admins = GroupPrincipal.FindByIdentity(machine, IdentityType.Sid, LocalAdministratorsSid))
            {
                return admins != null && admins.GetMembers(true).Any(m => m.Sid == up.Sid);
            }
        }
    }
}
