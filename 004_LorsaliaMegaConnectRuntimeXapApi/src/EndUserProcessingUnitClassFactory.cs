/*
 * Static factory that returns an IEndUserProcessingUnit executor for the given space credentials
 * by delegating to XapConnectionOptions.GetExecutor. The optional options argument is passed
 * through unchanged, including null.
 */
using Lorsalia.CloudConnect.Utilities;
using Lorsalia.Utilities.Generic;
using System.ServiceModel.Activation;
using GigaSpaces.XAP.Remoting;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    public static class EndUserProcessingUnitClassFactory
    {
        public static IEndUserProcessingUnit GetInstance(SpaceCredentials userCredentials, XapConnectionOptions opts = null)
        {
            return XapConnectionOptions.GetExecutor<IEndUserProcessingUnit>(userCredentials, opts);
        }
    }
}
