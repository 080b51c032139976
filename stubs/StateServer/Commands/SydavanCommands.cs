// Stand-in for the in-memory data grid server: the commands of the older grid client
// (stubs/Sydavan.Client), "SYD.*". They work on the same namespaces and objects as the other
// commands and add what the older API needs: application names, key texts, status codes instead of
// waits on locks, version checks, dependencies, index values (kept as tags) and polled event
// notifications. Replies: "OK ..." or "ERR <status code> <base64 message>" (see PROTOCOL.md).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using GridWire;

namespace StateServer
{
    public sealed partial class StoredObject
    {
        public string KeyName;                                  // the text a string key was made from
        public int Priority;
        public List<(uint App, string Key)> Parents = new();    // objects this one depends on
    }

    public sealed partial class Grid
    {
        /// <summary>One recorded change, for event notification requests (SYD.EVNOTIF).</summary>
        public sealed class SydEvent
        {
            public long Seq;
            public uint App, RegionApp;
            public int Partition;
            public byte Type;               // 1 add, 2 replace, 4 remove, 8/16/32 create/remove/clear region
            public byte[] Key;
            public string KeyName;
            public int Version;
        }

        public const int SydEventLogSize = 10000;
        public readonly List<SydEvent> SydEvents = new();
        public readonly HashSet<uint> SydTrackedApps = new();
        public long SydEventSeq;
    }
}

namespace StateServer.Commands
{
    internal static class SydavanCommands
    {
        const uint MaxAppId = 0x0FFFFFFF;
        const uint RegionOpsApp = 0x30000008;
        const int EvHeader = 8, EvEntry = 56, ObjKey = 40, MaxEventsPerReply = 100;

        static string Err(int status, string message) => Wire.Join("ERR", status.ToString(), Wire.B64(message));
        static string NotFound() => Err(-109, "The object does not exist.");
        static string Locked() => Err(-112, "The object is locked.");
        static string Token(string t) => t == "0" || t == "-" ? null : t;
        static string Name(string b64) => b64 == "-" ? null : Wire.Text(b64);

        static Namespace Ns(Session s, string app) => s.Grid.GetNamespace(uint.Parse(app));

        /// <summary>SYD.APPID name → OK appId: the namespace of that name, made on first use.</summary>
        [Command("SYD.APPID")]
        static string AppId(Session s, string[] a)
        {
            var g = s.Grid;
            string name = Wire.Text(a[0]);
            lock (g.Sync)
            {
                var found = g.Namespaces.Values.FirstOrDefault(n => n.Name == name);
                if (found != null) return Wire.Join("OK", found.AppId.ToString());
                uint id = 2166136261;
                foreach (byte b in Encoding.UTF8.GetBytes(name)) id = (id ^ b) * 16777619;
                id &= MaxAppId;                 // the older API's app ids have 28 bits
                while (g.Namespaces.TryGetValue(id, out var taken) && taken.Name != id.ToString()) id = (id + 1) & MaxAppId;
                g.GetNamespace(id).Name = name;
                return Wire.Join("OK", id.ToString());
            }
        }

        /// <summary>SYD.APPNAME appId → OK name (- when the namespace has no name)</summary>
        [Command("SYD.APPNAME")]
        static string AppName(Session s, string[] a)
        {
            lock (s.Grid.Sync)
                return Wire.Join("OK", s.Grid.Namespaces.TryGetValue(uint.Parse(a[0]), out var ns) && ns.Name != a[0] ? Wire.B64(ns.Name) : "-");
        }

        /// <summary>SYD.KEYNAME appId key → OK keyText (- when unknown): from the object, else from a recorded event</summary>
        [Command("SYD.KEYNAME")]
        static string KeyName(Session s, string[] a)
        {
            var g = s.Grid;
            uint app = uint.Parse(a[0]);
            lock (g.Sync)
            {
                string name = g.Namespaces.TryGetValue(app, out var ns) && ns.Objects.TryGetValue(a[1], out var o) ? o.KeyName : null;
                name ??= g.SydEvents.LastOrDefault(e => e.App == app && e.KeyName != null && Wire.B64(e.Key) == a[1])?.KeyName;
                return Wire.Join("OK", Wire.B64(name));
            }
        }

