/*
 * Static factory that returns an IAuthenticationProcessingUnit executor for the given space
 * credentials by delegating to XapConnectionOptions.GetExecutor. The options argument is optional
 * and passed on unchanged.
 */
using Lorsalia.CloudConnect.Utilities;
using Lorsalia.Utilities.Generic;
using GigaSpaces.XAP.Remoting;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    public static class AuthenticationProcessingUnitClassFactory
    {
        public static IAuthenticationProcessingUnit GetInstance(SpaceCredentials userCredentials, XapConnectionOptions opts = null)
        {
            return XapConnectionOptions.GetExecutor<IAuthenticationProcessingUnit>(userCredentials, opts);
        }
    }
}
