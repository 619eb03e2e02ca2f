using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GigaSpaces.Core;
using GigaSpaces.Core.Exceptions;
using GigaSpaces.Core.Metadata;
using Lorsalia.CloudConnect.Utilities;
using Xunit;

namespace Tests.CloudConnect
{
    [SpaceClass]
    public class CcPerson
    {
        [SpaceID(AutoGenerate = false)]
        public string PersonId { get; set; }
        [SpaceRouting]
        public string Group { get; set; }
        public string Name { get; set; }
        public int? Age { get; set; }
    }

    [SpaceClass]
    public class CcEchoRequest : ProcessItem
    {
        [SpaceID(AutoGenerate = false)]
        public string RequestId { get; set; }
        public string Text { get; set; }
    }

    // Each test works in a space of its own (a URL of its own) on the GigaSpaces stand-in.
    [Collection("XapCaches")]
    public class GridAccessTests
    {
        private readonly ISpaceProxy m_Proxy = XapConnectionOptions.GetSpaceProxy(
            XapUtilities.CreateUrl("cc-" + Guid.NewGuid().ToString("N"), "127.0.0.1"), new SpaceCredentials("adminXapUser"));

        private void AddPeople()
        {
            m_Proxy.Add(new CcPerson { PersonId = "p1", Group = "g", Name = "alice", Age = 30 });
            m_Proxy.Add(new CcPerson { PersonId = "p2", Group = "g", Name = "albert", Age = 12 });
            m_Proxy.Add(new CcPerson { PersonId = "p3", Group = "g", Name = "bob", Age = 40 });
        }

        [Fact]
        public void EntitiesAreWrittenQueriedAndTakenUnderATransaction()
        {
            AddPeople();
            var query = new QueryBuilder<CcPerson>();
            query.AddLikeConstraint<CcPerson, string>(p => p.Name, "al%");
            query.AddConstraint<CcPerson, int?>(p => p.Age, "> ?", 20);
            Assert.Equal("Name rlike ? and Age > ? and rownum <= 10000", query.QueryString);
            var found = m_Proxy.ReadMultipleCommitted(query);
            Assert.Equal("alice", Assert.Single(found).Name);

            using (var txn = new XapTransactionWrapper())
            {
                Assert.Equal("alice", txn.TakeById<CcPerson>(m_Proxy, "p1").Name);
            }
            Assert.True(m_Proxy.Exists<CcPerson>("p1"));   // disposed without commit: aborted

            using (var txn = new XapTransactionWrapper())
            {
                txn.TakeById<CcPerson>(m_Proxy, "p1");
                txn.Commit();
            }
            Assert.False(m_Proxy.Exists<CcPerson>("p1"));
            Assert.Equal(new[] { "p2", "p3" }, m_Proxy.ReadSpaceIDs<CcPerson>().OrderBy(x => x));
        }

        [Fact]
        public void ProxiesAreCachedByUrl()
        {
            var url = XapUtilities.CreateUrl("cc-cache", null);
            var creds = new SpaceCredentials("regularUser");
            Assert.Same(XapConnectionOptions.GetSpaceProxy(url, creds), XapConnectionOptions.GetSpaceProxy(url, creds));
            Assert.NotSame(XapConnectionOptions.GetSpaceProxy(url, creds), XapConnectionOptions.GetSpaceProxy(url, creds, singleUse: true));
        }

        [Fact]
        public void AddRefusesADuplicateAndUpdateAnAbsentEntryNamesIt()
        {
            AddPeople();
            Assert.ThrowsAny<Exception>(() => m_Proxy.Add(new CcPerson { PersonId = "p1", Name = "again" }));
            var e = Assert.Throws<EntryNotInSpaceException>(() => m_Proxy.Update(new CcPerson { PersonId = "zz", Name = "x" }));
            Assert.Equal("Space does not contain CcPerson having PersonId = zz", e.Message);
        }

        [Fact]
        public void TakeByIdWaitsItsDefaultSecondsForALockedEntry()
        {
            AddPeople();
            var holder = new XapTransactionWrapper();
            Assert.NotNull(m_Proxy.ReadByIdAndLock<CcPerson>("p2", holder.Txn));
            Task.Run(() => { Thread.Sleep(300); holder.Abort(); });
            using (var txn = new XapTransactionWrapper())
            {
                Assert.Equal("albert", txn.TakeById<CcPerson>(m_Proxy, "p2").Name);
            }
        }

        [Fact]
        public void ReadByIdAndLockTellsALockedEntryFromAMissingOne()
        {
            AddPeople();
            using (var first = new XapTransactionWrapper())
            using (var second = new XapTransactionWrapper())
            {
                Assert.NotNull(m_Proxy.ReadByIdAndLock<CcPerson>("p3", first.Txn));
                Assert.Throws<ObjectLockedException>(() => m_Proxy.ReadByIdAndLock<CcPerson>("p3", second.Txn, 100));
                Assert.Null(m_Proxy.ReadByIdAndLock<CcPerson>("nobody", second.Txn, 100));
            }
        }

        [Fact]
        public void ProcessItemAsyncGetsTheProcessedItemBackThroughTheSpace()
        {
            var worker = Task.Run(() =>
            {
                var request = m_Proxy.Take(new CcEchoRequest { Processed = false }, null, 5000);
                request.Text = request.Text.ToUpperInvariant();
                request.Processed = true;
                m_Proxy.Write(request, null, request.ResultLease.Value);
            });
            var result = m_Proxy.ProcessItemAsync(new CcEchoRequest { RequestId = "r1", Text = "hello" }, 5000).Result;
            Assert.Equal("HELLO", result.Text);
            worker.Wait();
        }
    }
}
