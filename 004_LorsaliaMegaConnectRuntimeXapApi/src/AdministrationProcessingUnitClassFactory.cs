/*
 * Creates an IAdministrationProcessingUnit executor through XapConnectionOptions.GetExecutor from
 * credentials, optional connection options and a timeout that defaults to a zero TimeSpan. The
 * shorter overload supplies SpaceCredentials for "regularUser".
 */
using System;
using Lorsalia.CloudConnect.Utilities;
using Lorsalia.Utilities.Generic;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    public static class AdministrationProcessingUnitClassFactory
    {
        public static IAdministrationProcessingUnit GetInstance(
            SpaceCredentials userCredentials, XapConnectionOptions opts = null, TimeSpan timeout = new TimeSpan())
        => XapConnectionOptions.GetExecutor<IAdministrationProcessingUnit>(userCredentials, opts, timeout);
        public static IAdministrationProcessingUnit GetInstance(XapConnectionOptions opts = null, TimeSpan timeout = new TimeSpan())
            => GetInstance(new SpaceCredentials("regularUser"), opts, timeout);
    }
}
