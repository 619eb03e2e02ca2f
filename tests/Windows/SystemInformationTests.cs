using System.Net;
using Lorsalia.Utilities.Generic;
using Xunit;

namespace Tests.Windows
{
    public class SystemInformationTests
    {
        // SystemInformationBaseEx asserts this count when the inventory classes are first used.
        [Fact]
        public void SnapshotHasTheAssertedWritableMembersAndClonesDeeply()
        {
            Assert.Equal(38, ReflectionUtilities.GetNumberOfWritablePropertiesAndMembers(typeof(SystemInformation)));
            var si = SystemInformation.GetSystemInformationForEx("host1", "u", "p", false);
            si.OSVersion = new OperatingSystemVersion { Major = 6, Minor = 3, Build = 9600, ProductType = 3 };
            si.Adapters = new[] { new NetworkAdapter { NetworkAddress = new[] { new IPAddresses { Address = IPAddress.Parse("10.0.0.5") } } } };
            var copy = si.Clone();
            copy.Adapters[0].NetworkAddress[0].Address = IPAddress.Loopback;
            Assert.Equal("10.0.0.5", si.Adapters[0].NetworkAddress[0].Address.ToString());
            Assert.Equal("host1", copy.HostName);
            Assert.True(copy.OSVersion.IsWindows2012R2());
            Assert.True(copy.OSVersion.IsWindows81orUP());
        }
    }
}
