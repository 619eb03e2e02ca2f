using System.Collections.Generic;
using Lorsalia.Utilities.Generic;
using GigaSpaces.XAP.Remoting.Routing;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    public interface IRuntimeProcessingUnit
    {
        /// <summary>
        /// Floods the system. For testing.
        /// </summary>
        /// <param name="numObj">Num objects to create.</param>
        void FloodSystem([ServiceRouting]int numObj);

        /// <summary>
        /// Gets the timer data and resets it, in my processing unit
        /// </summary>
        List<TimerData> GetTimerData(bool reset);

        /// <summary>
        /// Gets the timer data and resets it, in one processing unit
        /// </summary>
        List<TimerData> GetTimerDataLocal(bool reset);


        void PrepareForShutdown();

        CcSystemStatus GetSystemStatus();

        /// <summary>
        /// Routed by the partition number given, so the caller picks which partition answers.
        /// </summary>
        CcProcessingUnitStatus[] ProcessingUnitStatusCombined([ServiceRouting] int partition);

        /// <summary>
        /// Has no routing argument, unlike ProcessingUnitStatusCombined.
        /// </summary>
        List<CcProcessingUnitStatus> ProcessingUnitStatus();

        /// <summary>
        /// Has no routing argument. The admin session, directory info and BL configuration are all
        /// passed in one call.
        /// </summary>
        void LoadBootstrapData(string adminSessionId,
            ActiveDirectoryInfo adInfo, string adminDomainQualifiedName,
            CloudConnectBLServiceConfigurationProperties blConfig,
            string translationDatabaseDirectory);

        /// <summary>
        /// For testing - not used
        /// </summary>
        bool WaitForObjectInLocalCache(string typeName, string spaceId, int minVersion, int timeToWaitMs);

        /// <summary>
        /// Returns the grid name as a string.
        /// </summary>
        string GetGridName();
    }
}