        /// <summary>
        /// SYD.PUT appId key flags timeoutSec lockToken version priority keyText parents tags value → OK version added(0|1) lockToken.
        /// Flags: c create only, x update only (under the caller's lock), a absolute timeout, v version must match,
        /// u release the lock, l lock after writing. Parents: appId:key,... Tags: base64 tags, comma separated.
        /// </summary>
        [Command("SYD.PUT")]
        static string Put(Session s, string[] a)
        {
            var g = s.Grid;
            var ns = Ns(s, a[0]);
            string key = a[1], flags = a[2], token = Token(a[4]);
            lock (g.Sync)
            {
                var now = DateTime.UtcNow;
                bool exists = ns.Objects.TryGetValue(key, out var o);
                if (exists && o.LockToken != null && o.LockToken != token) return Locked();
                if (flags.Contains('c') && exists) return Err(-108, "The object already exists.");
                if ((flags.Contains('x') || flags.Contains('v')) && !exists) return NotFound();
                if (flags.Contains('x') && (token == null || o.LockToken != token)) return Err(-112, "The object's lock was lost.");
                if (flags.Contains('v') && o.Version != long.Parse(a[5])) return Err(-120, "The object's version has changed.");
                if (!exists)
                {
                    o = new StoredObject { Key = key, Created = now };
                    ns.Objects[key] = o;
                }
                o.Value = Wire.Bytes(a[10]);
                if (!flags.Contains('x'))
                {
                    o.Timeout = TimeSpan.FromSeconds(long.Parse(a[3]));
                    o.TimeoutType = flags.Contains('a') ? "Absolute" : "Sliding";
                    o.Priority = int.Parse(a[6]);
                    o.KeyName = Name(a[7]) ?? o.KeyName;
                    o.Parents = a[8] == "-" ? new() : a[8].Split(',').Select(p => (uint.Parse(p.Split(':')[0]), p.Split(':')[1])).ToList();
                    o.Tags = a[9] == "-" ? new() : new HashSet<string>(a[9].Split(','));
                }
                o.ExpiresAt = o.Timeout > TimeSpan.Zero ? now + o.Timeout : DateTime.MaxValue;
                o.Updated = now;
                o.UpdateCount++;
                o.Version++;
                if (flags.Contains('u')) o.LockToken = null;
                if (flags.Contains('l')) { o.LockToken = Guid.NewGuid().ToString("N"); o.LockExpires = now + Grid.LockLifetime; }
                Record(g, ns.AppId, o, exists ? (byte)2 : (byte)1);
                if (exists) RemoveDependents(g, ns.AppId, key);
                if (ns.AppId == RegionOpsApp) RecordRegionOp(g, Wire.Bytes(key));
                g.Pulse();
                return Wire.Join("OK", o.Version.ToString(), exists ? "0" : "1", o.LockToken ?? "-");
            }
        }

        /// <summary>SYD.GET appId key flags lockToken → OK version lockToken value. Flags: l lock, t touch, k read even if locked.</summary>
        [Command("SYD.GET")]
        static string Get(Session s, string[] a)
        {
            var g = s.Grid;
            var ns = Ns(s, a[0]);
            string token = Token(a[3]);
            lock (g.Sync)
            {
                if (!ns.Objects.TryGetValue(a[1], out var o)) return NotFound();
                var now = DateTime.UtcNow;
                bool lockIt = a[2].Contains('l');
                if (o.LockToken != null && o.LockToken != token && (lockIt || !a[2].Contains('k'))) return Locked();
                if (lockIt && o.LockToken == null) { o.LockToken = Guid.NewGuid().ToString("N"); o.LockExpires = now + Grid.LockLifetime; g.Pulse(); }
                o.ReadCount++;
                if (a[2].Contains('t')) o.Touch(now);
                return Wire.Join("OK", o.Version.ToString(), lockIt ? o.LockToken : "-", Wire.B64(o.Value));
            }
        }

