// Stand-in for the in-memory data grid server's store: namespaces (app id → objects with key, bytes,
// version, lock token, timeout, tags), invocation grids, event listeners and their subscriptions,
// and the service log. Every field is read and changed under Sync. Partial, so command files can add
// what they keep.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GridWire;

namespace StateServer
{
    public sealed partial class StoredObject
    {
        public string Key;                 // base64 key bytes, as on the wire
        public byte[] Value;
        public long Version;
        public string LockToken;           // null when not locked
        public DateTime LockExpires;
        public TimeSpan Timeout;           // zero: never expires
        public string TimeoutType = "Absolute";
        public DateTime ExpiresAt = DateTime.MaxValue;
        public string BackingStoreMode = "None";
        public TimeSpan BackingStoreInterval;
        public DateTime StoreDueAt = DateTime.MaxValue;
        public HashSet<string> Tags = new();
        public DateTime Created, Updated;
        public long ReadCount, UpdateCount;

        /// <summary>A read or write restarts a sliding timeout.</summary>
        public void Touch(DateTime now)
        {
            if (Timeout > TimeSpan.Zero && TimeoutType == "Sliding") ExpiresAt = now + Timeout;
        }
    }

    public sealed partial class Namespace
    {
        public uint AppId;
        public string Name;
        public readonly Dictionary<string, StoredObject> Objects = new();
    }

    public sealed partial class InvocationGridRecord
    {
        public uint Id;
        public string Name;
        public int DeploymentType;         // 0 Binary, 1 ZipArchive, 2 ContentRootPath, 3 AttachRunningWorker
        public string CodeLocation, ExecutableName, Arguments;
        public byte[] StartupParameters = Array.Empty<byte>(), Zip = Array.Empty<byte>();
        public bool EnableSimulationSupport;
        public readonly HashSet<int> WorkerPids = new();
        public int BootstrapperExitCode = -1;
    }

    public sealed partial class Grid
    {
        /// <summary>How long a caller waits for another caller's exclusive lock.</summary>
        public static TimeSpan LockWait = TimeSpan.FromSeconds(10);
        /// <summary>How long an exclusive lock lasts when its holder never releases it.</summary>
        public static TimeSpan LockLifetime = TimeSpan.FromSeconds(90);
        /// <summary>How long the grid waits for a worker's event handler.</summary>
        public static TimeSpan HandlerWait = TimeSpan.FromSeconds(30);

        public readonly object Sync = new();
        public readonly Dictionary<uint, Namespace> Namespaces = new();
        public readonly Dictionary<uint, InvocationGridRecord> InvocationGrids = new();
        /// <summary>"KIND id name" → listeners, in the order they subscribed.</summary>
        public readonly Dictionary<string, List<Session>> Subscriptions = new();
        public readonly List<string> ServiceLog = new();
        TaskCompletionSource _changed = new(TaskCreationOptions.RunContinuationsAsynchronously);
        long _nextListener;

        public Server Server { get; }
        public Grid(Server server) { Server = server; }

        public Namespace GetNamespace(uint appId)
        {
            lock (Sync)
            {
                if (!Namespaces.TryGetValue(appId, out var ns)) Namespaces[appId] = ns = new Namespace { AppId = appId, Name = appId.ToString() };
                return ns;
            }
        }

        /// <summary>Completes the task that lock waiters hold; call under Sync after a change of a lock or an object.</summary>
        public void Pulse()
        {
            var old = _changed;
            _changed = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            old.TrySetResult();
        }

        /// <summary>A task that completes at the next <see cref="Pulse"/>; take it under Sync.</summary>
        public Task NextChange => _changed.Task;

        public void Log(string message)
        {
            string line = $"{DateTime.UtcNow:O} {message}";
            lock (Sync) ServiceLog.Add(line);
            Console.WriteLine(line);
        }

        #region Listeners and events

        /// <summary>Listener id → its session.</summary>
        public readonly Dictionary<string, Session> Listeners = new();

        public string AddListener(Session s)
        {
            lock (Sync)
            {
                string id = "L" + (++_nextListener);
                Listeners[id] = s;
                return id;
            }
        }

