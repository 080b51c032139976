// Stand-in for the in-memory data grid server: the object commands of the grid client (see PROTOCOL.md).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GridWire;

namespace StateServer.Commands
{
    internal static class CacheCommands
    {
        [Command("PING")]
        static string Ping(Session s, string[] a) => "OK";

        /// <summary>NS appId name: names a namespace (for management listings).</summary>
        [Command("NS")]
        static string Ns(Session s, string[] a)
        {
            var ns = s.Grid.GetNamespace(uint.Parse(a[0]));
            lock (s.Grid.Sync) ns.Name = Wire.Text(a[1]);
            return "OK";
        }

        /// <summary>
        /// Waits (outside Sync) until the object is absent, unlocked, or locked with <paramref name="token"/>;
        /// returns the object (or null) under Sync held by the caller's lock statement afterwards.
        /// </summary>
        static async Task<bool> WaitForLockAsync(Grid g, Namespace ns, string key, string token)
        {
            DateTime deadline = DateTime.UtcNow + Grid.LockWait;
            while (true)
            {
                Task change;
                lock (g.Sync)
                {
                    if (!ns.Objects.TryGetValue(key, out var o) || o.LockToken == null || o.LockToken == token) return true;
                    change = g.NextChange;
                }
                var left = deadline - DateTime.UtcNow;
                if (left <= TimeSpan.Zero) return false;
                await Task.WhenAny(change, Task.Delay(left));
            }
        }

        static string NewToken() => Guid.NewGuid().ToString("N");

        static string Lock(Grid g, StoredObject o, DateTime now)
        {
            o.LockToken = NewToken();
            o.LockExpires = now + Grid.LockLifetime;
            return o.LockToken;
        }

        static void ApplyPolicy(StoredObject o, string[] a, int at, DateTime now)
        {
            // timeoutMs timeoutType backingStoreMode backingStoreIntervalMs
            o.Timeout = TimeSpan.FromMilliseconds(long.Parse(a[at]));
            o.TimeoutType = a[at + 1];
            o.BackingStoreMode = a[at + 2];
            o.BackingStoreInterval = TimeSpan.FromMilliseconds(long.Parse(a[at + 3]));
            o.ExpiresAt = o.Timeout > TimeSpan.Zero ? now + o.Timeout : DateTime.MaxValue;
        }

        internal static void Written(Grid g, Namespace ns, StoredObject o, DateTime now)
        {
            o.Updated = now;
            o.UpdateCount++;
            o.Version++;
            o.Touch(now);
            if (g.FindListener("STORE", ns.AppId.ToString()) != null && o.StoreDueAt == DateTime.MaxValue)
                o.StoreDueAt = now + o.BackingStoreInterval;
            g.Pulse();
        }

        /// <summary>READ appId key exclusive(0|1) knownVersion(-1: none) → Retrieved version lockToken value | NotModified version | NotFound | Timeout</summary>
        [Command("READ")]
        static async Task<string> Read(Session s, string[] a)
        {
            var g = s.Grid;
            var ns = g.GetNamespace(uint.Parse(a[0]));
            bool exclusive = a[2] == "1";
            long known = long.Parse(a[3]);
            while (true)
            {
                if (exclusive && !await WaitForLockAsync(g, ns, a[1], null)) return "Timeout";
                lock (g.Sync)
                {
                    if (!ns.Objects.TryGetValue(a[1], out var o)) return "NotFound";
                    if (exclusive && o.LockToken != null) continue;
                    var now = DateTime.UtcNow;
                    o.ReadCount++;
                    o.Touch(now);
                    if (!exclusive && known >= 0 && known == o.Version) return Wire.Join("NotModified", o.Version.ToString());
                    string token = exclusive ? Lock(g, o, now) : "-";
                    return Wire.Join("Retrieved", o.Version.ToString(), token, Wire.B64(o.Value));
                }
            }
        }