        /// <summary>SYD.META appId key → OK version size timeoutSec absolute(0|1) priority createdTicks updatedTicks locked(0|1) parents</summary>
        [Command("SYD.META")]
        static string Meta(Session s, string[] a)
        {
            var g = s.Grid;
            var ns = Ns(s, a[0]);
            lock (g.Sync)
            {
                if (!ns.Objects.TryGetValue(a[1], out var o)) return NotFound();
                string parents = o.Parents.Count == 0 ? "-" : string.Join(",", o.Parents.Select(p => p.App + ":" + p.Key));
                return Wire.Join("OK", o.Version.ToString(), o.Value.Length.ToString(), ((long)o.Timeout.TotalSeconds).ToString(),
                    o.TimeoutType == "Absolute" ? "1" : "0", o.Priority.ToString(), o.Created.Ticks.ToString(), o.Updated.Ticks.ToString(),
                    o.LockToken == null ? "0" : "1", parents);
            }
        }

        /// <summary>SYD.SETMETA appId key lockToken timeoutSec absolute(0|1) priority unlock(0|1) → OK (the caller must hold the lock)</summary>
        [Command("SYD.SETMETA")]
        static string SetMeta(Session s, string[] a)
        {
            var g = s.Grid;
            var ns = Ns(s, a[0]);
            lock (g.Sync)
            {
                if (!ns.Objects.TryGetValue(a[1], out var o)) return NotFound();
                if (o.LockToken == null || o.LockToken != Token(a[2])) return Err(-112, "The object's lock was lost.");
                o.Timeout = TimeSpan.FromSeconds(long.Parse(a[3]));
                o.TimeoutType = a[4] == "1" ? "Absolute" : "Sliding";
                o.ExpiresAt = o.Timeout > TimeSpan.Zero ? DateTime.UtcNow + o.Timeout : DateTime.MaxValue;
                o.Priority = int.Parse(a[5]);
                if (a[6] == "1") { o.LockToken = null; g.Pulse(); }
                return "OK";
            }
        }

        /// <summary>SYD.TOUCH appId key timeoutSec → OK: a new timeout, counted from now</summary>
        [Command("SYD.TOUCH")]
        static string Touch(Session s, string[] a)
        {
            var g = s.Grid;
            var ns = Ns(s, a[0]);
            lock (g.Sync)
            {
                if (!ns.Objects.TryGetValue(a[1], out var o)) return NotFound();
                o.Timeout = TimeSpan.FromSeconds(long.Parse(a[2]));
                o.ExpiresAt = o.Timeout > TimeSpan.Zero ? DateTime.UtcNow + o.Timeout : DateTime.MaxValue;
                return "OK";
            }
        }

        /// <summary>SYD.LOCK appId key lockToken → OK lockToken (a new lock, or the caller's lock renewed)</summary>
        [Command("SYD.LOCK")]
        static string Lock(Session s, string[] a)
        {
            var g = s.Grid;
            var ns = Ns(s, a[0]);
            string token = Token(a[2]);
            lock (g.Sync)
            {
                if (!ns.Objects.TryGetValue(a[1], out var o)) return NotFound();
                if (o.LockToken != null && o.LockToken != token) return Locked();
                o.LockToken ??= Guid.NewGuid().ToString("N");
                o.LockExpires = DateTime.UtcNow + Grid.LockLifetime;
                g.Pulse();
                return Wire.Join("OK", o.LockToken);
            }
        }

        /// <summary>SYD.UNLOCK appId key lockToken → OK</summary>
        [Command("SYD.UNLOCK")]
        static string Unlock(Session s, string[] a)
        {
            var g = s.Grid;
            var ns = Ns(s, a[0]);
            lock (g.Sync)
            {
                if (!ns.Objects.TryGetValue(a[1], out var o)) return NotFound();
                if (o.LockToken != null && o.LockToken != Token(a[2])) return Locked();
                o.LockToken = null;
                g.Pulse();
                return "OK";
            }
        }

