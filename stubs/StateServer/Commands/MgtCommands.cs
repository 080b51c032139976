// Stand-in for the in-memory data grid server's management interface, as the native management
// library (stubs/native/mgtcli, libsydavan_mgtcli.so) asks it: this machine (127.0.0.1) is the one
// host; store and host statistics are computed from what the grid holds; backup/restore writes the
// held objects to a file and reads them back. Replies are "OK name=value...", "NotFound", or
// "Fail <status> <sub-code>" with the management library's codes (020: StateServerErrors, MGTI_ERR).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GridWire;

namespace StateServer
{
    public sealed partial class Grid
    {
        internal readonly Commands.MgtState Mgt = new();
    }
}

namespace StateServer.Commands
{
    /// <summary>What the management interface keeps: the host's status and parameters, the last
    /// statistics sample and the backup/restore in progress or last completed.</summary>
    internal sealed class MgtState
    {
        public int HostStatus = MgtCommands.Active;
        public bool PeersConnected;
        public readonly Dictionary<string, string> Params = new()
        {
            ["net_interface"] = MgtCommands.ThisHost.ToString(),
            ["subnet_mask"] = "4294967040",      // 255.255.255.0
            ["disc_id"] = "3758096401",          // 224.0.0.17
            ["disc_port"] = "720", ["svr_port"] = "721", ["int_port"] = "722", ["ssl_mgt_port"] = "723", ["ssl_svr_port"] = "724",
            ["accept_ssl"] = "0", ["gateway_IP"] = "0", ["max_store_memory"] = "0", ["auto_join"] = "0", ["use_multicast"] = "1",
            ["licensekey"] = "-", ["peer_ip"] = "-", ["geos_local_name"] = "-",
        };
        public TaskCompletionSource HostChanged = new(TaskCreationOptions.RunContinuationsAsynchronously);

        // statistics sample
        public DateTime SampleTime = DateTime.UtcNow;
        public long SampleReads, SampleUpdates, SampleCount;
        public uint Reads, Updates, Creates, Deletes;

        // backup/restore
        public BackRest Current, Completed;
    }

    internal sealed class BackRest
    {
        public bool IsBackup;
        public int Owner, Status, Ret = 1;   // Status: 0 OK, 1 Cancelled, 2 Error; Ret: 1, else an MGTI_ERR code
        public uint AppId;
        public string Dir, FileId;
        public long ObjsOk, ObjsFailed, ObjsSkipped, FilesOk, FilesFailed;
        public volatile bool Cancel;
        public Task Run;
    }

    internal static class MgtCommands
    {
        public const uint ThisHost = 2130706433, AllHosts = 0xFFFFFFFF;
        public const int Inactive = 1, Active = 3;                 // HostStatus
        const int StoreActive = 1, StoreInactive = 2;              // StoreStatus
        const int CantAccess = -2, CantComplete = -4;              // StateServerErrors
        const uint TestAppId = 0x10000000;                         // MGTI_APPID_TEST

        /// <summary>How long the stand-in takes to back up or restore ten objects, so that a running
        /// backup or restore can be seen and stopped.</summary>
        public static TimeSpan ObjectTime = TimeSpan.FromMilliseconds(1);

        static string Fail(int status, int sub = 0) => $"Fail {status} {sub}";

        static bool IsThisHost(string id) => id == ThisHost.ToString() || id == AllHosts.ToString();

        /// <summary>Updates the per-second rates from what the objects hold (under Sync).</summary>
        static void Sample(Grid g)
        {
            var m = g.Mgt;
            var now = DateTime.UtcNow;
            double seconds = (now - m.SampleTime).TotalSeconds;
            if (seconds < 1) return;
            var objects = g.Namespaces.Values.SelectMany(n => n.Objects.Values).ToList();
            long reads = objects.Sum(o => o.ReadCount), updates = objects.Sum(o => o.UpdateCount - 1);
            long creates = objects.Count(o => o.Created > m.SampleTime);
            long deletes = Math.Max(0, m.SampleCount + creates - objects.Count);
            m.Reads = (uint)(Math.Max(0, reads - m.SampleReads) / seconds);
            m.Updates = (uint)(Math.Max(0, updates - m.SampleUpdates) / seconds);
            m.Creates = (uint)(creates / seconds);
            m.Deletes = (uint)(deletes / seconds);
            m.SampleTime = now;
            m.SampleReads = reads;
            m.SampleUpdates = updates;
            m.SampleCount = objects.Count;
        }

