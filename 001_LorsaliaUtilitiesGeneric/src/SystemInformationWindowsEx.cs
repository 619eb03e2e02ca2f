/*
 * Collects Windows system details for a local or remote host, mostly from WMI, plus the registry
 * and an optional processor performance counter. GetSystemInformation builds an instance for a set
 * of item flags, and Update then fills each requested group of properties. Update creates the WMI
 * scope lazily and passes it to each group. A caller-supplied error stream and the ExtendedError
 * code carry connection failures out. The processor counter is created at most once per instance
 * under a lock. It is reused on later updates, and after a creation timeout the instance stops
 * trying and uses WMI instead.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Net;
using System.Text.RegularExpressions;

namespace Lorsalia.Utilities.Generic
{
    class SystemInformationWindowsEx : SystemInformationBaseEx
    {
        /// <summary>
        /// Removes the excluded flags from the requested ones before building the instance. For
        /// example, asking for Basic|Memory while excluding Memory leaves only Basic to be gathered
        /// on each Update.
        /// </summary>
        public override ISystemInformation GetSystemInformation(string hostname = null, string username = null, string password = null, TextWriter errorStream = null, SystemInfoItem itemsOfInterest = SystemInfoItem.Default, SystemInfoItem exclude = SystemInfoItem.None, SystemInfoOption options = SystemInfoOption.None, bool update = true)
        {
            SystemInfoItem items = itemsOfInterest & (~exclude);
            return new SystemInformationWindowsEx(hostname, username,
                password, errorStream,
                items,
                options,
                update);
        }
        /// <summary>
        /// Set by GetProcessorTimeCounter and reused by each later UpdateIdlePercent. While it is
        /// null, idle time is read through WMI instead.
        /// </summary>
        protected PerformanceCounter m_CpuCounter;
        /// <summary>
        /// Set only when counter creation times out. After that, GetProcessorTimeCounter never
        /// tries again for this instance.
        /// </summary>
        protected bool m_PerformanceCounterFailed = false;

        public SystemInformationWindowsEx(SystemInformation sys) : base(sys) { }

        /// <summary>
        /// Copies the gathered data and the updatable flag. The performance counter state is not
        /// carried over, so the clone creates its own counter on first use if the option asks for
        /// one.
        /// </summary>
        public override ISystemInformation Clone()
        {
            var ret = new SystemInformationWindowsEx(SystemInfo.Clone());
            ret.m_Updatable = m_Updatable;
            return ret;
        }


        /// <summary>
        /// Used by GetSystemInformation after it has combined the include and exclude flags;
        /// everything is passed straight to the base constructor.
        /// </summary>
        private SystemInformationWindowsEx(string host, string username, string password, TextWriter errstrm,
            SystemInfoItem itemsOfInterest, SystemInfoOption options, bool update)
            : base(host, username, password, errstrm, itemsOfInterest, options, update)
        {
        }

        /// <summary>
        /// Refreshes only the groups whose flags are set, using the passed flags or, when null, the
        /// instance's ItemsOfInterest. The order matters: UpdateBasic fills OSVersion, which
        /// UpdateNetwork reads to decide on the Windows 8 adapter query. If no exception escapes,
        /// ExtendedError ends at 0, even if the connection callback set a code earlier in this
        /// pass.
        /// </summary>
        public override void Update(SystemInfoItem? itemsOfInterest = null)
        {
            using (Timed.Block("SystemInformationEx.UpdateAllData"))
            {
                AssertUpdatable();
                SystemInfoItem items = itemsOfInterest ?? ItemsOfInterest;
                // Lazy so that no WMI connection is opened unless some requested group needs it.
                // The connection is made once and then shared by every group in this pass.
                Lazy<ManagementScope> scope = new Lazy<ManagementScope>(() =>
                {
                    return ConnectToManagementScope(@"\\{0}\root\cimv2");
                });

                if (items.HasFlag(SystemInfoItem.Basic)) UpdateBasic(scope.Value);
                if (items.HasFlag(SystemInfoItem.Network)) UpdateNetwork(scope.Value);
                if (items.HasFlag(SystemInfoItem.Drives)) UpdateDrives(scope.Value);
                if (items.HasFlag(SystemInfoItem.Memory)) UpdateMemory(scope.Value);

                if (items.HasFlag(SystemInfoItem.IdlePercent))
                {
                    // Receives the Lazy itself rather than its value, so the performance counter
                    // path never opens a WMI connection.
                    UpdateIdlePercent(scope);
                }
                else
                {
                    // When idle time is not requested, the machine is reported as fully idle.
                    IdlePercent = 100;
                }

                if (items.HasFlag(SystemInfoItem.DiskAvailableTimePercent)) UpdateDiskAvailable(scope.Value);

                if (items.HasFlag(SystemInfoItem.RemoteSessionCount)) UpdateRemoteSessionCount(scope.Value);
                if (items.HasFlag(SystemInfoItem.DrainMode)) UpdateDrainMode(scope.Value);

                ExtendedError = 0;
            }
        }


        private void AssertUpdatable()
        {
            // Fails whenever the instance was not built as updatable.
            DebuggingNoTranslate.AlwaysAssert(m_Updatable, "Not updatable");
        }

        /// <summary>
        /// Counts the writable properties and fields of SystemInformation and asserts the count is
        /// 38. It returns true when the assert does not stop execution.
        /// </summary>
        static bool AssertFieldCount()
        {
            const int EXPECTED_FIELD_COUNT = 38;
            int fieldCount = ReflectionUtilities
                .GetNumberOfWritablePropertiesAndMembers(typeof(SystemInformation));
            DebuggingNoTranslate.AlwaysAssert(fieldCount == EXPECTED_FIELD_COUNT,
                "Number of system info fields has changed");
            return true;
        }

        private void LogError(string message)
        {
            // Without an error stream the message is dropped. Messages are written without a line
            // break, so consecutive ones run together.
            if (ErrorStream != null)
            {
                ErrorStream.Write(message);
            }
        }

        /// <summary>
        /// The path carries a {0} slot and is handed to WmiUtils with HostName and the credentials.
        /// Failures are reported through the callback, which logs the message and stores its code
        /// in ExtendedError.
        /// </summary>
        private ManagementScope ConnectToManagementScope(string path)
        {

            using (Timed.Block("SystemInformationEx.ConnectToManagementScope"))
            {
                return WmiUtils.ConnectToManagementScope(path,
                      HostName, Username, Password,
                      (string msg, int code) =>
                      {
                          LogError(msg);
                          ExtendedError = code;
                      });
            }

        }

        /// <summary>
        /// Runs the action against a registry root key for this host. Locally only LocalMachine is
        /// supported and any other hive throws NotImplementedException. The shared local root is
        /// not disposed, while a remote base key is opened per call and disposed after the action.
        /// Errors from opening a remote key propagate, and both callers wrap this in catch-all
        /// blocks.
        /// </summary>
        private void WithRegistryKey(RegistryHive hive, Action<RegistryKey> action)
        {
            if (IsLocalHost)
            {
                RegistryKey reg;
                if (hive == RegistryHive.LocalMachine)
                {
                    reg = Registry.LocalMachine;
                }
                else throw new NotImplementedException();

                action(reg);
            }
            else
            {
                using (RegistryKey reg = RegistryKey.OpenRemoteBaseKey(hive, HostName))
                {
                    action(reg);
                }
            }

        }

        /// <summary>
        /// Fills identity, OS, timezone, hardware, processor and terminal server session limits.
        /// Later steps rely on earlier ones: the session limit logic reads OSVersion.ProductType
        /// and OSVersion.Major set from Win32_OperatingSystem.
        /// </summary>
        private void UpdateBasic(ManagementScope scope)
        {

            using (Timed.Block("SystemInformationEx.UpdateBasic"))
            {

                using (var bios = new ManagementClass(scope, new ManagementPath("Win32_BIOS"), null))
                {
                    // If several BIOS instances are returned, the last one's Version wins.
                    WmiUtils.WithManagementCollection(bios, delegate (ManagementObject mo)
                    {
                        Bios = (string)mo["Version"];
                    });
                }
                using (var os = new ManagementClass(scope, new ManagementPath("Win32_OperatingSystem"), null))
                {
                    // https://msdn.microsoft.com/en-us/library/aa394239(v=vs.85).aspx
                    // According to WMI teams at Microsoft, the Version of an operating system should be
                    // parsed out of the Version field rather than any of the other fields.

                    WmiUtils.WithManagementCollection(os, delegate (ManagementObject mo)
                    {
                        ComputerName = (string)mo["CSName"];
                        this.OSVersion = new OperatingSystemVersion();
                        // Parsing throws if BuildNumber is absent or not numeric, which ends
                        // UpdateBasic.
                        this.OSVersion.Build = UInt32.Parse((string)mo["BuildNumber"]);
                        OSVersion.Description = String.Format("{0} {1} Build {2}", mo["Version"], mo["CSDVersion"], mo["BuildNumber"]);
                        OSVersion.ServicePackMajor = (ushort)mo["ServicePackMajorVersion"];
                        OSVersion.ServicePackMinor = (ushort)mo["ServicePackMinorVersion"];
                        OSVersion.Type = (ushort)mo["OSType"];
                        // For a Version of "6.1.7601", Major becomes 6 and Minor 1; the build
                        // comes from BuildNumber above.
                        string[] osVersion = ((string)mo["Version"]).Split(".".ToCharArray());
                        OSVersion.Major = UInt32.Parse(osVersion[0]);
                        OSVersion.Minor = UInt32.Parse(osVersion[1]);
                        OSVersion.ProductType = (uint)mo["ProductType"];

                        try
                        {
                            // The cast or StartsWith throws when the property is missing, and the
                            // catch then reports 32-bit.
                            OSVersion.Is64bit = ((string)mo["OSArchitecture"]).StartsWith("64");
                        }
                        catch (Exception)
                        {
                            // Does not exist on Win7
                            OSVersion.Is64bit = false;
                        }

                        // Only the text before the first '|' is kept, and it is not trimmed, so
                        // the trailing space in the sample values stays in OSName.
                        OSName = ((string)mo["Name"]).Split("|".ToCharArray())[0];

                        /* mo["Name"]
                        for win7:
                        Microsoft Windows 7 Professional |C:\Windows|\Device\Harddisk0\Partition2

                        for XP:
                        Microsoft Windows XP Professional |C:\WINDOWS|\Device\Harddisk0\Partition1
                        */

                        //some thing for XP and Win7: 
                        OSManufacturer = (string)mo["Manufacturer"];
                        Locale = (string)mo["Locale"];
                        WindowsDirectory = (string)mo["WindowsDirectory"];

                        this.Timezone = new TimezoneInfo();
                        // CurrentTimeZone is the offset from UTC in minutes as WMI reports it.
                        this.Timezone.MinuteOffset = (short)mo["CurrentTimeZone"];

                        ObjectQuery objQuery = new ObjectQuery("select Caption from Win32_TimeZone");
                        using (var searcher = new ManagementObjectSearcher(scope, objQuery))
                        {
                            // "unknown" stays only when the query returns no rows; otherwise the
                            // last row's Caption wins.
                            this.Timezone.StandardName = "unknown";
                            WmiUtils.WithManagementCollection(searcher, delegate (ManagementObject obj)
                            {
                                Timezone.StandardName = (string)obj["Caption"];
                            });
                        }
                    });
                }
                using (var computerSystem = new ManagementClass(scope, new ManagementPath("Win32_ComputerSystem"), null))
                {
                    WmiUtils.WithManagementCollection(computerSystem, delegate (ManagementObject mo)
                    {
                        SystemManufacturer = (string)mo["Manufacturer"];
                        SystemModel = (string)mo["Model"];
                        SystemType = (string)mo["SystemType"];
                        Domain = (string)mo["Domain"];
                        DNSHostName = (string)mo["DNSHostName"];
                        NumberOfProcessors = (uint)mo["NumberOfProcessors"];
                        // The cast throws when NumberOfLogicalProcessors is missing, and the count
                        // is then stored as 0.
                        try
                        {
                            NumberOfLogicalProcessors = (uint)mo["NumberOfLogicalProcessors"];
                        } catch { NumberOfLogicalProcessors = 0; }
                    });
                }
                // Uses the host's scope through WmiUtils, unlike the GetBiosUuid override below,
                // which always queries the local machine.
                BiosUuid = WmiUtils.GetBiosUuid(scope);

                // Each Win32_Processor row becomes one Processor with a trimmed name, the numeric
                // Architecture code as text, and CurrentClockSpeed as its speed.
                using (var processorQuery = new ManagementObjectSearcher(scope, new ObjectQuery("Select Name, CurrentClockSpeed, Architecture from Win32_Processor")))
                {
                    List<Processor> procs = new List<Processor>();
                    using (var msc = processorQuery.Get())
                    {
                        WmiUtils.WithManagementCollection(processorQuery, delegate (ManagementObject mo)
                        {
                            Processor proc = new Processor();
                            proc.Name = ((string)mo["Name"]).Trim();
                            proc.Architecture = ((ushort)mo["Architecture"]).ToString();
                            proc.Speed = (uint)mo["CurrentClockSpeed"];
                            procs.Add(proc);
                        });
                    }
                    Processors = procs.ToArray();
                }

                //for support with windows 2022, windows does not default disable it when you enable the group policy, but there is bug in windows 2022 that when you add the policy you do not get multi session 
                int maxRemoteConnections = Int32.MaxValue;
                // The presence of this credential provider key under LocalMachine sets
                // IsKerberosSsoInstalled; nothing is read from it.
                string kerberosSsoPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Authentication\Credential Providers\{2A325731-3407-45D6-8654-012C1AAF20E4}";
                // Any registry failure, such as an unreachable remote registry, is swallowed. The
                // cap then stays at Int32.MaxValue and IsKerberosSsoInstalled keeps its previous
                // value.
                try
                {
                    WithRegistryKey(RegistryHive.LocalMachine, delegate (RegistryKey tsPolicies)
                    {
                        using (RegistryKey rk = tsPolicies.OpenSubKey(@"SOFTWARE\Policies\Microsoft\Windows NT\Terminal Services", false))
                        {
                            object val = rk?.GetValue("MaxInstanceCount");
                            if (val != null)
                            {
                                // MaxInstanceCount is expected as a DWORD; a value of another type
                                // throws and is swallowed by the catch below.
                                maxRemoteConnections = (int)val;
                            }
                        }
                        using (RegistryKey kerberosSso = tsPolicies.OpenSubKey(kerberosSsoPath))
                        {
                            IsKerberosSsoInstalled = kerberosSso != null;
                        }
                    });

                }
                catch { }



                // ProductType 1 is a workstation, allowed at most one session. With no policy this
                // gives Min(1, 2147483647) = 1, and a policy of 0 gives 0.
                if (OSVersion.ProductType == 1)
                {
                    //workstation (xp, win7)
                    NumberOfAllowedSessions = Math.Min(1, (uint)maxRemoteConnections);
                    IsTerminalServer = false;
                }
                else
                {
                    ManagementScope whatToUse = scope;
                    // From major version 6 the terminal service settings are read from the
                    // TerminalServices namespace; older systems use the cimv2 scope already open.
                    if (OSVersion.Major >= 6)
                    {
                        whatToUse = ConnectToManagementScope(@"\\{0}\root\cimv2\TerminalServices");
                    }
                    // If the TerminalServices connection yields null, the host is treated as
                    // allowing Min(2, cap) sessions and not being a terminal server.
                    if (whatToUse != null)
                    {
                        //Note that this is all a bit new to me but my understanding is that terminal services only caches values 
                        //so I don't need to worry about relearning them.
                        using (var settings = new ManagementClass(whatToUse, new ManagementPath("Win32_TerminalServiceSetting"), null))
                        {

                            WmiUtils.WithManagementCollection(settings, delegate (ManagementObject mo)
                            {
                                try
                                {
                                    // A missing or wrongly typed LimitedUserSessions gives 0.
                                    // Worked cases: LimitedUserSessions 0 with a policy of 5 gives
                                    // Min(0, 5) = 0, and the step below turns it into
                                    // Min(int.MaxValue, 5) = 5. With no policy the result is
                                    // 2147483647.
                                    NumberOfAllowedSessions = Math.Min((uint)mo["LimitedUserSessions"], (uint)maxRemoteConnections);
                                }
                                catch (Exception)
                                {
                                    NumberOfAllowedSessions = 0;
                                }

                                // Zero is taken as no limit from terminal services, so only the
                                // registry cap applies.
                                if (NumberOfAllowedSessions == 0)
                                {
                                    NumberOfAllowedSessions = Math.Min(int.MaxValue, (uint)maxRemoteConnections);
                                }
                                // Throws if AllowTSConnections is missing, since only the
                                // LimitedUserSessions read is guarded.
                                IsTerminalServer = ((uint)mo["AllowTSConnections"]) != 0;
                            });
                        }
                    }
                    else
                    {
                        NumberOfAllowedSessions = Math.Min(2, (uint)maxRemoteConnections);
                        IsTerminalServer = false;
                    }
                }


                // Both were set from Win32_ComputerSystem above; a null value trips these asserts.
                Debugging.AlwaysAssert(UtilityError.CouldNotFindDomain, Domain != null);
                Debugging.AlwaysAssert(UtilityError.CouldNotFindDNSHostName, DNSHostName != null);
            }
        }

        /// <summary>
        /// The scope argument is ignored; the count comes from WtsUtils for HostName and includes
        /// system sessions.
        /// </summary>
        private void UpdateRemoteSessionCount(ManagementScope scope)
        {
            using (Timed.Block("SystemInformationEx.UpdateRemoteSessionCount"))
            {
                NumberRemoteSessions = WtsUtils.GetSessionCount(
                    HostName,
                    includeSystemSessions: true,
                    infoStream: null);
            }
        }

        /// <summary>
        /// Reads the drain state in two stages. A WinStationsDisabled value of "1" in the Winlogon
        /// key means new connections are denied, and WMI is then skipped. Otherwise the
        /// SessionBrokerDrainMode value from Win32_TerminalServiceSetting is used when present, and
        /// Allow remains when neither source gives anything.
        /// </summary>
        private void UpdateDrainMode(ManagementScope scope)
        {
            using (Timed.Block("SystemInformationEx.UpdateDrainMode"))
            {
                DrainModes sessionBrokerDrainMode = DrainModes.Allow;
                try
                {
                    WithRegistryKey(RegistryHive.LocalMachine, remoteLocalMachine =>
                    {
                        using (RegistryKey rky =
                            remoteLocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Winlogon", false))
                        {
                            // If the Winlogon key cannot be opened, rky is null and the resulting
                            // exception is swallowed below, leaving Allow.
                            string valStr = (string)rky.GetValue("WinStationsDisabled");
                            if (valStr != null && valStr.Equals("1"))
                            {
                                sessionBrokerDrainMode = DrainModes.DeniedNewConnections;
                            }
                        }
                    });
                }
                catch { }

                try
                {
                    if (sessionBrokerDrainMode != DrainModes.DeniedNewConnections)
                    {
                        var tpath = ConnectToManagementScope(@"\\{0}\root\cimv2\TerminalServices");
                        using (var tempCls = new ManagementClass(tpath, new ManagementPath("Win32_TerminalServiceSetting"), null))
                        {
                            WmiUtils.WithManagementCollection(tempCls, delegate (ManagementObject mo)
                            {
                                if (mo["SessionBrokerDrainMode"] != null)
                                {
                                    // The WMI number is cast directly to DrainModes, so it must
                                    // line up with that enum's values.
                                    sessionBrokerDrainMode = (DrainModes)((uint)mo["SessionBrokerDrainMode"]);
                                }
                            });
                        }
                    }
                 }
                catch (Exception ex)
                {
                    LogError("Draining mode: " + ex.Message);//this is valid for win server 2008.
                    // A failed drain mode read is only logged. The error code is cleared so it
                    // does not count as a failure of this update.
                    this.ExtendedError = 0;
                }
                // Assigned once at the end, so a failure midway still leaves a definite value
                // rather than a partial one.
                SessionBrokerDrainMode = sessionBrokerDrainMode;
            }
        }

        /// <summary>
        /// Only the _Total row is used. If no such row exists, DiskAvailableTimePercent keeps its
        /// previous value.
        /// </summary>
        private void UpdateDiskAvailable(ManagementScope scope)
        {
            using (Timed.Block("SystemInformationEx.UpdateDiskAvailable"))
            {
                using (var diskPerf = new ManagementClass(scope, new ManagementPath("Win32_PerfFormattedData_PerfDisk_PhysicalDisk"), null))
                {

                    WmiUtils.WithManagementCollection(diskPerf, delegate (ManagementObject mo)
                    {
                        if ((string)mo["Name"] == "_Total")
                        {

                            UInt64 ret = (UInt64)mo["PercentIdleTime"];
                            // PercentIdleTime arrives as UInt64 and is narrowed to int.
                            DiskAvailableTimePercent = (int)ret;
                        }
                    });
                }
            }
        }

        /// <summary>
        /// True once a processor time counter was created, meaning idle time is read from it
        /// instead of WMI.
        /// </summary>
        public bool UsedPerformanceCounter
        {
            get
            {
                return this.m_CpuCounter != null;
            }
        }

        /// <summary>
        /// Builds a "% Processor Time" counter for all processors: a read-only counter locally, or
        /// one bound to the host name remotely. The first NextValue primes the rate counter, so the
        /// next read returns a real figure instead of 0. On any failure the message goes to debug
        /// output, a partly built counter is disposed, and null is returned.
        /// </summary>
        protected static PerformanceCounter CreatePerformanceCounterForHost(bool isLocalHost, string host)
        {
            using (Timed.Block("SystemInformationEx.CreateProcessorTimeCounter"))
            {
                PerformanceCounter ret = null;
                try
                {
                    if (isLocalHost)
                    {
                        ret = new PerformanceCounter("Processor", "% Processor Time", "_Total", true);
                    }
                    else
                    {
                        ret = new PerformanceCounter("Processor", "% Processor Time", "_Total", host);
                    }

                    ret.NextValue();
                    return ret;
                }
                catch (Exception ex)
                {
                    DebuggingNoTranslate.OutputDebugString("UpdateIdlePercent unable to use performance counter on "
                        + host + ": " + ex.Message);

                    if (ret != null) ret.Dispose();

                    return null;
                }
            }
        }

        /// <summary>
        /// Creation runs on a background thread so that an unresponsive remote host cannot block
        /// longer than 30 seconds. The lock keeps concurrent updates from creating two counters. If
        /// the thread finishes but returns null, the failed flag stays false, so creation is
        /// attempted again on the next call.
        /// </summary>
        private PerformanceCounter GetProcessorTimeCounter()
        {
            lock (this)
            {
                if (Options.HasFlag(SystemInfoOption.IdleViaPerformanceCounter)
                    && m_CpuCounter == null
                    && !m_PerformanceCounterFailed)
                {
                    PerformanceCounter tempCounter = null;
                    var thread = ThreadUtilities.StartOnBackgroundThread(() =>
                    {
                        tempCounter = CreatePerformanceCounterForHost(IsLocalHost, HostName);
                    }, "GetPerformanceCounter");

                    if (!thread.Join(TimeSpan.FromSeconds(30)))
                    {
                        DebuggingNoTranslate.OutputDebugString(
                            "UpdateIdlePercent get perf counter thread did not finish");

                        try
                        {
                            // Thread.Abort throws PlatformNotSupportedException on .NET Core and
                            // later, so there the thread is left running and only the flag
                            // changes.
                            thread.Abort();
                        }
                        catch (PlatformNotSupportedException) { }

                        m_PerformanceCounterFailed = true;
                    }
                    else
                    {
                        m_CpuCounter = tempCounter;
                    }
                }

                return m_CpuCounter;
            }
        }

        /// <summary>
        /// Prefers the performance counter. For example, a reading of 23.7 gives (int)(100 - 23.7)
        /// = 76, since the cast truncates. Without a counter it falls back to WMI processor data,
        /// and only then forces the lazy scope open.
        /// </summary>
        private void UpdateIdlePercent(Lazy<ManagementScope> scope)
        {
            var perfcounter = GetProcessorTimeCounter();
            if (perfcounter != null)
            {
                using (Timed.Block("SystemInformationEx.UpdateIdlePercent.Counter"))
                {
                    IdlePercent = (int)(100f - perfcounter.NextValue());
                }
            }
            else
            {
                using (Timed.Block("SystemInformationEx.UpdateIdlePercent.WMI"))
                {
                    var query = new ObjectQuery("select Name,PercentProcessorTime from Win32_PerfFormattedData_PerfOS_Processor");
                    using (var searcher = new ManagementObjectSearcher(scope.Value, query))
                    {
                        IdlePercent = ComputeIdlePercent(searcher);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the _Total row when one exists, as 100 minus its busy percentage. Otherwise it
        /// averages the per-processor rows. For example, rows of 20 and 50 with no _Total give sum
        /// 70 and numCpu 2, so Round(100 - 35) = 65. Per-processor rows are still summed when
        /// _Total is present, but they are then ignored.
        /// </summary>
        public override int ComputeIdlePercent(ManagementObjectSearcher searcher)
        {
            int? total = null;
            int numCpu = 0;
            int sum = 0;
            WmiUtils.WithManagementCollection(searcher, delegate (ManagementObject m)
            {
                if ((string)m["Name"] == "_Total")
                {
                    total = 100 - (int)(ulong)(m["PercentProcessorTime"]);
                }
                else
                {
                    int cpuInt = (int)(ulong)(m["PercentProcessorTime"]);
                    numCpu++;
                    sum += cpuInt;
                }
            });

            if (total == null)
            {
                return (int)Math.Round(100 - (double)sum / (double)numCpu);
            }
            else
            {
                return total ?? 0;
            }
        }

        /// <summary>
        /// Reads the five memory figures from the single Win32_OperatingSystem object in the units
        /// WMI uses for them, without conversion.
        /// </summary>
        private void UpdateMemory(ManagementScope scope)
        {
            using (Timed.Block("SystemInformationEx.UpdateMemory"))
            {
                WmiUtils.WithSingletonManagementObject(scope, "Win32_OperatingSystem",
                    "FreeVirtualMemory,TotalVirtualMemorySize,FreePhysicalMemory,TotalVisibleMemorySize,SizeStoredInPagingFiles",
                    delegate (ManagementObject mo)
                    {
                        FreeVirtualMemory = (ulong)mo["FreeVirtualMemory"];
                        TotalVirtualMemory = (ulong)mo["TotalVirtualMemorySize"];
                        FreePhysicalMemory = (ulong)mo["FreePhysicalMemory"];
                        TotalPhysicalMemory = (ulong)mo["TotalVisibleMemorySize"];
                        PageFileSize = (ulong)mo["SizeStoredInPagingFiles"];
                    });
            }
        }

        void UpdateDrives(ManagementScope scope)
        {
            using (Timed.Block("SystemInformationEx.GetLogicalDrives"))
            {
                // DriveType 3 is a local disk and 6 is a RAM disk, so removable, network and
                // optical drives are left out.
                using (var ldsearcher = new ManagementObjectSearcher(scope,
                    new ObjectQuery("Select Name, DriveType, Size, FreeSpace, FileSystem"
                        + " from Win32_LogicalDisk Where DriveType = 3 Or DriveType = 6")))
                {

                    var logicalDrives = new List<LogicalDrive>();
                    WmiUtils.WithManagementCollection(ldsearcher, delegate (ManagementObject mo)
                    {
                        var ld = new LogicalDrive();
                        ld.DriveType = (DriveTypes)(uint)mo["DriveType"];
                        // A null Name or FileSystem becomes an empty string. A null Size or
                        // FreeSpace leaves the LogicalDrive default.
                        ld.Name = (string)mo["Name"] ?? "";
                        ld.FileSystem = (string)mo["FileSystem"] ?? "";
                        if (mo["Size"] != null)
                        {
                            ld.Size = (UInt64)mo["Size"];
                        }
                        if (mo["FreeSpace"] != null)
                        {
                            ld.FreeSpace = (UInt64)mo["FreeSpace"];
                        }
                        logicalDrives.Add(ld);
                    });
                    LogicalDrives = logicalDrives.ToArray();
                }
            }
        }

        /// <summary>
        /// First builds the adapter list from cimv2. On Windows 8 or later it then adds
        /// InterfaceType from the StandardCimv2 namespace. A failure in that second step is
        /// swallowed, keeping the list from the first step.
        /// </summary>
        void UpdateNetwork(ManagementScope scope)
        {
            using (Timed.Block("SystemInformationEx.UpdateNetwork"))
            {
                GetNetworkAddresses(scope);

                if (OSVersion != null && OSVersion.IsWindows8orUP())
                {
                    //http://forum.sysinternals.com/q-wmic-desc-data_topic38492.html
                    //http://sourceforge.net/p/wmiexplorer/wiki/Getting%%20list%%20of%%20network%%20adapters/
                    //http://blogs.technet.com/b/jonjor/archive/2012/01/05/windows-8-cim-management-sample-scripts.aspx
                    //http://blogs.technet.com/b/heyscriptingguy/archive/2012/01/06/use-powershell-to-gather-information-about-nic-adapters.aspx
                    try
                    {
                        ManagementScope windows8Scope = ConnectToManagementScope(@"\\{0}\root\StandardCimv2");
                        GetNetworkAddressesEx(windows8Scope);
                    }

                    catch (Exception)
                    {
                        //backward compatibility may not be always achieved by Microsoft.
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Lists only IP-enabled adapter configurations and rebuilds Adapters from them. Each
        /// adapter is added to the list before its fields are filled.
        /// </summary>
        void GetNetworkAddresses(ManagementScope scope)
        {
            using (Timed.Block("SystemInformationEx.GetNetworkAddresses"))
            {
                using (var netsearcher = new ManagementObjectSearcher(scope,
                    new ObjectQuery("Select Description, DHCPEnabled, IPAddress, DatabasePath, IPSubnet,"
                        + " InterfaceIndex, MACAddress from Win32_NetworkAdapterConfiguration Where IPEnabled = True")))
                {
                    var adaps = new List<NetworkAdapter>();
                    WmiUtils.WithManagementCollection(netsearcher, delegate (ManagementObject adapter)
                    {
                        NetworkAdapter netadap = new NetworkAdapter();
                        adaps.Add(netadap);

                        netadap.Name = (string)adapter["Description"];
                        netadap.DHCPEnabled = (bool)adapter["DHCPEnabled"];
                        netadap.DatabasePath = (string)adapter["DatabasePath"];
                        netadap.InterfaceIndex = (int)(uint)adapter["InterfaceIndex"];
                        netadap.MACAddress = (string)adapter["MACAddress"];
                        if (adapter["IPAddress"] != null)
                        {
                            // IPAddress and IPSubnet are parallel arrays, so the i-th address is
                            // paired with the i-th subnet. An adapter with no addresses gets an
                            // empty array rather than null.
                            netadap.NetworkAddress = new IPAddresses[((string[])adapter["IPAddress"]).Length];
                            for (int i = 0; i < ((string[])adapter["IPAddress"]).Length; i++)
                            {
                                netadap.NetworkAddress[i] = new IPAddresses();
                                netadap.NetworkAddress[i].Address = IPAddress.Parse(((string[])adapter.Properties["IPAddress"].Value)[i]);
                                netadap.NetworkAddress[i].Subnet = IPAddress.Parse(((string[])adapter.Properties["IPSubnet"].Value)[i]);
                            }
                        }
                        else
                        {
                            netadap.NetworkAddress = new IPAddresses[0];
                        }

                        try
                        {
                            // Looks up the adapter type by InterfaceIndex. Any error is ignored
                            // and leaves AdapterTypeId unset, and if several rows match, the last
                            // wins.
                            using (var netsearcher2 = new ManagementObjectSearcher(scope,
                                new ObjectQuery("Select AdapterTypeID from Win32_NetworkAdapter where InterfaceIndex = '" + netadap.InterfaceIndex.ToString() + "'")))
                            {
                                WmiUtils.WithManagementCollection(netsearcher2, delegate (ManagementObject adapter2)
                                {
                                    var obj = adapter2["AdapterTypeID"];
                                    if (obj != null)
                                    {
                                      netadap.AdapterTypeId = (int)(ushort)obj;
                                    }
                                });
                            }
                        }
                        catch { }
                    });
                    Adapters = adaps.ToArray();
                }
            }
        }

        /// <summary>
        /// Must run after GetNetworkAddresses, because it only updates entries already in Adapters.
        /// Each MSFT_NetAdapter row sets InterfaceType on the first adapter with the same
        /// InterfaceIndex, and rows with no match are skipped.
        /// </summary>
        void GetNetworkAddressesEx(ManagementScope scope)
        {
            using (Timed.Block("SystemInformationEx.GetNetworkAddressesEx"))
            {
                using (var netsearcher = new ManagementObjectSearcher(scope,
                    new ObjectQuery("Select InterfaceType, InterfaceIndex from MSFT_NetAdapter")))
                {
                    WmiUtils.WithManagementCollection(netsearcher, delegate (ManagementObject adapter)
                    {
                        uint temp = (uint)adapter["InterfaceIndex"];
                        foreach (NetworkAdapter tAdapter in Adapters)
                        {
                            if (tAdapter != null && tAdapter.InterfaceIndex == temp)
                            {
                                tAdapter.InterfaceType = (int)(uint)adapter["InterfaceType"];
                                break;
                            }
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Caches the result in static fields on the base class, so the first call fixes the value
        /// for every instance. The default ManagementScope queries the local machine regardless of
        /// HostName. If WMI fails, Environment.OSVersion.Version is kept.
        /// </summary>
        public override Version OsVersionNumber(bool fullVersion)
        {
            if (SystemInformationBaseEx.s_VersionFull == null || SystemInformationBaseEx.s_VersionShort == null)
            {
                Version fullVers = Environment.OSVersion.Version;
                try
                {
                    var scope = new ManagementScope();
                    WmiUtils.WithSingletonManagementObject(scope, "Win32_OperatingSystem", "Version",
                        delegate (ManagementObject mo)
                        {
                            fullVers = new Version((string)mo["Version"]);
                            // A three-part string such as "6.1.7601" leaves the revision at -1, so
                            // a trailing 0 is added, giving 6.1.7601.0; the short form is then
                            // 6.1.
                            if (fullVers.MinorRevision == -1)
                            {
                                fullVers = new Version(fullVers.Major, fullVers.Minor,
                                    fullVers.Build, 0);
                            }
                        });
                }
                catch (Exception ex)
                {

                    Debugging.DebugMessage(String.Format("Unable to get os version from Win32_OperatingSystem: {0}", ex));
                }
                SystemInformationBaseEx.s_VersionFull = fullVers;
                SystemInformationBaseEx.s_VersionShort = new Version(s_VersionFull.Major, s_VersionFull.Minor);
            }

            if (!fullVersion)
            {
                return SystemInformationBaseEx.s_VersionShort;
            }
            else
            {
                return SystemInformationBaseEx.s_VersionFull;
            }

        }

        /// <summary>
        /// Reads the UUID of the local machine. An empty value, or one made only of zeros and
        /// dashes, is returned as null, and an exception while reading leaves whatever was assigned
        /// before it.
        /// </summary>
        public override string GetBiosUuid()
        {
            var scope = new ManagementScope();
            string val = null;
            WmiUtils.WithSingletonManagementObject(scope, "Win32_ComputerSystemProduct", "UUID", delegate (ManagementObject mo2)
            {
                try
                {
                    val = (string)mo2["UUID"];
                    if (String.IsNullOrEmpty(val) || Regex.IsMatch(val, "^[-0]*$"))
                    {
                        val = null;
                    }
                }
                catch { }
            });
            return val;
        }
    }
}