        /// <summary>SYD.DEL appId key lockToken flags version → OK. Flags: f remove even if locked, v version must match.</summary>
        [Command("SYD.DEL")]
        static string Delete(Session s, string[] a)
        {
            var g = s.Grid;
            var ns = Ns(s, a[0]);
            lock (g.Sync)
            {
                if (!ns.Objects.TryGetValue(a[1], out var o)) return NotFound();
                if (!a[3].Contains('f') && o.LockToken != null && o.LockToken != Token(a[2])) return Locked();
                if (a[3].Contains('v') && o.Version != long.Parse(a[4])) return Err(-120, "The object's version has changed.");
                Remove(g, ns, o);
                return "OK";
            }
        }

        /// <summary>SYD.CLEAR appId|* → OK count</summary>
        [Command("SYD.CLEAR")]
        static string Clear(Session s, string[] a)
        {
            var g = s.Grid;
            lock (g.Sync)
            {
                var spaces = a[0] == "*" ? g.Namespaces.Values.ToList() : new List<Namespace> { Ns(s, a[0]) };
                int n = 0;
                foreach (var ns in spaces)
                    foreach (var o in ns.Objects.Values.ToList())
                        if (ns.Objects.ContainsKey(o.Key)) { Remove(g, ns, o); n++; }
                return Wire.Join("OK", n.ToString());
            }
        }

        /// <summary>
        /// SYD.QUERY appId|* condition... → OK appId:key:keyText... Each condition is all|tag|tag... or any|tag|tag...
        /// (tags base64); an object matches when it meets every condition.
        /// </summary>
        [Command("SYD.QUERY")]
        static string Query(Session s, string[] a)
        {
            var g = s.Grid;
            var conditions = a.Skip(1).Select(c => c.Split('|')).ToList();
            lock (g.Sync)
            {
                var spaces = a[0] == "*" ? g.Namespaces.Values.ToList() : new List<Namespace> { Ns(s, a[0]) };
                var found = spaces.SelectMany(ns => ns.Objects.Values
                    .Where(o => conditions.All(c => c[0] == "all" ? c.Skip(1).All(o.Tags.Contains) : c.Skip(1).Any(o.Tags.Contains)))
                    .Select(o => ns.AppId + ":" + o.Key + ":" + Wire.B64(o.KeyName)));
                return Wire.Join(new[] { "OK" }.Concat(found).ToArray());
            }
        }