        static IEnumerable<StoredObject> UserObjects(Grid g) =>
            g.Namespaces.Values.Where(n => n.AppId != TestAppId).SelectMany(n => n.Objects.Values);

        static string Statistics(Grid g, string prefix)
        {
            Sample(g);
            var objects = UserObjects(g).ToList();
            ulong kbytes = (ulong)(objects.Sum(o => (long)(o.Value?.Length ?? 0)) + 1023) / 1024;
            var m = g.Mgt;
            return $"{prefix}nobj={objects.Count} {prefix}objmem={kbytes} {prefix}reads={m.Reads} {prefix}updates={m.Updates} " +
                   $"{prefix}creates={m.Creates} {prefix}deletes={m.Deletes}";
        }

        /// <summary>MGT_STORE → OK status nhosts nobj npart objmem(KB) rates...</summary>
        [Command("MGT_STORE")]
        static string Store(Session s, string[] a)
        {
            var g = s.Grid;
            lock (g.Sync)
            {
                var objects = UserObjects(g).ToList();
                bool active = g.Mgt.HostStatus == Active;
                return $"OK status={(active ? StoreActive : StoreInactive)} nhosts={(active ? 1 : 0)} npart={Wire.PartitionCount} " +
                       Statistics(g, "") + $" ntimed={objects.Count(o => o.Timeout > TimeSpan.Zero)} " +
                       $"nuntimed={objects.Count(o => o.Timeout == TimeSpan.Zero)} " +
                       $"maxtimeout={(objects.Count == 0 ? 0 : (long)objects.Max(o => o.Timeout.TotalMinutes))} posts=0 smis=0 " +
                       $"geos_local_name={g.Mgt.Params["geos_local_name"]}";
            }
        }

        /// <summary>MGT_HOSTS → OK (hostId status isLocal)...</summary>
        [Command("MGT_HOSTS")]
        static string Hosts(Session s, string[] a)
        {
            lock (s.Grid.Sync) return $"OK {ThisHost} {s.Grid.Mgt.HostStatus} 1";
        }

        /// <summary>MGT_HOSTINFO hostId → OK name=value... | NotFound</summary>
        [Command("MGT_HOSTINFO")]
        static string HostInfo(Session s, string[] a)
        {
            if (!IsThisHost(a[0])) return "NotFound";
            var g = s.Grid;
            lock (g.Sync)
            {
                var sb = new StringBuilder($"OK host_id={ThisHost} status={g.Mgt.HostStatus} is_local=1 host_if_list={ThisHost} " +
                                           $"event_ip={ThisHost} server_ver=1 keydate=273 maintdate=273 ");
                sb.Append(Statistics(g, "cur_").Replace("cur_reads", "read_rate").Replace("cur_updates", "update_rate")
                          .Replace("cur_creates", "create_rate").Replace("cur_deletes", "delete_rate"));
                foreach (var p in g.Mgt.Params) sb.Append(' ').Append(p.Key).Append('=').Append(p.Value);
                return sb.ToString();
            }
        }

        /// <summary>MGT_SETHOST hostId name=value... → OK | NotFound | Fail: stores the host's parameters.
        /// A new licence key goes to the licence server, which refuses it.</summary>
        [Command("MGT_SETHOST")]
        static string SetHost(Session s, string[] a)
        {
            if (!IsThisHost(a[0])) return "NotFound";
            var values = new Dictionary<string, string>();
            foreach (var pair in a.Skip(1))
            {
                int eq = pair.IndexOf('=');
                string value = pair.Substring(eq + 1);
                bool list = value.Contains(',');                                         // licensekey, peer_ip: all zeros is none
                if (eq > 0) values[pair.Substring(0, eq)] = list && value.Trim('0', ',').Length == 0 ? "-" : value;
            }
            lock (s.Grid.Sync)
            {
                var p = s.Grid.Mgt.Params;
                if (values.TryGetValue("licensekey", out var key) && key != p["licensekey"])
                    return Fail(-3, 6);                                                   // BAD_VALUE, VAL_BAD_LIC_KEY
                foreach (var v in values)
                    if (p.ContainsKey(v.Key)) p[v.Key] = v.Value;
            }
            return "OK";
        }

