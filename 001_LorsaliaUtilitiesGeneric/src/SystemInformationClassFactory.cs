using System.IO;

namespace Lorsalia.Utilities.Generic
{
    public class SystemInformationClassFactory
    {
        /// <summary>
        /// The snapshot is wrapped without a query; on Linux this throws NotImplementedException.
        /// </summary>
        public static ISystemInformation GetInstance(SystemInformation systemInfo)
        {
            return SystemInformationBaseEx.GetInstance(systemInfo);
        }
        
        public static ISystemInformation GetSystemInformation(
            string hostname = null,
            string username = null,
            string password = null,
            TextWriter errorStream = null,
            SystemInfoItem itemsOfInterest = SystemInfoItem.Default,
            SystemInfoItem exclude = SystemInfoItem.None,
            SystemInfoOption options = SystemInfoOption.None,
            bool update = true)
        {
            // The GetInstance() instance wraps no snapshot; it only reaches the platform's
            // GetSystemInformation, whose result is returned.
            return SystemInformationBaseEx.GetInstance().GetSystemInformation(hostname, username, password, errorStream, itemsOfInterest, exclude, options, update);
        }
    }
}