        /// <summary>ADD appId key value exclusive(0|1) policy(4) → Added version lockToken | AlreadyExistsError</summary>
        [Command("ADD")]
        static string Add(Session s, string[] a)
        {
            var g = s.Grid;
            var ns = g.GetNamespace(uint.Parse(a[0]));
            lock (g.Sync)
            {
                if (ns.Objects.ContainsKey(a[1])) return "AlreadyExistsError";
                var now = DateTime.UtcNow;
                var o = new StoredObject { Key = a[1], Value = Wire.Bytes(a[2]), Created = now };
                ApplyPolicy(o, a, 4, now);
                ns.Objects[a[1]] = o;
                Written(g, ns, o, now);
                string token = a[3] == "1" ? Lock(g, o, now) : "-";
                return Wire.Join("Added", o.Version.ToString(), token);
            }
        }

        /// <summary>PUT appId key value policy(4) → Added version | Updated version | Timeout (add or update)</summary>
        [Command("PUT")]
        static async Task<string> Put(Session s, string[] a)
        {
            var g = s.Grid;
            var ns = g.GetNamespace(uint.Parse(a[0]));
            while (true)
            {
                if (!await WaitForLockAsync(g, ns, a[1], null)) return "Timeout";
                lock (g.Sync)
                {
                    var now = DateTime.UtcNow;
                    if (ns.Objects.TryGetValue(a[1], out var o))
                    {
                        if (o.LockToken != null) continue;
                        o.Value = Wire.Bytes(a[2]);
                        Written(g, ns, o, now);
                        return Wire.Join("Updated", o.Version.ToString());
                    }
                    o = new StoredObject { Key = a[1], Value = Wire.Bytes(a[2]), Created = now };
                    ApplyPolicy(o, a, 3, now);
                    ns.Objects[a[1]] = o;
                    Written(g, ns, o, now);
                    return Wire.Join("Added", o.Version.ToString());
                }
            }
        }

        /// <summary>UPDATE appId key value lockToken(-: none) release(0|1) → Updated version | NotFound | Timeout</summary>
        [Command("UPDATE")]
        static async Task<string> Update(Session s, string[] a)
        {
            var g = s.Grid;
            var ns = g.GetNamespace(uint.Parse(a[0]));
            string token = a[3] == "-" ? null : a[3];
            while (true)
            {
                if (!await WaitForLockAsync(g, ns, a[1], token)) return "Timeout";
                lock (g.Sync)
                {
                    if (!ns.Objects.TryGetValue(a[1], out var o)) return "NotFound";
                    if (o.LockToken != null && o.LockToken != token) continue;
                    o.Value = Wire.Bytes(a[2]);
                    if (a[4] == "1") o.LockToken = null;
                    Written(g, ns, o, DateTime.UtcNow);
                    return Wire.Join("Updated", o.Version.ToString());
                }
            }
        }

        /// <summary>UNLOCK appId key lockToken → Updated version | NotFound. A token that no longer holds the lock is ignored.</summary>
        [Command("UNLOCK")]
        static string Unlock(Session s, string[] a)
        {
            var g = s.Grid;
            var ns = g.GetNamespace(uint.Parse(a[0]));
            lock (g.Sync)
            {
                if (!ns.Objects.TryGetValue(a[1], out var o)) return "NotFound";
                if (o.LockToken == a[2]) { o.LockToken = null; g.Pulse(); }
                return Wire.Join("Updated", o.Version.ToString());
            }
        }

        /// <summary>REMOVE appId key lockToken(-: none) → Removed | NotFound | Timeout</summary>
        [Command("REMOVE")]
        static async Task<string> Remove(Session s, string[] a)
        {
            var g = s.Grid;
            var ns = g.GetNamespace(uint.Parse(a[0]));
            string token = a[2] == "-" ? null : a[2];
            while (true)
            {
                if (!await WaitForLockAsync(g, ns, a[1], token)) return "Timeout";
                lock (g.Sync)
                {
                    if (!ns.Objects.TryGetValue(a[1], out var o)) return "NotFound";
                    if (o.LockToken != null && o.LockToken != token) continue;
                    g.RemoveObject(ns, o);
                    return "Removed";
                }
            }
        }