        static void SetStatus(MgtState m, int status)
        {
            m.HostStatus = status;
            var changed = m.HostChanged;
            m.HostChanged = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            changed.TrySetResult();
        }

        /// <summary>MGT_CMDHOST hostId command → OK | Fail: 1 join, 2 leave, 3/4 restart, 5 log statistics,
        /// 7 create peer group, 8 connect to peers, 9 disconnect from peers.</summary>
        [Command("MGT_CMDHOST")]
        static string CmdHost(Session s, string[] a)
        {
            if (!IsThisHost(a[0])) return Fail(CantAccess);
            var m = s.Grid.Mgt;
            lock (s.Grid.Sync)
            {
                bool peers = m.Params["peer_ip"] != "-";
                switch (int.Parse(a[1]))
                {
                    case 1:
                        if (m.HostStatus == Active) return Fail(CantComplete, 17);       // ERR_JOIN_NOT_INACTIVE
                        SetStatus(m, Active);
                        return "OK";
                    case 2:
                        if (m.HostStatus != Active) return Fail(CantComplete, 19);       // ERR_LEAVE_NOT_ACTIVE
                        SetStatus(m, Inactive);
                        return "OK";
                    case 3:
                    case 4:
                        SetStatus(m, Active);
                        return "OK";
                    case 5:
                        s.Grid.Log("Host statistics: " + Statistics(s.Grid, ""));
                        return "OK";
                    case 7:
                    case 8:
                        if (!peers) return Fail(CantComplete, 204);                      // ERR_MTREE_NOHOSTS
                        if (m.PeersConnected) return Fail(CantComplete, 200);            // ERR_MTREE_CONNECTED
                        m.PeersConnected = true;
                        return "OK";
                    case 9:
                        if (!m.PeersConnected) return Fail(CantComplete, 201);           // ERR_MTREE_DISCONN
                        m.PeersConnected = false;
                        return "OK";
                    default:
                        return Fail(-5);                                                  // BAD_ARGS
                }
            }
        }

        /// <summary>MGT_AWAIT hostId → OK once the host's status changes, or after 5 s.</summary>
        [Command("MGT_AWAIT")]
        static async Task<string> Await(Session s, string[] a)
        {
            Task changed;
            lock (s.Grid.Sync) changed = s.Grid.Mgt.HostChanged.Task;
            await Task.WhenAny(changed, Task.Delay(TimeSpan.FromSeconds(5)));
            return "OK";
        }

        /// <summary>MGT_CLEAR → OK count: removes every object of the store.</summary>
        [Command("MGT_CLEAR")]
        static string Clear(Session s, string[] a)
        {
            lock (s.Grid.Sync)
            {
                int count = 0;
                foreach (var ns in s.Grid.Namespaces.Values)
                {
                    count += ns.Objects.Count;
                    ns.Objects.Clear();
                }
                s.Grid.Pulse();
                return $"OK count={count}";
            }
        }

        /// <summary>MGT_TEST → OK | Fail: writes, reads back and removes a test object.</summary>
        [Command("MGT_TEST")]
        static string Test(Session s, string[] a)
        {
            var g = s.Grid;
            if (g.Mgt.HostStatus != Active) return Fail(CantComplete, 21);             // ERR_STORE_NOT_ACTIVE
            var ns = g.GetNamespace(TestAppId);
            lock (g.Sync)
            {
                var value = Guid.NewGuid().ToByteArray();
                string key = Wire.B64("store test");
                var now = DateTime.UtcNow;
                ns.Objects[key] = new StoredObject { Key = key, Value = value, Version = 1, Created = now, Updated = now };
                bool ok = ns.Objects.TryGetValue(key, out var read) && read.Value.SequenceEqual(value);
                ns.Objects.Remove(key);
                return ok ? "OK" : Fail(CantComplete, 22);                                // ERR_TEST_FAILED
            }
        }

