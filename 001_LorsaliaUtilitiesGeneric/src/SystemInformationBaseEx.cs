using System;
using System.DirectoryServices.AccountManagement;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using System.Xml.Linq;
using Lorsalia.Utilities.Generic.SystemInformationEx;
using Microsoft.Win32;

namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// Base for the platform implementations. Every ISystemInformation property below reads and
    /// writes through SystemInfo, so SystemInfo must be non-null before any of them is touched, or
    /// the access throws NullReferenceException.
    /// </summary>
    internal abstract class SystemInformationBaseEx : ISystemInformation
    {
        /// <summary>
        /// False when wrapping an existing SystemInformation, true when built from a host and
        /// credentials.
        /// </summary>
        protected bool m_Updatable; 
        protected static Version s_VersionFull;
        protected static Version s_VersionShort;

        // ISystemInformation
        public string ComputerName { get => SystemInfo.ComputerName; set => SystemInfo.ComputerName = value; }
        public string Domain { get => SystemInfo.Domain; set => SystemInfo.Domain = value; }
        public string DNSHostName { get => SystemInfo.DNSHostName; set => SystemInfo.DNSHostName = value; }
        public LogicalDrive[] LogicalDrives { get => SystemInfo.LogicalDrives; set => SystemInfo.LogicalDrives = value; }
        public string Bios { get => SystemInfo.Bios; set => SystemInfo.Bios = value; }
        public NetworkAdapter[] Adapters { get => SystemInfo.Adapters; set => SystemInfo.Adapters = value; }
        public string OSName { get => SystemInfo.OSName; set => SystemInfo.OSName = value; }
        public string OSManufacturer { get => SystemInfo.OSManufacturer; set => SystemInfo.OSManufacturer = value; }
        public OperatingSystemVersion OSVersion { get => SystemInfo.OSVersion; set => SystemInfo.OSVersion = value; }
        public string Locale { get => SystemInfo.Locale; set => SystemInfo.Locale = value; }
        public string WindowsDirectory { get => SystemInfo.WindowsDirectory; set => SystemInfo.WindowsDirectory = value; }
        public ulong FreePhysicalMemory { get => SystemInfo.FreePhysicalMemory; set => SystemInfo.FreePhysicalMemory = value; }
        public ulong TotalPhysicalMemory { get => SystemInfo.TotalPhysicalMemory; set => SystemInfo.TotalPhysicalMemory = value; }
        public ulong FreeVirtualMemory { get => SystemInfo.FreeVirtualMemory; set => SystemInfo.FreeVirtualMemory = value; }
        public ulong TotalVirtualMemory { get => SystemInfo.TotalVirtualMemory; set => SystemInfo.TotalVirtualMemory = value; }
        public ulong PageFileSize { get => SystemInfo.PageFileSize; set => SystemInfo.PageFileSize = value; }
        public TimezoneInfo Timezone { get => SystemInfo.Timezone; set => SystemInfo.Timezone = value; }
        public string SystemManufacturer { get => SystemInfo.SystemManufacturer; set => SystemInfo.SystemManufacturer = value; }
        public string SystemModel { get => SystemInfo.SystemModel; set => SystemInfo.SystemModel = value; }
        public string SystemType { get => SystemInfo.SystemType; set => SystemInfo.SystemType = value; }
        public uint NumberOfProcessors { get => SystemInfo.NumberOfProcessors; set => SystemInfo.NumberOfProcessors = value; }
        public string BiosUuid { get => SystemInfo.BiosUuid; set => SystemInfo.BiosUuid = value; }
        public uint NumberOfLogicalProcessors { get => SystemInfo.NumberOfLogicalProcessors; set => SystemInfo.NumberOfLogicalProcessors = value; }
        public Processor[] Processors { get => SystemInfo.Processors; set => SystemInfo.Processors = value; }
        public int IdlePercent { get => SystemInfo.IdlePercent; set => SystemInfo.IdlePercent = value; }
        public int NumberRemoteSessions { get => SystemInfo.NumberRemoteSessions; set => SystemInfo.NumberRemoteSessions = value; }
        public uint NumberOfAllowedSessions { get => SystemInfo.NumberOfAllowedSessions; set => SystemInfo.NumberOfAllowedSessions = value; }
        public DrainModes SessionBrokerDrainMode { get => SystemInfo.SessionBrokerDrainMode; set => SystemInfo.SessionBrokerDrainMode = value; }
        public bool IsTerminalServer { get => SystemInfo.IsTerminalServer; set => SystemInfo.IsTerminalServer = value; }
        public bool IsKerberosSsoInstalled { get => SystemInfo.IsKerberosSsoInstalled; set => SystemInfo.IsKerberosSsoInstalled = value; }
        public int DiskAvailableTimePercent { get => SystemInfo.DiskAvailableTimePercent; set => SystemInfo.DiskAvailableTimePercent = value; }

        /// <summary>
        /// Backing store for all forwarded properties; ItemsOfInterest, Options, IsLocalHost,
        /// ExtendedError and ErrorStream are the only state kept on this object itself.
        /// </summary>
        public SystemInformation SystemInfo { get; set; }
        public SystemInfoItem ItemsOfInterest { get; set; }
        public SystemInfoOption Options { get; set; }
        public string HostName { get => SystemInfo.HostName; set => SystemInfo.HostName = value; }
        public string Username { get => SystemInfo.Username; set => SystemInfo.Username = value; }
        /// <summary>
        /// Credentials live on SystemInfo, not here, so whatever holds that SystemInfo also holds
        /// the password.
        /// </summary>
        public string Password { get => SystemInfo.Password; set => SystemInfo.Password = value; }
        public bool IsLocalHost { get; set; }
        public int ExtendedError { get; set; }
        public TextWriter ErrorStream { get; set; }

        static bool AssertFieldCount()
        {
            // Pins the number of writable SystemInformation members. Adding or removing one trips
            // this, as a prompt to update the forwarding properties above and ToXml together.
            DebuggingNoTranslate.AlwaysAssert(typeof(SystemInformation).GetNumberOfWritablePropertiesAndMembers() == 38, "Number of system info fields has changed");
            return true;
        }
        /// <summary>
        /// Assigning from AssertFieldCount makes the check run once, when the type is first
        /// initialised; the stored value is always true.
        /// </summary>
        protected static bool s_FieldCountOk = AssertFieldCount();

        /// <summary>
        /// Only Windows is implemented; on Linux this throws NotImplementedException. A null
        /// snapshot is passed on as is.
        /// </summary>
        internal static ISystemInformation GetInstance(SystemInformation systemInformation = null)
        {
            if (OperatingSystemVersionExtensions.IsLinux())
                throw new NotImplementedException();
            return new SystemInformationWindowsEx(systemInformation);
        }

        /// <summary>
        /// Wraps an existing snapshot without querying anything.
        /// </summary>
        protected SystemInformationBaseEx(SystemInformation sys)
        {
            SystemInfo = sys;
            this.m_Updatable = false;
        }
        
        /// <summary>
        /// Queries a host. A null or empty host, or one recognised as local, is replaced by
        /// "localhost" and marks IsLocalHost; otherwise IsLocalHost keeps its default of false.
        /// </summary>
        protected SystemInformationBaseEx(
            string host,
            string username,
            string password,
            TextWriter errstrm,
            SystemInfoItem itemsOfInterest,
            SystemInfoOption options,
            bool update)
        {
            using (Timed.Block("SystemInformationEx.constructor"))
            {
                if (string.IsNullOrEmpty(host) || NetworkUtilities2.IsLocalHost(host, true))
                {
                    host = "localhost";
                    IsLocalHost = true;
                }
                // Must be assigned before Update runs, since Update works through SystemInfo.
                SystemInfo = SystemInformation.GetSystemInformationForEx(host, username, password, false);
                this.m_Updatable = true;
                ItemsOfInterest= itemsOfInterest;
                Options= options;
                ErrorStream = errstrm;
                // Runs last so ItemsOfInterest, Options and ErrorStream are already set when the
                // query starts.
                if (update)
                    this.Update();
            }
        }

        public abstract ISystemInformation GetSystemInformation(
                                                                string hostname = null,
                                                                string username = null,
                                                                string password = null,
                                                                TextWriter errorStream = null,
                                                                SystemInfoItem itemsOfInterest = SystemInfoItem.Default,
                                                                SystemInfoItem exclude = SystemInfoItem.None,
                                                                SystemInfoOption options = SystemInfoOption.None,
                                                                bool update = true);

        public abstract ISystemInformation Clone(); 

        public abstract void Update(SystemInfoItem? itemsOfInterest = null);

        public abstract Version OsVersionNumber(bool fullVersion);

        public abstract string GetBiosUuid();

        /// <summary>
        /// Element names and casing are the export format; renaming or reordering changes what
        /// readers of the document find. LogicalDrives, Adapters and Processors must be non-null,
        /// because the LINQ queries throw ArgumentNullException on a null source. Null adapters and
        /// null network addresses are skipped. A null OSVersion or Timezone yields empty child
        /// elements rather than an exception.
        /// </summary>
        public XDocument ToXml()
        {
            return new XDocument(
                new XElement("SystemInformation",
                             new XElement("ComputerName", ComputerName),
                             new XElement("DNSHostName", DNSHostName),
                             new XElement("Domain", Domain),
                             new XElement("IdlePercent", IdlePercent),
                             new XElement("LogicalDrives",
                                          (from d in LogicalDrives
                                           select new XElement("LogicalDrive",
                                                               new XElement("DriveType", d.DriveType),
                                                               new XElement("FileSystem", d.FileSystem),
                                                               new XElement("FreeSpace", d.FreeSpace),
                                                               new XElement("Name", d.Name),
                                                               new XElement("Size", d.Size))
                                          )
                                 ),
                             new XElement("Bios", Bios),
                             new XElement("Adapters",
                                          (from ada in Adapters
                                           where ada != null
                                           select new XElement("Adapter",
                                                               new XElement("DHCPEnabled", ada.DHCPEnabled),
                                                               new XElement("Name", ada.Name),
                                                               new XElement("databasePath", ada.DatabasePath),
                                                               new XElement("InterfaceType", ada.InterfaceType),
                                                               new XElement("MACAddress", ada.MACAddress),
                                                               new XElement("DhcpEnabled", ada.DHCPEnabled),
                                                               new XElement("InterfaceIndex", ada.InterfaceIndex),
                                                               new XElement("NetworkAddress",
                                                                            from na in ada.NetworkAddress.Where(na => na != null)
                                                                            select new XElement("IPAddress", 
                                                                                new XElement("Address", na.Address), 
                                                                                new XElement("Subnet", na.Subnet)))
                                                              )
                                          )
                                 ),
                             new XElement("OSName", OSName),
                             new XElement("OSManufacturer", OSManufacturer),
                             new XElement("OSVersion",
                                          new XElement("Build", OSVersion?.Build),
                                          new XElement("Description", OSVersion?.Description),
                                          new XElement("Major", OSVersion?.Major),
                                          new XElement("Minor", OSVersion?.Minor),
                                          new XElement("ServicePackMajor", OSVersion?.ServicePackMajor),
                                          new XElement("ServicePackMinor", OSVersion?.ServicePackMinor),
                                          new XElement("ProductType", OSVersion?.ProductType)
                                         ),
                             new XElement("Bios",
                                          new XElement("Uuid", BiosUuid)
                                         ),
                            new XElement("TerminalServices",
                                         new XElement("ProductType", OSVersion?.ProductType),
              	                           new XElement("IsTerminalServer", IsTerminalServer),
              	                           new XElement("NumberOfAllowedSessions", NumberOfAllowedSessions),
              	                           new XElement("SessionBrokerDrainMode", SessionBrokerDrainMode),
              	                           new XElement("NumberRemoteSessions", NumberRemoteSessions)
                                         ),
                             new XElement("Locale", Locale),
                             new XElement("WindowsDirectory", WindowsDirectory),
                             new XElement("FreePhysicalMemory", FreePhysicalMemory),
                             new XElement("TotalPhysicalMemory", TotalPhysicalMemory),
                             new XElement("FreeVirtualMemory", FreeVirtualMemory),
                             new XElement("TotalVirtualMemory", TotalVirtualMemory),
                             new XElement("IsKerberosSsoInstalled", IsKerberosSsoInstalled),
                             new XElement("PageFileSize", PageFileSize),
                             new XElement("Timezone",                                          
                                          new XElement("StandardName", Timezone?.StandardName),
                                          new XElement("MinuteOffset", Timezone?.MinuteOffset)
                                         ),
                             new XElement("SystemManufacturer", SystemManufacturer),
                             new XElement("SystemModel", SystemModel),
                             new XElement("SystemType", SystemType),
                             new XElement("NumberOfProcessors", NumberOfProcessors),
                             new XElement("NumberOfLogicalProcessors", NumberOfLogicalProcessors),
                             new XElement("Processors",
                                          from p in Processors
                                          select new XElement("Processor",
                                                              new XElement("Architecture", p.Architecture),
                                                              new XElement("Name", p.Name),
                                                              new XElement("Speed", p.Speed)
                                                             )),
                             new XElement("DiskAvailableTimePercent", DiskAvailableTimePercent)
                           )
                );
        }

        /// <summary>
        /// The base version always throws; platform classes that need an idle percentage must
        /// override it.
        /// </summary>
        public virtual int ComputeIdlePercent(ManagementObjectSearcher searcher)
        {
            throw new NotImplementedException("Should be called in a derived class");
        }
    }
}
