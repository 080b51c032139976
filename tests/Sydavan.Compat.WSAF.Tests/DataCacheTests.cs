/*
 * Exercises the WSAF-style DataCache API on the grid server: adds and versioned puts, pessimistic
 * locks, tags and regions, and change notifications. Each test gets its own cache from the
 * factory, so reused keys such as "k" never collide between tests. The notification tests switch
 * polling on and always switch it off again in a finally block. Callbacks run off the test thread,
 * so they record into a list that is guarded by its own lock and read only through a copied
 * snapshot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Sydavan.Compat.WSAF;
using Sydavan.Tests;
using Xunit;

namespace Sydavan.Compat.WSAF.Tests
{
    public class DataCacheTests
    {
        private readonly DataCache _cache;

        public DataCacheTests()
        {
            GridServer.EnsureStarted();
            // xUnit builds a new instance for every test, so each test gets a cache whose name
            // carries a fresh GUID.
            _cache = new DataCacheFactory().GetCache("wsaf-" + Guid.NewGuid().ToString("N"));
        }

        [Fact]
        public void AddFailsWhenTheKeyExists()
        {
            _cache.Add("k", "first");
            // A second Add of an existing key must throw rather than overwrite, and the first
            // value must still be stored.
            var e = Assert.Throws<DataCacheException>(() => _cache.Add("k", "second"));
            Assert.Equal(8, e.ErrorCode);
            Assert.Equal("first", _cache.Get("k"));
        }

        [Fact]
        public void PutWithAnOldVersionIsRefused()
        {
            DataCacheItemVersion v1 = _cache.Put("k", "a");
            DataCacheItemVersion v2 = _cache.Put("k", "b");
            Assert.True(v2.CompareTo(v1) > 0);

            // A put carrying the stale version v1 is refused by returning null rather than
            // throwing, and "b" stays stored.
            Assert.Null(_cache.Put("k", "c", v1));
            Assert.Equal("b", _cache.Get("k"));
            // With the current version the put succeeds and moves the item to a newer version,
            // which is why removing with v2 afterwards fails while the unversioned Remove
            // succeeds.
            Assert.NotNull(_cache.Put("k", "c", v2));
            Assert.Equal("c", _cache.Get("k"));
            Assert.False(_cache.Remove("k", v2));
            Assert.True(_cache.Remove("k"));
            Assert.Null(_cache.GetIfNewer("k", ref v1));
        }

        [Fact]
        public void GetAndLockHoldsOthersOffUntilPutAndUnlock()
        {
            _cache.Put("k", 1);
            DataCacheLockHandle handle, other;
            Assert.Equal(1, _cache.GetAndLock("k", out handle));
            // A second GetAndLock on a locked key returns null instead of throwing, but a plain
            // Put on it does throw.
            Assert.Null(_cache.GetAndLock("k", out other));
            Assert.Throws<DataCacheException>(() => _cache.Put("k", 5));

            // PutAndUnlock stores the value and releases the handle's lock in one call, so the
            // next GetAndLock succeeds and sees 2.
            _cache.PutAndUnlock("k", 2, handle);
            Assert.Equal(2, _cache.GetAndLock("k", out other));
            _cache.Unlock("k", other);
            _cache.Put("k", 3);
            Assert.Equal(3, _cache.Get("k"));
        }

        [SkippableFact]
        public void TagQueriesFindTheTaggedObjectsOfARegion()
        {
            var red = new DataCacheTag("red");
            var round = new DataCacheTag("round");
            _cache.Add("apple", new Item { Name = "A" }, new[] { red, round }, "fruit");
            _cache.Add("cherry", new Item { Name = "C" }, new[] { red }, "fruit");
            _cache.Add("ball", new Item { Name = "B" }, new[] { round }, "toys");
            // Queries that match nothing give null, not an empty collection; these run before the
            // Mono skip because there are no objects to read back.
            Assert.Null(_cache.GetObjectsByTag(new DataCacheTag("green"), "fruit"));
            Assert.Null(_cache.GetObjectsByAllTags(new[] { red, new DataCacheTag("green") }, "fruit"));
            Assert.Null(_cache.GetObjectsByTag(red, "toys"));

            // The tagged objects are kept in a wrapper whose object-typed member Mono's
            // NetDataContractSerializer writes but cannot read back (see README).
            Skip.If(Type.GetType("Mono.Runtime") != null, "Mono's NetDataContractSerializer cannot read members of type object.");

            // All-tags needs both tags, which only apple has; any-tag needs one, which apple and
            // cherry both have.
            Assert.Equal(new[] { "apple" }, Keys(_cache.GetObjectsByAllTags(new[] { red, round }, "fruit")));
            Assert.Equal(new[] { "apple", "cherry" }, Keys(_cache.GetObjectsByAnyTag(new[] { round, red }, "fruit")));
            // The ball is also tagged round, but it lives in region "toys", so a query in "fruit"
            // returns only the apple.
            Assert.Equal(new[] { "apple" }, Keys(_cache.GetObjectsByTag(round, "fruit")));
            Assert.Equal("C", ((Item)_cache.GetObjectsByTag(red, "fruit").Single(kv => kv.Key == "cherry").Value).Name);
        }

        [Fact]
        public void RegionsKeepTheirObjectsApartAndClearAlone()
        {
            _cache.Put("k", "in region", "r1");
            _cache.Put("k", "outside");
            Assert.Equal("in region", _cache.Get("k", "r1"));

            var inRegion = _cache.GetObjectsInRegion("r1").ToList();
            Assert.Equal("k", inRegion.Single().Key);
            Assert.Equal("in region", inRegion.Single().Value);

            // ClearRegion empties only "r1"; the copy of "k" outside any region survives.
            _cache.ClearRegion("r1");
            Assert.Null(_cache.Get("k", "r1"));
            Assert.Equal("outside", _cache.Get("k"));
        }

        [Fact]
        public void NotificationsReportItemChangesAndRegionOperations()
        {
            var seen = new List<string>();
            // A missing region or key is written as an empty string, which is why item entries
            // hold a double space and the region entry ends in a space.
            DataCacheNotificationCallback record = (cache, region, key, version, op, nd) =>
            {
                lock (seen) seen.Add(op + " " + (region ?? "") + " " + (key ?? ""));
            };
            // Registering a callback while notifications are still disabled throws
            // NotSupportedException.
            Assert.Throws<NotSupportedException>(() => _cache.AddItemLevelCallback("k", DataCacheOperations.AddItem, record));
            _cache.PollInterval = 1;
            _cache.NotificationsEnabled = true;
            try
            {
                _cache.AddItemLevelCallback("k", DataCacheOperations.AddItem | DataCacheOperations.ReplaceItem | DataCacheOperations.RemoveItem, record);
                _cache.AddRegionLevelCallback("r2", DataCacheOperations.ClearRegion, record);
                _cache.Put("k", 1);
                _cache.Put("k", 2);
                // No callback watches "other", so any entry for it would break the exact
                // comparison below.
                _cache.Put("other", 3);
                _cache.Remove("k");
                _cache.ClearRegion("r2");

                string[] expected = { "AddItem  k", "ReplaceItem  k", "RemoveItem  k", "ClearRegion r2 " };
                var until = DateTime.UtcNow.AddSeconds(20);
                while (DateTime.UtcNow < until && !expected.All(x => Seen(seen).Contains(x))) Thread.Sleep(100);
                // Distinct tolerates repeated deliveries, but the sorted comparison still fails on
                // any unexpected operation, region or key.
                Assert.Equal(expected.OrderBy(x => x), Seen(seen).Distinct().OrderBy(x => x));
            }
            finally
            {
                _cache.NotificationsEnabled = false;
            }
        }

        [Fact]
        public void ACallbackThatFailsGetsItsNotificationAgain()
        {
            var seen = new List<string>();
            var failed = false;
            DataCacheNotificationCallback record = (cache, region, key, version, op, nd) =>
            {
                lock (seen)
                {
                    // The first call throws, so only a redelivered notification can be recorded;
                    // failed is read and set under the same lock as the list.
                    if (!failed)
                    {
                        failed = true;
                        throw new InvalidOperationException("not ready");
                    }
                    seen.Add(op + " " + key);
                }
            };
            _cache.PollInterval = 1;
            _cache.NotificationsEnabled = true;
            try
            {
                _cache.AddItemLevelCallback("k", DataCacheOperations.AddItem, record);
                _cache.Put("k", 1);

                var until = DateTime.UtcNow.AddSeconds(20);
                while (DateTime.UtcNow < until && Seen(seen).Count == 0) Thread.Sleep(100);
                Assert.Equal(new[] { "AddItem k" }, Seen(seen).Distinct());
            }
            finally
            {
                _cache.NotificationsEnabled = false;
            }
        }

        [Serializable]
        public class Item
        {
            public string Name;
        }

        /// <summary>
        /// Returns a copy taken under the lock, so callers can enumerate it while callbacks keep
        /// adding.
        /// </summary>
        private static List<string> Seen(List<string> seen)
        {
            lock (seen) return seen.ToList();
        }

        /// <summary>
        /// Sorting makes the assertions independent of the order in which the store returns
        /// objects.
        /// </summary>
        private static string[] Keys(IEnumerable<KeyValuePair<string, object>> found)
        {
            return found.Select(kv => kv.Key).OrderBy(k => k).ToArray();
        }
    }
}
