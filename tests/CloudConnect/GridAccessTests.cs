/*
 * Tests the grid-access helpers against a space held in the same process. They cover query strings
 * and committed reads, taking an entry under a transaction with commit or abort, and proxy caching
 * by URL. They also cover errors for duplicate adds and missing updates, waiting on and detecting
 * locks, and a request sent through the space and answered. The shared collection keeps these
 * tests from running in parallel with each other.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GigaSpaces.Core;
using GigaSpaces.Core.Exceptions;
using GigaSpaces.Core.Metadata;
using Lorsalia.CloudConnect.Utilities;
using Lorsalia.MegaConnect.Runtime.XapApi;
using Xunit;

namespace Tests.CloudConnect
{
    // Each test works in a space of its own (a URL of its own) on the GigaSpaces stand-in.
    [Collection("XapCaches")]
    public class GridAccessTests
    {
        /// <summary>
        /// A new GUID in the space name gives each test instance an empty space. Proxies are cached
        /// by URL, so the proxy is not shared with other tests either.
        /// </summary>
        private readonly ISpaceProxy m_Proxy = XapConnectionOptions.GetSpaceProxy(
            XapUtilities.CreateUrl("cc-" + Guid.NewGuid().ToString("N"), "127.0.0.1"), new SpaceCredentials("adminXapUser"));

        // The grid's own entity (005), stored as the processing units store it.
        private void AddHosts()
        {
            // Two names start with 'al' but only alice is usable, and bob is usable but does not
            // match. The query in the first test therefore needs both constraints to find exactly
            // one host.
            m_Proxy.Add(new RemoteHostStatus { RemoteHostId = "h1", HostName = "alice", IsUsable = true });
            m_Proxy.Add(new RemoteHostStatus { RemoteHostId = "h2", HostName = "albert", IsUsable = false });
            m_Proxy.Add(new RemoteHostStatus { RemoteHostId = "h3", HostName = "bob", IsUsable = true });
        }

        [Fact]
        public void EntitiesAreWrittenQueriedAndTakenUnderATransaction()
        {
            AddHosts();
            var query = new QueryBuilder<RemoteHostStatus>();
            // The SQL-style '%' pattern becomes an 'rlike' constraint in the query text.
            query.AddLikeConstraint<RemoteHostStatus, string>(h => h.HostName, "al%");
            query.AddConstraint<RemoteHostStatus, bool?>(h => h.IsUsable, "= ?", true);
            // Constraints are joined by 'and' in the order they were added, and a limit of 10000
            // rows is appended.
            Assert.Equal("HostName rlike ? and IsUsable = ? and rownum <= 10000", query.QueryString);
            var found = m_Proxy.ReadMultipleCommitted(query);
            Assert.Equal("alice", Assert.Single(found).HostName);

            using (var txn = new XapTransactionWrapper())
            {
                // Inside the transaction the take returns the entry. The block then ends without
                // Commit.
                Assert.Equal("alice", txn.TakeById<RemoteHostStatus>(m_Proxy, "h1").HostName);
            }
            Assert.True(m_Proxy.Exists<RemoteHostStatus>("h1"));   // disposed without commit: aborted

            using (var txn = new XapTransactionWrapper())
            {
                txn.TakeById<RemoteHostStatus>(m_Proxy, "h1");
                // The take only becomes permanent when Commit runs before disposal.
                txn.Commit();
            }
            Assert.False(m_Proxy.Exists<RemoteHostStatus>("h1"));
            // The ids are sorted, so the check does not depend on the order the space returns them
            // in.
            Assert.Equal(new[] { "h2", "h3" }, m_Proxy.ReadSpaceIDs<RemoteHostStatus>().OrderBy(x => x));
        }

        [Fact]
        public void ProxiesAreCachedByUrl()
        {
            var url = XapUtilities.CreateUrl("cc-cache", null);
            var creds = new SpaceCredentials("regularUser");
            // The same URL and credentials return the very same cached object.
            Assert.Same(XapConnectionOptions.GetSpaceProxy(url, creds), XapConnectionOptions.GetSpaceProxy(url, creds));
            // singleUse gives a proxy outside that cache, so it is a different object.
            Assert.NotSame(XapConnectionOptions.GetSpaceProxy(url, creds), XapConnectionOptions.GetSpaceProxy(url, creds, singleUse: true));
        }

        [Fact]
        public void AddRefusesADuplicateAndUpdateAnAbsentEntryNamesIt()
        {
            AddHosts();
            // Adding an id that already exists throws the grid's own exception, and the first
            // entry stays as it was.
            Assert.Throws<JavaException>(() => m_Proxy.Add(new RemoteHostStatus { RemoteHostId = "h1", HostName = "again" }));
            Assert.Equal("alice", m_Proxy.ReadCommittedById<RemoteHostStatus>("h1").HostName);
            var e = Assert.Throws<EntryNotInSpaceException>(() => m_Proxy.Update(new RemoteHostStatus { RemoteHostId = "zz", HostName = "x" }));
            // The message names the entry type, its id property and the missing id value.
            Assert.Equal("Space does not contain RemoteHostStatus having RemoteHostId = zz", e.Message);
        }

        [Fact]
        public void TakeByIdWaitsItsDefaultSecondsForALockedEntry()
        {
            AddHosts();
            // holder is not in a using block; the task below aborts it after about 300 ms, which
            // frees the lock on h2.
            var holder = new XapTransactionWrapper();
            Assert.NotNull(m_Proxy.ReadByIdAndLock<RemoteHostStatus>("h2", holder.Txn));
            Task.Run(() => { Thread.Sleep(300); holder.Abort(); });
            using (var txn = new XapTransactionWrapper())
            {
                // TakeById must wait for the lock instead of failing at once, so its default wait
                // has to be longer than the 300 ms delay.
                Assert.Equal("albert", txn.TakeById<RemoteHostStatus>(m_Proxy, "h2").HostName);
            }
        }

        [Fact]
        public void ReadByIdAndLockTellsALockedEntryFromAMissingOne()
        {
            AddHosts();
            using (var first = new XapTransactionWrapper())
            using (var second = new XapTransactionWrapper())
            {
                Assert.NotNull(m_Proxy.ReadByIdAndLock<RemoteHostStatus>("h3", first.Txn));
                // With a 100 ms wait, an entry that exists but is locked throws
                // ObjectLockedException.
                Assert.Throws<ObjectLockedException>(() => m_Proxy.ReadByIdAndLock<RemoteHostStatus>("h3", second.Txn, 100));
                // An id that does not exist returns null instead, so callers can tell the two
                // cases apart.
                Assert.Null(m_Proxy.ReadByIdAndLock<RemoteHostStatus>("nobody", second.Txn, 100));
            }
        }

        [Fact]
        public void ProcessItemAsyncGetsTheProcessedItemBackThroughTheSpace()
        {
            // The worker waits up to 5000 ms for an unprocessed request, fills in a result from
            // the request's own fields, and writes the request back.
            var worker = Task.Run(() =>
            {
                // The gateway's authentication request (004), answered as its processing unit answers it.
                var request = m_Proxy.Take(new EsgAuthenticationRequest { Processed = false }, null, 5000);
                request.Result = new EsgAuthenticationResult { Host = request.Host, Port = request.Port, ServerToken = "token-for-" + request.TokenToValidate };
                request.Processed = true;
                // The write-back uses the lease carried in ResultLease. Because Value throws on an
                // empty nullable, ProcessItemAsync must have set it.
                m_Proxy.Write(request, null, request.ResultLease.Value);
            });
            var sent = new EsgAuthenticationRequest { EsgRequestId = "r1", EndUserId = "u1", Host = "rdp.example", Port = 3389, TokenToValidate = "t1" };
            // Result blocks the test thread until ProcessItemAsync hands back the processed
            // request.
            var result = m_Proxy.ProcessItemAsync(sent, 5000).Result;
            Assert.Equal("token-for-t1", result.Result.ServerToken);
            // The port comes from the worker's copy of the request, so it shows the request's
            // fields survived the trip through the space.
            Assert.Equal(3389, result.Result.Port);
            // Waiting on the worker brings any exception it threw into the test.
            worker.Wait();
        }
    }
}