        /// <summary>MGT_APPNAMES → OK (appId name count minSize maxSize bytes)...</summary>
        [Command("MGT_APPNAMES")]
        static string AppNames(Session s, string[] a)
        {
            lock (s.Grid.Sync)
            {
                var sb = new StringBuilder("OK");
                foreach (var ns in s.Grid.Namespaces.Values.Where(n => n.AppId != TestAppId).OrderBy(n => n.AppId))
                {
                    var sizes = ns.Objects.Values.Select(o => (long)(o.Value?.Length ?? 0)).ToList();
                    sb.Append($" {ns.AppId} {Wire.B64(ns.Name)} {sizes.Count} {(sizes.Count == 0 ? 0 : sizes.Min())} " +
                              $"{(sizes.Count == 0 ? 0 : sizes.Max())} {sizes.Sum()}");
                }
                return sb.ToString();
            }
        }

        #region Backup and restore

        // CLIMGT_APP_ID_TYPE: 0 all namespaces, 1 the named ones, 2 the one named appName
        static bool Selected(Namespace ns, int appIdType, string appName) =>
            ns.AppId != TestAppId && (appIdType == 0 || (appIdType == 1 ? !string.IsNullOrEmpty(ns.Name) : ns.Name == appName));

        static string BackupFile(string dir, string fileId) => Path.Combine(dir, (fileId.Length == 0 ? "backup" : fileId) + ".sbk");

        /// <summary>MGT_BACKUP pid appIdType maxFileBytes appName dir fileId → OK | Fail (starts the backup).</summary>
        [Command("MGT_BACKUP")]
        static string Backup(Session s, string[] a) => Start(s, a, true);

        /// <summary>MGT_RESTORE pid appIdType overwrite appName dir fileId → OK | Fail (starts the restore).</summary>
        [Command("MGT_RESTORE")]
        static string Restore(Session s, string[] a) => Start(s, a, false);

        static string Start(Session s, string[] a, bool isBackup)
        {
            var g = s.Grid;
            int appIdType = int.Parse(a[1]);
            string appName = Wire.Text(a[3]), dir = Wire.Text(a[4]), fileId = Wire.Text(a[5]);
            if (dir.Length == 0) dir = "backup";
            if (!Directory.Exists(dir)) return Fail(CantComplete, 73);                   // ERR_BR_BAD_ARG_DIR_PATH
            var op = new BackRest { IsBackup = isBackup, Owner = int.Parse(a[0]), Dir = dir, FileId = fileId };
            lock (g.Sync)
            {
                if (appIdType == 2) op.AppId = g.Namespaces.Values.FirstOrDefault(n => n.Name == appName)?.AppId ?? 0;
                if (g.Mgt.Current != null) return Fail(CantComplete, 65);                // ERR_BR_IN_PROGRESS
                g.Mgt.Current = op;
            }
            string file = BackupFile(dir, fileId);
            op.Run = Task.Run(async () =>
            {
                try
                {
                    if (isBackup) await RunBackup(g, op, file, appIdType, appName, ulong.Parse(a[2]));
                    else await RunRestore(g, op, file, appIdType, appName, a[2] == "1");
                    op.Status = op.Cancel ? 1 : 0;
                }
                catch (Exception e)
                {
                    g.Log("Backup/restore error: " + e.Message);
                    op.Status = 2;
                    if (op.Ret == 1) op.Ret = 68;                                         // BR_FILE
                }
                lock (g.Sync)
                {
                    g.Mgt.Current = null;
                    g.Mgt.Completed = op;
                }
            });
            return "OK";
        }

        /// <summary>Writes one line per object: appId name key value timeoutMs timeoutType.</summary>
        static async Task RunBackup(Grid g, BackRest op, string file, int appIdType, string appName, ulong maxBytes)
        {
            if (File.Exists(file))
            {
                op.Ret = 69;                                                              // BR_BACKUP_FILE_EXISTS
                throw new IOException("The backup file exists: " + file);
            }
            List<string> lines;
            lock (g.Sync)
                lines = g.Namespaces.Values.Where(n => Selected(n, appIdType, appName))
                    .SelectMany(n => n.Objects.Values.Select(o => Wire.Join(n.AppId.ToString(), Wire.B64(n.Name), o.Key, Wire.B64(o.Value),
                        ((long)o.Timeout.TotalMilliseconds).ToString(), o.TimeoutType))).ToList();
            using (var writer = new StreamWriter(file, false, new UTF8Encoding(false)))
            {
                ulong written = 0;
                foreach (var line in lines)
                {
                    if (op.Cancel) break;
                    written += (ulong)line.Length + 1;
                    if (maxBytes > 0 && written > maxBytes)
                    {
                        op.Ret = 70;                                                      // BR_BACKUP_OBJECT
                        throw new IOException("The backup is larger than its maximum size.");
                    }
                    await writer.WriteLineAsync(line);
                    if (++op.ObjsOk % 10 == 0) await Task.Delay(ObjectTime);
                }
            }
            op.FilesOk = 1;
        }

