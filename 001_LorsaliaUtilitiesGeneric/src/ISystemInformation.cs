/*
 * Defines a settable snapshot of one machine's hardware, operating system, memory, network,
 * session-broker and performance data. It also carries the target host and credentials for remote
 * collection, plus the error reporting an implementation fills in. Update refreshes the snapshot
 * for a SystemInfoItem mask. GetSystemInformation takes a host, credentials, an include mask, an
 * exclude mask and options, and returns another ISystemInformation. Clone and ToXml copy or
 * serialize the snapshot.
 */
using System;
using System.Xml.Linq;
using System.IO;

namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// Interface for System Information.
    /// </summary>
    public interface ISystemInformation
    {
        // Basic
        string ComputerName { get; set; }
        string Domain { get; set; }
        string DNSHostName { get; set; }
        LogicalDrive[] LogicalDrives { get; set; }


        // System
        string Bios { get; set; }


        // Networking
        NetworkAdapter[] Adapters { get; set; }


        // Operating System
        string OSName { get; set; }
        string OSManufacturer { get; set; }
        OperatingSystemVersion OSVersion { get; set; }
        string Locale { get; set; }
        string WindowsDirectory { get; set; }

        // Memory
        ulong FreePhysicalMemory { get; set; }
        ulong TotalPhysicalMemory { get; set; }
        ulong FreeVirtualMemory { get; set; }
        ulong TotalVirtualMemory { get; set; }
        ulong PageFileSize { get; set; }

        // Timezone
        TimezoneInfo Timezone { get; set; }

        // System
        string SystemManufacturer { get; set; }
        string SystemModel { get; set; }
        string SystemType { get; set; }
        uint NumberOfProcessors { get; set; }
        string BiosUuid { get; set; }
        uint NumberOfLogicalProcessors { get; set; }

        // Processor
        Processor[] Processors { get; set; }

        /// <summary>
        /// Tied to the SystemInfoItem.IdlePercent bit, which SystemInfoItem.Default leaves out, so
        /// it is only gathered when that bit is requested.
        /// </summary>
        int IdlePercent { get; set; }

        #region Sesion Broker
        // Sesion Broker
        int NumberRemoteSessions { get; set; }
        uint NumberOfAllowedSessions { get; set; }
        DrainModes SessionBrokerDrainMode { get; set; }
        #endregion

        // Terminal Server
        bool IsTerminalServer { get; set; }

        // Other products installed
        bool IsKerberosSsoInstalled { get; set; }

        #region PERF
        int DiskAvailableTimePercent { get; set; }
        #endregion

        SystemInformation SystemInfo { get; set; }


        #region GENERIC.UTILITIES
        /// <summary>
        /// A SystemInfoItem bit mask, so several items can be combined, for example Basic | Memory
        /// = 0x9.
        /// </summary>
        SystemInfoItem ItemsOfInterest { get; set; }

        /// <summary>
        /// Options are a separate SystemInfoOption mask, whose only bit so far is
        /// IdleViaPerformanceCounter.
        /// </summary>
        SystemInfoOption Options { get; set; }



        #endregion

        #region REMOTE SYSINFO wrapper interface

        string HostName { get; set; }
        string Username { get; set; }
        string Password { get; set; }
        bool IsLocalHost { get; set; }

        int ExtendedError { get; set; }
        TextWriter ErrorStream { get; set; }

        /// <summary>
        /// The mask is nullable, so null is a distinct case from SystemInfoItem.None.
        /// </summary>
        void Update(SystemInfoItem? itemsOfInterest = null);

        /// <summary>
        /// With no arguments, itemsOfInterest is Default (0xFFFFFF2F), exclude is None, options is
        /// None, and update is true.
        /// </summary>
        ISystemInformation GetSystemInformation(
                string hostname = null,
                string username = null,
                string password = null,
                TextWriter errorStream = null,
                SystemInfoItem itemsOfInterest = SystemInfoItem.Default,
                SystemInfoItem exclude = SystemInfoItem.None,
                SystemInfoOption options = SystemInfoOption.None,
                bool update = true);

        ISystemInformation Clone();

        Version OsVersionNumber(bool fullVersion = false);

        XDocument ToXml();

        string GetBiosUuid();

        #endregion



    }

}
