/*
 * Creates an IRuntimeProcessingUnit for a caller's SpaceCredentials by delegating to
 * XapConnectionOptions.GetExecutor.
 */
using System;
using System.Security.Principal;
using Lorsalia.CloudConnect.Utilities;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    public static class RuntimeProcessingUnitClassFactory
    {
        /// <summary>
        /// When omitted, opts is null and timeout is TimeSpan.Zero. Both are forwarded unchanged.
        /// </summary>
        public static IRuntimeProcessingUnit GetInstance(SpaceCredentials userCredentials,
                                                           XapConnectionOptions opts = null, TimeSpan timeout = default(TimeSpan))
        {
            return XapConnectionOptions.GetExecutor<IRuntimeProcessingUnit>(
                userCredentials, opts, timeout);
        }
    }
}
