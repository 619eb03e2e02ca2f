/*
 * Exercises configuration entities, the conversion of host status into a property set, the reading
 * of client details from gateway headers, and the column types that store a string list as a blob
 * and read times as UTC. Each test builds its objects in memory; the column test goes through an
 * SqlCommand parameter and a DataTable reader, so no database connection is opened.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Net;
using Lorsalia.MegaConnect.Runtime.XapApi;
using Lorsalia.Utilities.Generic;
using Xunit;

namespace Tests.XapApi
{
    public class EntityTests
    {
        [Fact]
        public void ConfigEntitiesCompareDeeplyAndReportWhetherTheyAreInUse()
        {
            EsgConfig Esg(int version)
            {
                // Version is the only value that differs between the configs compared below; Init
                // gives each one the server id esg1.
                var c = new EsgConfig { Version = version };
                c.Init("esg1", SystemLevelPropertySetNames.ESGSettings, true);
                return c;
            }
            var a = Esg(1);
            Assert.True(a.DeepCompare(Esg(1)));
            Assert.False(a.DeepCompare(Esg(2)));
            // IfEnabled returns null until InUse is set, and then returns the config itself.
            Assert.Null(a.IfEnabled());
            a.InUse = true;
            Assert.Same(a, a.IfEnabled());
            Assert.Contains("ServerId esg1", a.ToString());

            var role = new LoginRoleInfo { RoleName = "admins" };
            // The same id with another role name compares unequal, so DeepCompare looks past the
            // id.
            Assert.False(role.DeepCompare(new LoginRoleInfo { LoginRoleInfoId = role.LoginRoleInfoId, RoleName = "operators" }));
            Assert.True(new ActiveDirectoryInfo { DomainName = "corp.example" }.DeepCompare(new ActiveDirectoryInfo { DomainName = "corp.example" }));
        }

        [Fact]
        public void AHostsVersionStatusFollowsItsBuildAndLastState()
        {
            var host = new RemoteHostConfig { ConfigProperties = new RemoteHostConfigurationProperties(InstanceLevelPropertySetNames.RemoteHostSettings, true, PropertySetContainerType.RemoteHost, "rh1") };
            host.ConfigProperties.SetValue(RemoteHostConfigurationProperties.HostOsType, HostOsType.Windows);
            host.ConfigProperties.SetValue(RemoteHostConfigurationProperties.BuildVersion, "7.4");
            // On Windows, build 7.4 gives UpdateRequired and build 11.0 gives UpToDate.
            Assert.Equal(RemoteHostVersionStatus.UpdateRequired, host.VersionStatus);
            host.ConfigProperties.SetValue(RemoteHostConfigurationProperties.BuildVersion, "11.0");
            Assert.Equal(RemoteHostVersionStatus.UpToDate, host.VersionStatus);
            host.LastRecordedState = RemoteHostState.LostContact;
            // LostContact overrides the build and leaves no version status.
            Assert.Equal(RemoteHostVersionStatus.None, host.VersionStatus);

            host.ConfigProperties.SetValue(RemoteHostConfigurationProperties.HostOsType, HostOsType.Linux);
            host.ConfigProperties.SetValue(RemoteHostConfigurationProperties.BuildVersion, "");
            // A Linux host with an empty build does not report app launch support.
            Assert.False(host.SupportsAppLaunch);
        }

        [Fact]
        public void HostInformationIsWrittenIntoAPropertySet()
        {
            var status = new RemoteHostStatus
            {
                IsUsable = true,
                AccessServerInfo = AccessServerInfo.DummyInfo(true),
                SystemInfo = new SystemInformation
                {
                    TotalPhysicalMemory = 2048,
                    LogicalDrives = new[] { new LogicalDrive { Name = "C:", DriveType = DriveTypes.Local_Disk, Size = 1024, FreeSpace = 512 } },
                    Adapters = new[] { new NetworkAdapter { Name = "eth0", DHCPEnabled = true } },
                    Processors = new[] { new Processor { Name = "cpu0" }, new Processor { Name = "cpu1" } },
                },
            };
            var props = SystemInformationPropertiesUtils.CreateSystemInformationProperties("rh1", status);
            // 2048 comes out as 2.0 MB, so the memory value is scaled from kilobytes; an adapter
            // with DHCP gets " (DHCP)" and the processors are joined by CRLF.
            Assert.Equal("2.0 MB", props.GetValue(SystemInformationProperties.TotalPhysicalMemory));
            Assert.Equal("eth0 (DHCP)", props.GetValue(SystemInformationProperties.Adapters));
            Assert.Equal("cpu0\r\ncpu1", props.GetValue(SystemInformationProperties.Processors));
            Assert.True(props.GetValue(SystemInformationProperties.IsUsable));
        }

        [Fact]
        public void TheClientAddressComesFromTheGatewayHeadersFirst()
        {
            var headers = new WebHeaderCollection
            {
                [EsgConfig.EsgUidHeaderName] = "esg1", [EsgConfig.ClientAddressHeaderName] = "127.0.0.2",
                [EsgConfig.ClientEsgAddressHeaderName] = "gw.example", [EsgConfig.XForwardedForHeaderName] = new string('1', 60),
            };
            EsgConnectionInfo.FillClientIpAndEsgInfo(headers, null, out var ip, out var forwarded, out var esg);
            // The ESG headers supply the address, the server id and the gateway address, and the
            // 60-character X-Forwarded-For value is cut to 50.
            Assert.Equal(("127.0.0.2", "esg1", "gw.example", 50), (ip, esg.StandaloneServerId, esg.EsgAddress, forwarded.Length));
            // Without the ESG uid header, the address comes from LorsaliaConnect_ClientIP and no
            // ESG info is returned.
            EsgConnectionInfo.FillClientIpAndEsgInfo(new WebHeaderCollection { ["LorsaliaConnect_ClientIP"] = "127.0.0.3" }, null, out ip, out forwarded, out esg);
            Assert.Equal(("127.0.0.3", null), (ip, esg));
            // A uid header alone, with the other gateway headers absent, throws.
            Assert.ThrowsAny<Exception>(() => EsgConnectionInfo.FillClientIpAndEsgInfo(new WebHeaderCollection { [EsgConfig.EsgUidHeaderName] = "esg1" }, null, out ip, out forwarded, out esg));
        }

        [Fact]
        public void ColumnTypesStoreObjectsAsBlobsAndReadTimesAsUtc()
        {
            var serializer = new StringListSerializer();
            var cmd = new SqlCommand();
            cmd.Parameters.Add(new SqlParameter());
            // NullSafeSet writes the serialized list into parameter 0, whose value is then stored
            // in a byte[] column.
            serializer.NullSafeSet(cmd, new System.Collections.Generic.List<string> { "a", "b" }, 0, null);
            var table = new DataTable();
            table.Columns.Add("blob", typeof(byte[]));
            table.Columns.Add("time", typeof(DateTime));
            // The stored time has an unspecified kind; DateTime2TypeUtc reads it back marked as
            // UTC.
            table.Rows.Add(cmd.Parameters[0].Value, new DateTime(2020, 1, 2, 3, 4, 5));
            table.Rows.Add(DBNull.Value, DBNull.Value);
            using (var reader = table.CreateDataReader())
            {
                reader.Read();
                Assert.Equal(new[] { "a", "b" }, (System.Collections.Generic.List<string>)serializer.NullSafeGet(reader, new[] { "blob" }, null, null));
                Assert.Equal(DateTimeKind.Utc, ((DateTime)new DateTime2TypeUtc().Get(reader, 1, null)).Kind);
                reader.Read();
                // A DBNull blob reads back as null.
                Assert.Null(serializer.NullSafeGet(reader, new[] { "blob" }, null, null));
            }
        }
    }
}
