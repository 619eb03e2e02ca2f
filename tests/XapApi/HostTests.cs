/*
 * Checks which features a remote host supports by OS type and build, which session shadow mode
 * each Windows version maps to, and how CC ids are parsed and ranged. Host builds a status whose
 * SystemInfo is fixed as Windows major 10, ProductType 1, so only the OS type and the build string
 * vary.
 */
using System;
using Lorsalia.MegaConnect.Runtime.XapApi;
using Lorsalia.Utilities.Generic;
using Xunit;

namespace Tests.XapApi
{
    public class HostTests
    {
        /// <summary>
        /// The other RemoteHostInfo fields are placeholders; only build and os are read by the
        /// properties tested here.
        /// </summary>
        private static RemoteHostStatus Host(HostOsType os, string build) => new RemoteHostStatus
        {
            DynamicInfo = new RemoteHostInfo("h", "h.example", "127.0.0.1", 3389, null, build, os, null, null, null, null),
            SystemInfo = new SystemInformation { OSVersion = new OperatingSystemVersion { Major = 10, ProductType = 1 } },
        };

        [Fact]
        public void WhatAHostsVersionSupportsDependsOnItsOsAndBuild()
        {
            Assert.True(Host(HostOsType.Windows, "9.2.0.0").SupportsSecureBlazeFile);
            Assert.False(Host(HostOsType.Linux, "9.2.0.0").SupportsSecureBlazeFile);       // Linux needs 9.2.0.44235
            Assert.True(Host(HostOsType.Linux, "9.2.0.44235").SupportsSecureBlazeFile);
            // An empty build string counts as not supported rather than throwing.
            Assert.False(Host(HostOsType.Windows, "").SupportsSecureBlazeFile);
            // The cutoff lies between builds 7.5.1.8645 and 7.5.1.8646: the lower build prevents
            // preserving the client name, the higher does not.
            Assert.True(Host(HostOsType.Windows, "7.5.1.8645").PreventsPreserveClientNameOnWindows);
            Assert.False(Host(HostOsType.Windows, "7.5.1.8646").PreventsPreserveClientNameOnWindows);
        }

        [Fact]
        public void SessionShadowModeFollowsTheWindowsVersion()
        {
            // Version 6.1 with ProductType 1 gives ControlOnly, 6.2 with ProductType 3 gives
            // NotSupported, and 6.3 with ProductType 3 gives ViewOrControl.
            Assert.Equal(SessionShadowMode.ControlOnly, RemoteHostStatus.CalcRemoteSessionShadowMode(new OperatingSystemVersion { Major = 6, Minor = 1, ProductType = 1 }));
            Assert.Equal(SessionShadowMode.NotSupported, RemoteHostStatus.CalcRemoteSessionShadowMode(new OperatingSystemVersion { Major = 6, Minor = 2, ProductType = 3 }));
            Assert.Equal(SessionShadowMode.ViewOrControl, RemoteHostStatus.CalcRemoteSessionShadowMode(new OperatingSystemVersion { Major = 6, Minor = 3, ProductType = 3 }));
        }

        [Fact]
        public void CcIdsAreHexAndOnlyTheCurrentRangeCounts()
        {
            // The digits after "CC#" are read as hex: 80E8 = 8·4096 + 14·16 + 8 = 33000. Non-hex
            // digits, as in the next line, give null instead of an exception.
            Assert.Equal(33000, RemoteHostProcessingUnitConstants.ParseCcId("host CC#80E8"));
            Assert.Null(RemoteHostProcessingUnitConstants.ParseCcId("CC#xyz"));
            // 65534 is the highest id that counts as the current server version; 65535 falls
            // outside.
            Assert.True(RemoteHostProcessingUnitConstants.IsCcIdCurrentServerVersion(65534));
            Assert.False(RemoteHostProcessingUnitConstants.IsCcIdCurrentServerVersion(65535));
        }
    }
}
