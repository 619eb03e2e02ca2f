using System;
using System.Net;

namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// A snapshot of one host's inventory, filled by the platform ISystemInformation classes and
    /// remoted to the grid, so every part of it is serializable. SystemInformationBaseEx pins the
    /// number of writable members (38).
    /// </summary>
    [Serializable]
    public class SystemInformation
    {
        public string ComputerName { get; set; }
        public string Domain { get; set; }
        public string DNSHostName { get; set; }
        public LogicalDrive[] LogicalDrives { get; set; }
        public string Bios { get; set; }
        public NetworkAdapter[] Adapters { get; set; }
        public string OSName { get; set; }
        public string OSManufacturer { get; set; }
        public OperatingSystemVersion OSVersion { get; set; }
        public string Locale { get; set; }
        public string WindowsDirectory { get; set; }

        /// <summary>
        /// Memory figures are in kilobytes, as WMI reports them.
        /// </summary>
        public ulong FreePhysicalMemory { get; set; }
        public ulong TotalPhysicalMemory { get; set; }
        public ulong FreeVirtualMemory { get; set; }
        public ulong TotalVirtualMemory { get; set; }
        public ulong PageFileSize { get; set; }

        public TimezoneInfo Timezone { get; set; }
        public string SystemManufacturer { get; set; }
        public string SystemModel { get; set; }
        public string SystemType { get; set; }
        public uint NumberOfProcessors { get; set; }
        public string BiosUuid { get; set; }
        public uint NumberOfLogicalProcessors { get; set; }
        public Processor[] Processors { get; set; }
        public int IdlePercent { get; set; }
        public int NumberRemoteSessions { get; set; }
        public uint NumberOfAllowedSessions { get; set; }
        public DrainModes SessionBrokerDrainMode { get; set; }
        public bool IsTerminalServer { get; set; }
        public bool IsKerberosSsoInstalled { get; set; }
        public int DiskAvailableTimePercent { get; set; }

        // Where and how the snapshot was taken.
        public string HostName { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public bool IsLocalHost { get; set; }
        public int ExtendedError { get; set; }
        public SystemInfoItem ItemsOfInterest { get; set; }
        public SystemInfoOption Options { get; set; }

        /// <summary>
        /// An empty snapshot for a host, to be filled by an update.
        /// </summary>
        public static SystemInformation GetSystemInformationForEx(string host, string username, string password, bool isLocalHost)
        {
            return new SystemInformation { HostName = host, Username = username, Password = password, IsLocalHost = isLocalHost };
        }

        /// <summary>
        /// A deep copy.
        /// </summary>
        public SystemInformation Clone()
        {
            return SerializationUtilities.DeserializeObjectFromByteArray<SystemInformation>(SerializationUtilities.SerializeObjectToByteArray(this));
        }
    }

    /// <summary>
    /// Win32_LogicalDisk.DriveType values; an underscore reads as a space.
    /// </summary>
    public enum DriveTypes : uint
    {
        Unknown = 0,
        No_Root_Directory = 1,
        Removable_Disk = 2,
        Local_Disk = 3,
        Network_Drive = 4,
        Compact_Disc = 5,
        RAM_Disk = 6,
    }

    [Serializable]
    public class LogicalDrive
    {
        public DriveTypes DriveType { get; set; }
        public string Name { get; set; }
        public string FileSystem { get; set; }
        public ulong Size { get; set; }
        public ulong FreeSpace { get; set; }
    }

    [Serializable]
    public class IPAddresses
    {
        public IPAddress Address { get; set; }
        public IPAddress Subnet { get; set; }
    }

    [Serializable]
    public class NetworkAdapter
    {
        public string Name { get; set; }
        public bool DHCPEnabled { get; set; }
        public string DatabasePath { get; set; }
        public int InterfaceIndex { get; set; }
        public string MACAddress { get; set; }
        public IPAddresses[] NetworkAddress { get; set; }

        /// <summary>
        /// Win32_NetworkAdapter.AdapterTypeID.
        /// </summary>
        public int AdapterTypeId { get; set; }

        /// <summary>
        /// MSFT_NetAdapter.InterfaceType (IANA ifType), known from Windows 8 on.
        /// </summary>
        public int InterfaceType { get; set; }
    }

    [Serializable]
    public class Processor
    {
        public string Name { get; set; }
        public string Architecture { get; set; }

        /// <summary>
        /// Current clock speed in MHz.
        /// </summary>
        public uint Speed { get; set; }
    }

    [Serializable]
    public class TimezoneInfo
    {
        /// <summary>
        /// Minutes from UTC.
        /// </summary>
        public short MinuteOffset { get; set; }
        public string StandardName { get; set; }
    }

    /// <summary>
    /// Win32_TerminalServiceSetting.SessionBrokerDrainMode values.
    /// </summary>
    public enum DrainModes : uint
    {
        Allow = 0,
        DeniedNewConnectionsUntilRestart = 1,
        DeniedNewConnections = 2,
    }

    /// <summary>
    /// The Windows version as Win32_OperatingSystem reports it.
    /// </summary>
    [Serializable]
    public class OperatingSystemVersion
    {
        public uint Major { get; set; }
        public uint Minor { get; set; }
        public uint Build { get; set; }

        /// <summary>
        /// 1 workstation, 2 domain controller, 3 server.
        /// </summary>
        public uint ProductType { get; set; }
        public ushort ServicePackMajor { get; set; }
        public ushort ServicePackMinor { get; set; }

        /// <summary>
        /// Win32_OperatingSystem.OSType.
        /// </summary>
        public ushort Type { get; set; }
        public string Description { get; set; }
        public bool Is64bit { get; set; }

        public Version Version => new Version((int)Major, (int)Minor, (int)Build);
    }
}