        public void Subscribe(Session s, string kind, string id, string name)
        {
            lock (Sync)
            {
                string key = kind + " " + id + " " + name;
                if (!Subscriptions.TryGetValue(key, out var list)) Subscriptions[key] = list = new List<Session>();
                if (!list.Contains(s)) list.Add(s);
            }
        }

        /// <summary>The first live listener subscribed to the event, or null.</summary>
        public Session FindListener(string kind, string id, string name = "-")
        {
            lock (Sync)
                return Subscriptions.TryGetValue(kind + " " + id + " " + name, out var list) ? list.FirstOrDefault(l => !l.Closed) : null;
        }

        public List<Session> FindListeners(string kind, string id, string name = "-")
        {
            lock (Sync)
                return Subscriptions.TryGetValue(kind + " " + id + " " + name, out var list) ? list.Where(l => !l.Closed).ToList() : new List<Session>();
        }

        public void RemoveListener(Session s)
        {
            lock (Sync)
            {
                foreach (var list in Subscriptions.Values) list.Remove(s);
                if (s.ListenerId != null) Listeners.Remove(s.ListenerId);
                foreach (var ig in InvocationGrids.Values) ig.WorkerPids.Remove(s.ProcessId);
            }
        }

        #endregion

        #region Timers: expiration, backing-store events, lock lifetime

        internal void StartTimers(CancellationToken stop) => _ = Task.Run(async () =>
        {
            while (!stop.IsCancellationRequested)
            {
                try { await Task.Delay(100, stop); } catch (OperationCanceledException) { return; }
                try { await TickAsync(); } catch (Exception e) { Log("Timer error: " + e.Message); }
            }
        });

        async Task TickAsync()
        {
            var now = DateTime.UtcNow;
            var expired = new List<(Namespace ns, StoredObject obj)>();
            var due = new List<(Namespace ns, StoredObject obj, byte[] value)>();
            lock (Sync)
            {
                foreach (var ns in Namespaces.Values)
                    foreach (var obj in ns.Objects.Values)
                    {
                        if (obj.LockToken != null && obj.LockExpires <= now) { obj.LockToken = null; Pulse(); }
                        if (obj.ExpiresAt <= now && obj.LockToken == null) { obj.ExpiresAt = DateTime.MaxValue; expired.Add((ns, obj)); }
                        if (obj.StoreDueAt <= now) { obj.StoreDueAt = DateTime.MaxValue; due.Add((ns, obj, obj.Value)); }
                    }
            }
            foreach (var (ns, obj, value) in due)
            {
                var l = FindListener("STORE", ns.AppId.ToString());
                if (l != null) await l.SendEventAsync("STORE", ns.AppId.ToString(), null, new[] { obj.Key, Wire.B64(value) }, HandlerWait);
            }
            foreach (var (ns, obj) in expired) await ExpireAsync(ns, obj);
        }

        async Task ExpireAsync(Namespace ns, StoredObject obj)
        {
            string disposition = "Remove";
            var l = FindListener("EXPIRE", ns.AppId.ToString());
            if (l != null)
                disposition = (await l.SendEventAsync("EXPIRE", ns.AppId.ToString(), null, new[] { obj.Key, "Timeout" }, HandlerWait))[0];
            lock (Sync)
            {
                if (!ns.Objects.TryGetValue(obj.Key, out var current) || current != obj) return;
                if (disposition == "LeaveAlone") obj.ExpiresAt = DateTime.UtcNow + obj.Timeout;
                else RemoveObject(ns, obj);
            }
        }

        /// <summary>Removes the object (under Sync) and tells a subscribed backing store.</summary>
        public void RemoveObject(Namespace ns, StoredObject obj)
        {
            ns.Objects.Remove(obj.Key);
            Pulse();
            var l = FindListener("ERASE", ns.AppId.ToString());
            if (l != null) _ = l.SendEventAsync("ERASE", ns.AppId.ToString(), null, new[] { obj.Key }, HandlerWait);
        }

        #endregion

        internal void StopWorkers()
        {
            List<int> pids;
            lock (Sync) pids = InvocationGrids.Values.SelectMany(ig => ig.WorkerPids).ToList();
            foreach (int pid in pids)
                try { Process.GetProcessById(pid).Kill(true); } catch (Exception) { }
        }
    }
}
