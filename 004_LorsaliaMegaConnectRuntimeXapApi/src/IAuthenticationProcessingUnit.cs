/*
 * Remote contract for authentication lookups. The user name carries ServiceRouting, so its value
 * picks the partition that answers.
 */
using System.Collections.Generic;
using GigaSpaces.XAP.Remoting.Routing;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    public interface IAuthenticationProcessingUnit
    {
        AuthenticationInfo GetAuthenticationInfo(string tenantUrl,[ServiceRouting] string userName);

        Dictionary<string, object> GetAuthenticationVariables(AuthenticationInfo ai);

    }
}
