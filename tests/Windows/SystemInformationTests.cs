using System;
using System.Net;
using System.Reflection;
using Lorsalia.Utilities.Generic;
using Xunit;

namespace Tests.Windows
{
    public class SystemInformationTests
    {
        // The Windows inventory class wrapping a snapshot, made directly: the factory refuses Linux before it. Its base
        // asserts the snapshot's member count (38) when first initialised, and Clone must copy the snapshot deeply.
        [Fact]
        public void WrappedSnapshotHasTheAssertedMembersAndClonesDeeply()
        {
            var type = typeof(ISystemInformation).Assembly.GetType("Lorsalia.Utilities.Generic.SystemInformationWindowsEx");
            Assert.True((bool)type.BaseType.GetField("s_FieldCountOk", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
            var snapshot = new SystemInformation
            {
                HostName = "host1",
                Adapters = new[] { new NetworkAdapter { NetworkAddress = new[] { new IPAddresses { Address = IPAddress.Parse("10.0.0.5") } } } },
            };
            var si = (ISystemInformation)Activator.CreateInstance(type, snapshot);
            var copy = si.Clone();
            copy.Adapters[0].NetworkAddress[0].Address = IPAddress.Loopback;
            Assert.Equal("10.0.0.5", si.Adapters[0].NetworkAddress[0].Address.ToString());
            Assert.Equal("host1", copy.HostName);
            Assert.NotSame(si.SystemInfo, copy.SystemInfo);
        }
    }
}