        static async Task RunRestore(Grid g, BackRest op, string file, int appIdType, string appName, bool overwrite)
        {
            if (!File.Exists(file))
            {
                op.Ret = 71;                                                              // BR_RESTORE_FILES
                throw new IOException("The backup file does not exist: " + file);
            }
            foreach (var line in File.ReadLines(file))
            {
                if (op.Cancel) break;
                var t = Wire.Split(line);
                var ns = g.GetNamespace(uint.Parse(t[0]));
                lock (g.Sync)
                {
                    if (t[1] != "-") ns.Name = Wire.Text(t[1]);
                    if (!Selected(ns, appIdType, appName)) { op.ObjsSkipped++; continue; }
                    if (ns.Objects.ContainsKey(t[2]) && !overwrite) { op.ObjsSkipped++; continue; }
                    var now = DateTime.UtcNow;
                    var timeout = TimeSpan.FromMilliseconds(long.Parse(t[4]));
                    ns.Objects[t[2]] = new StoredObject
                    {
                        Key = t[2], Value = Wire.Bytes(t[3]), Version = 1, Created = now, Updated = now, UpdateCount = 1,
                        Timeout = timeout, TimeoutType = t[5], ExpiresAt = timeout > TimeSpan.Zero ? now + timeout : DateTime.MaxValue,
                    };
                    g.Pulse();
                    op.ObjsOk++;
                }
                if (op.ObjsOk % 10 == 0) await Task.Delay(ObjectTime);
            }
            op.FilesOk = 1;
        }

        static string Stats(BackRest op, string prefix) => op == null ? "" :
            $" {prefix}backup={(op.IsBackup ? 1 : 0)} {prefix}status={op.Status} {prefix}app_id={op.AppId} " +
            $"{prefix}objs_ok={op.ObjsOk} {prefix}objs_failed={op.ObjsFailed} {prefix}objs_skipped={op.ObjsSkipped} " +
            $"{prefix}files_ok={op.FilesOk} {prefix}files_failed={op.FilesFailed} {prefix}dir={Wire.B64(op.Dir)} {prefix}file={Wire.B64(op.FileId)}";

        /// <summary>MGT_BRPOLL pid → OK inprogress mine cur_... completed ret done_...: the backup/restore in
        /// progress, and (once) the caller's last completed one.</summary>
        [Command("MGT_BRPOLL")]
        static string Poll(Session s, string[] a)
        {
            int pid = int.Parse(a[0]);
            lock (s.Grid.Sync)
            {
                var m = s.Grid.Mgt;
                var done = m.Completed != null && m.Completed.Owner == pid ? m.Completed : null;
                if (done != null) m.Completed = null;
                return $"OK inprogress={(m.Current != null ? 1 : 0)} mine={(m.Current?.Owner == pid ? 1 : 0)}" + Stats(m.Current, "cur_") +
                       $" completed={(done != null ? 1 : 0)} ret={done?.Ret ?? 0}" + Stats(done, "done_");
            }
        }

        /// <summary>MGT_BRCANCEL → OK status (1 cancelled) | Fail (none in progress): stops the running backup/restore.</summary>
        [Command("MGT_BRCANCEL")]
        static async Task<string> Cancel(Session s, string[] a)
        {
            BackRest op;
            lock (s.Grid.Sync) op = s.Grid.Mgt.Current;
            if (op == null) return Fail(CantComplete, 66);                              // ERR_BR_NOT_IN_PROGRESS
            op.Cancel = true;
            await op.Run;
            return $"OK status={op.Status}";
        }

        #endregion
    }
}