        /// <summary>CLEAR appId → Removed count</summary>
        [Command("CLEAR")]
        static string Clear(Session s, string[] a)
        {
            var g = s.Grid;
            var ns = g.GetNamespace(uint.Parse(a[0]));
            lock (g.Sync)
            {
                var all = ns.Objects.Values.ToList();
                foreach (var o in all) g.RemoveObject(ns, o);
                return Wire.Join("Removed", all.Count.ToString());
            }
        }

        /// <summary>META appId key → Retrieved size version createdUnixMs updatedUnixMs timeoutMs timeoutType locked(0|1) readCount updateCount backingStoreMode backingStoreIntervalMs | NotFound</summary>
        [Command("META")]
        static string Meta(Session s, string[] a)
        {
            var g = s.Grid;
            var ns = g.GetNamespace(uint.Parse(a[0]));
            lock (g.Sync)
            {
                if (!ns.Objects.TryGetValue(a[1], out var o)) return "NotFound";
                return Wire.Join("Retrieved", o.Value.Length.ToString(), o.Version.ToString(),
                    new DateTimeOffset(o.Created).ToUnixTimeMilliseconds().ToString(), new DateTimeOffset(o.Updated).ToUnixTimeMilliseconds().ToString(),
                    ((long)o.Timeout.TotalMilliseconds).ToString(), o.TimeoutType, o.LockToken == null ? "0" : "1",
                    o.ReadCount.ToString(), o.UpdateCount.ToString(), o.BackingStoreMode, ((long)o.BackingStoreInterval.TotalMilliseconds).ToString());
            }
        }

        /// <summary>TAGS appId key tag... → Updated version | NotFound (replaces the object's tags; tags are base64)</summary>
        [Command("TAGS")]
        static string Tags(Session s, string[] a)
        {
            var g = s.Grid;
            var ns = g.GetNamespace(uint.Parse(a[0]));
            lock (g.Sync)
            {
                if (!ns.Objects.TryGetValue(a[1], out var o)) return "NotFound";
                o.Tags = new HashSet<string>(a.Skip(2));
                return Wire.Join("Updated", o.Version.ToString());
            }
        }

        /// <summary>KEYS appId [any|all tag...] → OK key... (the keys of the namespace's objects, optionally those with any/all of the tags)</summary>
        [Command("KEYS")]
        static string Keys(Session s, string[] a)
        {
            var g = s.Grid;
            var ns = g.GetNamespace(uint.Parse(a[0]));
            var tags = a.Skip(2).ToList();
            lock (g.Sync)
            {
                var keys = ns.Objects.Values
                    .Where(o => a.Length < 2 || (a[1] == "all" ? tags.All(o.Tags.Contains) : tags.Any(o.Tags.Contains)))
                    .Select(o => o.Key);
                return Wire.Join(new[] { "OK" }.Concat(keys).ToArray());
            }
        }

        /// <summary>COUNT appId → OK count</summary>
        [Command("COUNT")]
        static string Count(Session s, string[] a)
        {
            var ns = s.Grid.GetNamespace(uint.Parse(a[0]));
            lock (s.Grid.Sync) return Wire.Join("OK", ns.Objects.Count.ToString());
        }

        /// <summary>
        /// SINVOKE appId key Get|Increment payload → InvokeCompleted value. Get: the object's value, empty when it is not held.
        /// Increment: acknowledges the REST connector's answers that the last Get returned, and answers those left (see RestConnectorAnswers).
        /// </summary>
        [Command("SINVOKE")]
        static async Task<string> ServerInvoke(Session s, string[] a)
        {
            var g = s.Grid;
            var ns = g.GetNamespace(uint.Parse(a[0]));
            if (!await WaitForLockAsync(g, ns, a[1], null)) return "Timeout";
            lock (g.Sync)
            {
                ns.Objects.TryGetValue(a[1], out var o);
                switch (a[2])
                {
                    case "Get":
                        if (o != null) o.AnswersRead = o.AnswerCount;
                        return Wire.Join("InvokeCompleted", Wire.B64(o?.Value));
                    case "Increment":
                        return Wire.Join("InvokeCompleted", Wire.B64(o == null ? null : RestConnectorAnswers.Acknowledge(g, ns, o)));
                    default:
                        return Wire.Join("NotSupported");
                }
            }
        }
    }
}
