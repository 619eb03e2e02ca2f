/*
 * Runs grid-backed parts of the runtime against throwaway spaces, and checks the log entry and
 * licence usage types that go with them. In the first test, a service is exported into a space and
 * then reached through the class factory. In the second, log events are filtered by priority,
 * written to the space, and held back when the same entry floods in. The last two tests need no
 * grid: one compares log entries, the other sums licence usage over partitions. The first test
 * clears XapConnectionOptions' caches before and after it runs, so no cached state crosses to or
 * from other tests in the collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GigaSpaces.Core;
using Lorsalia.CloudConnect.Utilities;
using Lorsalia.MegaConnect.Runtime.XapApi;
using Lorsalia.Utilities.Generic;
using Xunit;

namespace Tests.XapApi
{
    // Shares XapConnectionOptions' process-wide caches, which the first test clears, with the grid access tests.
    [Collection("XapCaches")]
    public class GridAndLogTests
    {
        // Stands for the authentication processing unit that the grid would deploy.
        private class AuthenticationUnit : IAuthenticationProcessingUnit
        {
            /// <summary>
            /// Echoes its arguments into the result, so the assertions can tell that the call
            /// reached this object: the UPN comes from userName and the tenant from tenantUrl.
            /// </summary>
            public AuthenticationInfo GetAuthenticationInfo(string tenantUrl, string userName) =>
                new AuthenticationInfo { UserPrincipalName = userName, TenantId = tenantUrl };
            /// <summary>
            /// Delegates to AuthenticationInfo's own helper, so the map carries the UPN under
            /// USER_PRINCIPAL_NAME, as the first test checks.
            /// </summary>
            public Dictionary<string, object> GetAuthenticationVariables(AuthenticationInfo ai) => ai.GetAuthenticationVariables();
        }

        /// <summary>
        /// The same admin credentials serve every proxy and factory call in these tests.
        /// </summary>
        private static readonly SpaceCredentials Admin = new SpaceCredentials("adminXapUser");
        /// <summary>
        /// A GUID in "N" form, 32 hex digits with no dashes, gives each call its own space name on
        /// the loopback address, so tests never share data.
        /// </summary>
        private static string NewSpace() => XapUtilities.CreateUrl("xap-" + Guid.NewGuid().ToString("N"), "127.0.0.1");

        [Fact]
        public void AFactorysClientCallsTheUnitExportedIntoTheSpace()
        {
            var url = NewSpace();
            XapConnectionOptions.ClearCaches();
            ((SpaceProxy)XapConnectionOptions.GetSpaceProxy(url, Admin)).ExportService<IAuthenticationProcessingUnit>(new AuthenticationUnit());
            // Calls on this client land in the AuthenticationUnit above, so the echoed UPN proves
            // the round trip through the space.
            var unit = AuthenticationProcessingUnitClassFactory.GetInstance(Admin, new XapConnectionOptions(url));
            var info = unit.GetAuthenticationInfo("t1", "ann@corp.example");
            Assert.Equal("ann@corp.example", info.UserPrincipalName);
            Assert.Equal("ann@corp.example", unit.GetAuthenticationVariables(info)[AuthenticationInfoHelpers.USER_PRINCIPAL_NAME]);
            XapConnectionOptions.ClearCaches();
        }

        /// <summary>
        /// Every entry shares one descriptor and the end-user module, so only the text and level
        /// differ between them.
        /// </summary>
        private static MessageLogEntry Entry(string text, PriorityLevel level) =>
            MessageLogEntry.Create(RuntimeMessageDescriptors.SystemInitialized, text, level, LogModuleNames.EndUserLogModule);

        [Fact]
        public void LogEventsAreFilteredWrittenToTheSpaceAndHeldBackWhenFlooding()
        {
            var space = XapConnectionOptions.GetSpaceProxy(NewSpace(), Admin);
            // With a Warning threshold, the Info event returns a null id and is not written, while
            // the Error event is written, leaving exactly one CcLoggingRequest in the space.
            CcLog.Initialize(new CcLogFilter(PriorityLevel.Warning));
            Assert.Null(CcLog.LogEvent(space, 1, Entry("quiet", PriorityLevel.Info)));
            var id = CcLog.LogEvent(space, 1, Entry("loud", PriorityLevel.Error));
            Assert.NotNull(id);
            Assert.Equal(1, space.Count(new CcLoggingRequest()));

            // Sends twice MaxPerInterval identical Error events: at least one must be held back as
            // null, yet at least MaxPerInterval must still get through.
            var results = Enumerable.Range(0, 2 * CcLog.FloodLimiter.MaxPerInterval).Select(i => CcLog.LogEvent(space, 1, Entry("same", PriorityLevel.Error))).ToList();
            Assert.Contains(null, results);
            Assert.True(results.Count(r => r != null) >= CcLog.FloodLimiter.MaxPerInterval);
        }

        [Fact]
        public void LogEntriesWithOtherMessagesAreNotEqual()
        {
            var a = Entry("x", PriorityLevel.Error);
            // The flood copy deep-compares equal to its source, and changing only DescriptorName
            // breaks that equality; ToTranslatable carries the text in M1.
            var b = (MessageLogEntry)a.CreateFloodEventData();
            Assert.True(a.DeepCompare(b));
            b.DescriptorName = RuntimeMessageDescriptors.ActiveDirectoryMessage.Name;
            Assert.False(a.DeepCompare(b));
            Assert.Equal("x", a.ToTranslatable().M1);
        }

        [Fact]
        public void LicenceUsageOfAllPartitionsIsSummed()
        {
            // Reduce on an empty instance sums the partitions: users 2+3=5, rg1 1+4=5, and rg2,
            // present only in the second, stays 1.
            var total = (LicenseUsage)new LicenseUsage().Reduce(new object[]
            {
                new LicenseUsage { NumberUsers = 2, ResourceGroupCounts = new Dictionary<string, int> { { "rg1", 1 } } },
                new LicenseUsage { NumberUsers = 3, ResourceGroupCounts = new Dictionary<string, int> { { "rg1", 4 }, { "rg2", 1 } } },
            });
            Assert.Equal(5, total.NumberUsers);
            Assert.Equal(5, total.ResourceGroupCounts["rg1"]);
            Assert.Equal(1, total.ResourceGroupCounts["rg2"]);
        }
    }
}
