/*
 * Holds two Active Directory Domain references, named for the computer's domain and the current
 * user's domain.
 */
using System.DirectoryServices.ActiveDirectory;
using System.Security.Principal;

namespace Lorsalia.Connect.PreInstallationCheckUtilities
{
    internal class EnvInfo
    {
        internal Domain m_ComputerDomain;
        internal Domain m_CurrentUserDomain;
    }
}
