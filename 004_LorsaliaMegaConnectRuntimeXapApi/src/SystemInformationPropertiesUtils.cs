/*
 * Turns standalone server status and remote host status into a SystemInformationProperties set of
 * display strings. Each public factory creates the set, writes its own fields, and calls
 * AssignSystemProperties when system information is present. That method formats each value
 * through the private StringRep overloads, the three CollectionToStringList helpers, and
 * StorageSize, which scales byte counts into binary units. Fields with several values are written
 * one per line, joined with CRLF.
 */
using Lorsalia.Utilities.Generic;
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    public static class SystemInformationPropertiesUtils
    {
        /// <summary>
        /// Binary units, each 1024 times the one before; StorageSize compares sizes against them.
        /// </summary>
        private const Int64 Kilobyte = 1024;
        private const Int64 Megabyte = 1024 * 1024;
        private const Int64 Gigabyte = 1024 * 1024 * 1024;
        /// <summary>
        /// The 1024L literal makes these products 64-bit. The gigabyte value 1073741824 still fits
        /// in a 32-bit int.
        /// </summary>
        private const Int64 Terabyte = 1024L * 1024 * 1024 * 1024;
        private const Int64 Petabyte = 1024L * 1024 * 1024 * 1024 * 1024;

        /// <summary>
        /// The set is created with the AwsConfig container type and an empty id. Build version, LUS
        /// mode and LUS list are always written, while hardware and OS fields are added only when
        /// both status and its SystemInfo are not null.
        /// </summary>
        public static SystemInformationProperties CreateSystemInformationProperties(StandaloneServerConfig config, StandaloneServerStatus status)
        {
            var props = new SystemInformationProperties(InstanceLevelPropertySetNames.SystemInformationProperties, true, PropertySetContainerType.AwsConfig, "");
            props.SetValue(SystemInformationProperties.StandaloneServerBuildVersion, config.BuildVersion);
            props.SetValue(SystemInformationProperties.LusMode, config.LusMode.ToString());
            props.SetValue(SystemInformationProperties.LusList, config.LusList);
            var sysInfo = status?.SystemInfo;
            if (sysInfo != null)
            {
                AssignSystemProperties(props, sysInfo);
            }

            return props;
        }

        /// <summary>
        /// A null status returns the set with no values written. Otherwise system information is
        /// added when present, and the usability flags and error text are always written.
        /// </summary>
        public static SystemInformationProperties CreateSystemInformationProperties(string remoteHostId, RemoteHostStatus remoteHostStatus)
        {
            var props = new SystemInformationProperties(InstanceLevelPropertySetNames.SystemInformationProperties, true, PropertySetContainerType.RemoteHost, remoteHostId);
            if (remoteHostStatus != null)
            {
                var sysInfo = remoteHostStatus.SystemInfo;
                if (sysInfo != null)
                {
                    AssignSystemProperties(props, sysInfo);
                }

                // Comparing with true stores true only for an explicit true value.
                props.SetValue(SystemInformationProperties.IsUsable, remoteHostStatus.IsUsable == true);
                props.SetValue(SystemInformationProperties.IsSuitable, remoteHostStatus.IsSuitableForUse == true);
                var errorMessages = remoteHostStatus.AccessServerInfo.Errors;
                // Errors are joined with CRLF, and a null or empty collection stores an empty
                // string.
                var errStr = errorMessages != null && errorMessages.Any() ? errorMessages.ConcatenateToString("\r\n") : String.Empty;
                props.SetValue(SystemInformationProperties.ErrorMessages, errStr);
            }

            return props;
        }

        /// <summary>
        /// Writes every hardware and OS field. It turns collections, the OS version, time zone,
        /// drain mode and memory sizes into display strings, and casts processor and session counts
        /// to int.
        /// </summary>
        private static void AssignSystemProperties(SystemInformationProperties sysProps, SystemInformation sysInfo)
        {
            sysProps.SetValue(SystemInformationProperties.LogicalDrives, CollectionToStringList(sysInfo.LogicalDrives).ConcatenateToString("\r\n"));
            sysProps.SetValue(SystemInformationProperties.Bios, sysInfo.Bios);
            sysProps.SetValue(SystemInformationProperties.Adapters, CollectionToStringList(sysInfo.Adapters).ConcatenateToString("\r\n"));
            sysProps.SetValue(SystemInformationProperties.OSName, sysInfo.OSName);
            sysProps.SetValue(SystemInformationProperties.OSManufacturer, sysInfo.OSManufacturer);
            sysProps.SetValue(SystemInformationProperties.OSVersion, StringRep(sysInfo.OSVersion));
            sysProps.SetValue(SystemInformationProperties.Locale, sysInfo.Locale);
            // Memory figures are multiplied by 1024, so the source values are treated as
            // kilobytes. For example, 8388608 becomes 8589934592 bytes, which StorageSize shows as
            // 8.0 GB.
            sysProps.SetValue(SystemInformationProperties.TotalPhysicalMemory, StorageSize(sysInfo.TotalPhysicalMemory * 1024));
            sysProps.SetValue(SystemInformationProperties.TotalVirtualMemory, StorageSize(sysInfo.TotalVirtualMemory * 1024));
            sysProps.SetValue(SystemInformationProperties.PageFileSize, StorageSize(sysInfo.PageFileSize * 1024));
            sysProps.SetValue(SystemInformationProperties.Timezone, StringRep(sysInfo.Timezone));
            sysProps.SetValue(SystemInformationProperties.ComputerName, sysInfo.ComputerName);
            sysProps.SetValue(SystemInformationProperties.Domain, sysInfo.Domain);
            sysProps.SetValue(SystemInformationProperties.SystemManufacturer, sysInfo.SystemManufacturer);
            sysProps.SetValue(SystemInformationProperties.SystemModel, sysInfo.SystemModel);
            sysProps.SetValue(SystemInformationProperties.SystemType, sysInfo.SystemType);
            sysProps.SetValue(SystemInformationProperties.NumberOfProcessors, (int)sysInfo.NumberOfProcessors);
            sysProps.SetValue(SystemInformationProperties.NumberOfLogicalProcessors, (int)sysInfo.NumberOfLogicalProcessors);
            sysProps.SetValue(SystemInformationProperties.Processors, CollectionToStringList(sysInfo.Processors).ConcatenateToString("\r\n"));
            sysProps.SetValue(SystemInformationProperties.NumberOfAllowedSessions, (int)sysInfo.NumberOfAllowedSessions);
            sysProps.SetValue(SystemInformationProperties.SessionBrokerDrainMode, StringRep(sysInfo.SessionBrokerDrainMode));
            sysProps.SetValue(SystemInformationProperties.IsTerminalServer, sysInfo.IsTerminalServer);
            sysProps.SetValue(SystemInformationProperties.FreePhysicalMemory, StorageSize(sysInfo.FreePhysicalMemory * 1024));
            sysProps.SetValue(SystemInformationProperties.FreeVirtualMemory, StorageSize(sysInfo.FreeVirtualMemory * 1024));
            sysProps.SetValue(SystemInformationProperties.IdlePercent, sysInfo.IdlePercent);
            sysProps.SetValue(SystemInformationProperties.NumberRemoteSessions, sysInfo.NumberRemoteSessions);
            sysProps.SetValue(SystemInformationProperties.DiskAvailableTimePercent, sysInfo.DiskAvailableTimePercent);
            sysProps.SetValue(SystemInformationProperties.IsKerberosSsoInstalled, sysInfo.IsKerberosSsoInstalled);
        }

        #region String Representations
        private static string StringRep(OperatingSystemVersion obj)
        {
            if (obj == null)
            {
                return "";
            }

            var ret = "";
            if (obj.IsWindows2000())
            {
                ret += "Windows 2000 ";
            }
            else if (obj.IsWindowsXP())
            {
                ret += "Windows XP ";
            }
            else if (obj.IsWindows2003())
            {
                ret += "Windows 2003 ";
            }
            else if (obj.IsWindows7())
            {
                ret += "Windows 7 ";
            }
            else if (obj.IsWindows2008R2())
            {
                ret += "Windows 2008 R2 ";
            }
            else if (obj.IsWindowsVista())
            {
                ret += "Windows Vista ";
            }
            else if (obj.IsWindows2008())
            {
                ret += "Windows 2008 ";
            }
            else if (obj.IsWindows2012())
            {
                ret += "Windows 2012 ";
            }
            else if (obj.IsWindows8())
            {
                ret += "Windows 8 ";
            }
            else if (obj.IsWindows81())
            {
                ret += "Windows 8.1 ";
            }
            else if (obj.IsWindows2012R2())
            {
                ret += "Windows 2012 R2 ";
            }

            ret += obj.Major + "." + obj.Minor + "." + obj.ServicePackMajor + "." + obj.ServicePackMinor + " " + (obj.Is64bit ? "64-bit" : "32-bit");
            return ret;
        }

        /// <summary>
        /// Picks the largest unit that the size strictly exceeds and formats one decimal with n1,
        /// so group separators follow the current culture. Exactly 1073741824 is not above Gigabyte
        /// and prints as 1,024.0 MB in an English culture, and 1024 or less prints as plain bytes.
        /// The division uses single-precision float.
        /// </summary>
        private static string StorageSize(UInt64 size)
        {
            if (size > Petabyte)
            {
                return $"{((Single)size) / Petabyte:n1} PB";
            }
            if (size > Terabyte)
            {
                return $"{((Single)size) / Terabyte:n1} TB";
            }
            if (size > Gigabyte)
            {
                return $"{((Single)size) / Gigabyte:n1} GB";
            }
            if (size > Megabyte)
            {
                return $"{((Single)size) / Megabyte:n1} MB";
            }
            if (size > Kilobyte)
            {
                return $"{((Single)size) / Kilobyte:n1} KB";
            }
            return $"{size} Bytes";
        }

        /// <summary>
        /// Null gives an empty string; otherwise the result is the standard time zone name.
        /// </summary>
        private static string StringRep(TimezoneInfo obj)
        {
            if (obj == null)
            {
                return "";
            }
            return obj.StandardName;
        }

        private static string StringRep(Processor obj)
        {
            if (obj == null)
            {
                return "";
            }
            return obj.Name;
        }

        /// <summary>
        /// Inserts a space before each capital letter of the enum name, so a value named AbcDef
        /// becomes ' Abc Def', with a leading space.
        /// </summary>
        private static string StringRep(DrainModes obj)
        {
            return Regex.Replace(obj.ToString(), "([A-Z])", " $1");
        }

        /// <summary>
        /// Null gives an empty string. Underscores in the drive type become spaces, and free space
        /// and size go to StorageSize unscaled, as bytes. A type Ab_Cd named X with 2048 free of
        /// 4096 gives 'Ab Cd (X) 2.0 KB free of 4.0 KB - ' followed by the file system.
        /// </summary>
        private static string StringRep(LogicalDrive obj)
        {
            if (obj == null)
            {
                return "";
            }
            return obj.DriveType.ToString().Replace("_", " ") + " (" + obj.Name + ") " + StorageSize(obj.FreeSpace) + " free of " + StorageSize(obj.Size) +
                   " - " + obj.FileSystem;
        }

        /// <summary>
        /// Projects each drive through StringRep. The sequence itself must not be null, because
        /// Select throws on a null source.
        /// </summary>
        static System.Collections.Generic.List<string> CollectionToStringList(
            System.Collections.Generic.IEnumerable<LogicalDrive> list)
        {
            return list.Select(x => StringRep(x)).ToList();
        }

        private static string StringRep(NetworkAdapter obj)
        {
            if (obj == null)
            {
                return "";
            }

            String ipAddr = null;
            if (obj.DHCPEnabled)
            {
                ipAddr = "DHCP";
            }
            else
            {
                ipAddr = "";
                // A null address collection leaves the address text empty.
                if (obj.NetworkAddress != null)
                {
                    foreach (var addr in obj.NetworkAddress)
                    {
                        var bytes = addr.Address.GetAddressBytes();
                        if (ipAddr != "")
                        {
                            ipAddr += ", ";
                        }

                        ipAddr += $"{bytes[0]:d3}.{bytes[1]:d3}.{bytes[2]:d3}.{bytes[3]:d3}";
                    }
                }

                ipAddr += "]";
            }

            return obj.Name + " (" + ipAddr + ")";
        }

        /// <summary>
        /// Same projection for network adapters; a null element becomes an empty string instead of
        /// throwing.
        /// </summary>
        static System.Collections.Generic.List<string> CollectionToStringList(
            System.Collections.Generic.IEnumerable<NetworkAdapter> list)
        {
            return list.Select(x => StringRep(x)).ToList();
        }

        /// <summary>
        /// Same projection for processors, each shown by its name.
        /// </summary>
        static System.Collections.Generic.List<string> CollectionToStringList(
            System.Collections.Generic.IEnumerable<Processor> list)
        {
            return list.Select(x => StringRep(x)).ToList();
        }
        #endregion
    }
}
