/*
 * Tests CachedDataAccessor, which reads and writes one keyed object inside a namespace chosen by
 * app ID. It covers adding, retrieving and removing, locking, expiry events, namespace queries and
 * clears, dependencies and argument checks. Each test registers a fresh app name, so its objects
 * stay apart from other tests' objects. Expiry events come through one static event, so the expiry
 * test's handler filters by app ID and is unhooked in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Sydavan.Client;
using Xunit;

namespace Sydavan.Tests
{
    public class CachedDataAccessorTests
    {
        public CachedDataAccessorTests()
        {
            GridServer.EnsureStarted();
        }

        private static string NewApp()
        {
            return "cda-" + Guid.NewGuid().ToString("N");
        }

        [Fact]
        public void AddRetrievesAndRefusesADuplicateUnlessAskedToUpdate()
        {
            uint app = CachedDataAccessor.RegisterAppName(NewApp(), false);
            using (var cda = new CachedDataAccessor("order-1", app))
            {
                Assert.Null(cda.Retrieve(false));
                cda.Add("first", 5, false);
                Assert.Equal("first", cda.Retrieve(false));
                Assert.True(cda.ObjectExists());

                // With its third argument false, Add refuses an existing key and names the key in
                // the message; passing true replaces the value.
                var dup = Assert.Throws<CachedObjectAlreadyExistsException>(() => cda.Add("second", 5, false));
                Assert.Contains("order-1", dup.Message);

                cda.Add("second", 5, true);
                Assert.Equal("second", cda.Retrieve(false));

                cda.Remove();
                Assert.False(cda.ObjectExists());
                Assert.Null(cda.Retrieve(false));
            }
        }

        [Fact]
        public void UpdateNeedsTheLockThatRetrieveTakesAndOthersWaitForIt()
        {
            uint app = CachedDataAccessor.RegisterAppName(NewApp(), false);
            using (var owner = new CachedDataAccessor("counter", app))
            using (var other = new CachedDataAccessor("counter", app) { MaxLockAttempts = 2, LockRetryInterval = 10 })
            {
                owner.Add(1, 5, false);
                // Update requires the lock that Retrieve(true) takes, so calling it first fails.
                Assert.Throws<CachedObjectNotLockedException>(() => owner.Update(2));

                Assert.Equal(1, owner.Retrieve(true));
                Assert.Throws<CachedObjectLockedException>(() => other.Retrieve(true));
                Assert.Throws<CachedObjectLockedException>(() => other.AcquireLock());

                // Update also releases the lock: straight after it the other accessor can retrieve
                // with locking, and the owner can lock again once the other releases.
                owner.Update(2);
                Assert.Equal(2, other.Retrieve(true));
                other.ReleaseLock();
                owner.AcquireLock();
                owner.ReleaseLock();
            }
        }

        [Fact]
        public void ExpiredObjectsReachTheHandlerWhichMayRenewThem()
        {
            string name = NewApp();
            uint app = CachedDataAccessor.RegisterAppName(name, true);
            var events = new List<CachedObjExpiredEventArgs>();
            CachedObjExpiredEventHandler handler = (s, e) =>
            {
                // The event is static and can report objects from other namespaces, so those are
                // ignored.
                if (e.AppId != app) return;
                lock (events)
                {
                    events.Add(e);
                    // Only the first expiry renews the object; the second is left alone, so the
                    // object must then vanish, as the last wait checks.
                    if (events.Count == 1) e.CachedObjectDisposition = CachedObjectDisposition.Renew;
                }
            };
            CachedDataAccessor.CachedObjExpired += handler;
            try
            {
                using (var cda = new CachedDataAccessor("session-data", app))
                {
                    // The object lives for one second, so the first expiry is expected well within
                    // the 10-second wait.
                    cda.Add("payload", TimeSpan.FromSeconds(1), false, true, CachedObjectPriority.Normal, null, true, false, false);
                    Assert.True(WaitFor(() => events.Count >= 1, 10));
                    Thread.Sleep(300);
                    Assert.Equal("payload", cda.Retrieve(false));

                    Assert.True(WaitFor(() => events.Count >= 2, 10));
                    Assert.True(WaitFor(() => !cda.ObjectExists(), 5));
                }
                Assert.Equal(CachedObjectEventCode.ObjectTimeout, events[0].CachedObjectEventCode);
                Assert.Equal("session-data", events[0].Key.GetKeyString());
            }
            finally
            {
                CachedDataAccessor.CachedObjExpired -= handler;
            }
        }

        [Fact]
        public void QueriesAndClearsStayWithinTheirNamespace()
        {
            string a = NewApp(), b = NewApp();
            uint appA = CachedDataAccessor.RegisterAppName(a, false);
            uint appB = CachedDataAccessor.RegisterAppName(b, false);
            new CachedDataAccessor("x", appA).Add(1, 5, false);
            new CachedDataAccessor("y", appA).Add(2, 5, false);
            new CachedDataAccessor("z", appB).Add(3, 5, false);

            // QueryEx takes the app name and Query the app ID; with a null filter each is expected
            // to return every object in that namespace.
            QueryResult inA = CachedDataAccessor.QueryEx(a, null);
            Assert.Equal(new[] { "x", "y" }, inA.Select(k => k.GetKeyString()).OrderBy(k => k).ToArray());
            Assert.Single(CachedDataAccessor.Query(appB, null));

            // RegisterAppId makes appA the default, so the accessor built without an app ID writes
            // "w" into namespace a, raising its count to 3.
            CachedDataAccessor.RegisterAppId(appA);
            new CachedDataAccessor("w").Add(4, 5, false);
            Assert.Equal(3, CachedDataAccessor.QueryEx(a, null).Count());

            CachedDataAccessor.ClearObjects(a);
            Assert.Empty(CachedDataAccessor.QueryEx(a, null));
            Assert.Single(CachedDataAccessor.QueryEx(b, null));
        }

        [Fact]
        public void ADependentObjectGoesWhenItsParentChanges()
        {
            uint app = CachedDataAccessor.RegisterAppName(NewApp(), false);
            var parent = new CachedDataAccessor("price-list", app);
            var child = new CachedDataAccessor("price-page", app);
            parent.Add("v1", 5, false);
            // The child lists the parent's key as a dependency, so replacing the parent with
            // Add(…, true) must remove the child.
            child.Add("page", TimeSpan.FromMinutes(5), false, false, CachedObjectPriority.Normal, new object[] { parent.Key }, true, false, false);
            Assert.True(child.ObjectExists());

            parent.Add("v2", 5, true);
            Assert.False(child.ObjectExists());
            Assert.Equal("v2", parent.Retrieve(false));
        }

        [Fact]
        public void KeysAndAppIdsAreCheckedBeforeTheStoreIsAsked()
        {
            // Each of these bad arguments must be refused by the accessor itself: the 20-byte key,
            // the app ID 0x10000000, the session key and dependencies given as plain strings.
            Assert.Throws<ArgumentException>(() => new CachedDataAccessor(new byte[20]));
            Assert.Throws<ArgumentOutOfRangeException>(() => new CachedDataAccessor("k", 0x10000000u));
            var session = new StateServerKey(1u, new byte[16], "s", true);
            Assert.Throws<NotSupportedException>(() => new CachedDataAccessor(session));
            Assert.Throws<ArgumentException>(() => new CachedDataAccessor("k", 1u).Add(1, TimeSpan.FromMinutes(1), false, false,
                CachedObjectPriority.Normal, new object[] { "a", "b" }, true, false, false));
        }

        /// <summary>
        /// Polls every 50 ms until the deadline and then checks once more, so a condition that
        /// becomes true during the last sleep still counts.
        /// </summary>
        private static bool WaitFor(Func<bool> condition, int seconds)
        {
            var until = DateTime.UtcNow.AddSeconds(seconds);
            while (DateTime.UtcNow < until)
            {
                if (condition()) return true;
                Thread.Sleep(50);
            }
            return condition();
        }
    }
}