        /// <summary>
        /// SYD.EVNOTIF appId requestKey request flags → OK reply moreFlags stale(0|1). The request is an event header
        /// (entry count, last reply id) and one 56-byte entry a registration (scope, event types, registration id,
        /// 40-byte object key); the reply has the same layout, one entry an event newer than the request's reply id
        /// in the request key's partition. Entries with registration id 0 switch event recording on for their app.
        /// </summary>
        [Command("SYD.EVNOTIF")]
        static string EventNotifications(Session s, string[] a)
        {
            var g = s.Grid;
            byte[] req = Wire.Bytes(a[2]);
            byte[] reqKey = Wire.Bytes(a[1]);
            int partition = Partition(reqKey);
            int count = BitConverter.ToInt32(req, 0);
            long since = BitConverter.ToInt32(req, 4);
            var regs = new List<(byte Scope, byte Types, int RegId, uint App, byte[] Key)>();
            for (int i = 0; i < count; i++)
            {
                int at = EvHeader + i * EvEntry;
                var key = new byte[BitConverter.ToInt32(req, at + 20) == 16 ? 16 : 32];
                Array.Copy(req, at + 24, key, 0, key.Length);
                regs.Add((req[at], req[at + 1], BitConverter.ToInt32(req, at + 4), BitConverter.ToUInt32(req, at + 16), key));
            }
            var reply = new MemoryStream();
            int more = 0;
            bool stale;
            long last;
            lock (g.Sync)
            {
                g.SydTrackedApps.Add(uint.Parse(a[0]));
                foreach (var r in regs) g.SydTrackedApps.Add(r.App);
                stale = since > 0 && g.SydEvents.Count > 0 && g.SydEvents[0].Seq > since + 1;
                last = since;
                var entries = new List<(Grid.SydEvent E, int RegId, byte Scope)>();
                foreach (var e in g.SydEvents.Where(e => e.Seq > since && e.Partition == partition))
                {
                    if (entries.Count >= MaxEventsPerReply) { more = 8; break; }
                    foreach (var r in regs.Where(r => r.RegId != 0 && (r.Types & e.Type) != 0))
                    {
                        bool regionOp = e.Type >= 8;
                        bool app = regionOp ? (r.App == e.App || r.App == e.RegionApp) : r.App == e.App;
                        if (app && (r.Scope != 3 || regionOp || r.Key.SequenceEqual(e.Key))) entries.Add((e, r.RegId, r.Scope));
                    }
                    last = e.Seq;
                }
                if (more == 0) last = Math.Max(last, g.SydEventSeq);
                var w = new BinaryWriter(reply);
                w.Write(entries.Count);
                w.Write((int)last);
                foreach (var (e, regId, scope) in entries)
                {
                    w.Write(scope);
                    w.Write(e.Type);
                    w.Write((ushort)0);
                    w.Write(regId);
                    w.Write(e.Version);
                    w.Write(e.RegionApp);
                    var objKey = new byte[ObjKey];
                    BitConverter.GetBytes(e.App).CopyTo(objKey, 0);
                    BitConverter.GetBytes(e.Key.Length).CopyTo(objKey, 4);
                    e.Key.CopyTo(objKey, 8);
                    w.Write(objKey);
                }
            }
            return Wire.Join("OK", Wire.B64(reply.ToArray()), more.ToString(), stale ? "1" : "0");
        }

        static int Partition(byte[] key) => BitConverter.ToUInt16(key, 0) % Wire.PartitionCount;

        /// <summary>Removes an object (under Sync), its dependents, and records the removal.</summary>
        static void Remove(Grid g, Namespace ns, StoredObject o)
        {
            g.RemoveObject(ns, o);
            Record(g, ns.AppId, o, 4);
            RemoveDependents(g, ns.AppId, o.Key);
        }

        static void RemoveDependents(Grid g, uint app, string key)
        {
            foreach (var ns in g.Namespaces.Values.ToList())
                foreach (var child in ns.Objects.Values.Where(c => c.Parents.Contains((app, key))).ToList())
                    if (ns.Objects.ContainsKey(child.Key)) Remove(g, ns, child);
        }

        /// <summary>Records a change of an object in an app that event requests follow (under Sync).</summary>
        static void Record(Grid g, uint app, StoredObject o, byte type)
        {
            if (!g.SydTrackedApps.Contains(app)) return;
            byte[] key = Wire.Bytes(o.Key);
            Add(g, new Grid.SydEvent { App = app, Partition = Partition(key), Type = type, Key = key, KeyName = o.KeyName, Version = (int)o.Version });
        }

        /// <summary>A region operation is a write in the region-ops app whose key holds partition, cache app, operation and region app.</summary>
        static void RecordRegionOp(Grid g, byte[] key)
        {
            uint cacheApp = BitConverter.ToUInt32(key, 4);
            if (!g.SydTrackedApps.Contains(cacheApp)) return;
            Add(g, new Grid.SydEvent
            {
                App = cacheApp, RegionApp = BitConverter.ToUInt32(key, 12), Partition = Partition(key),
                Type = key[8], Key = key,
            });
        }

        static void Add(Grid g, Grid.SydEvent e)
        {
            e.Seq = ++g.SydEventSeq;
            g.SydEvents.Add(e);
            if (g.SydEvents.Count > Grid.SydEventLogSize) g.SydEvents.RemoveAt(0);
        }
    }
}
