// Stand-in for the grid's older managed client (Sydavan.Client): DataAccessor, the handle on one
// stored object. Objects are serialized here (BinaryFormatter unless a subclass overrides it) and
// kept by the StateServer stand-in with their version, lock, timeout and index values.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Sydavan.Client
{
    public class DataAccessor : IDisposable
    {
        private readonly StateServerKey _key;
        private string _lockToken;

        public DataAccessor(StateServerKey key, bool lockWhenReading)
        {
            if (key.IsEmpty) throw new ArgumentException("The key is empty.", "key");
            _key = key;
            LockWhenReading = lockWhenReading;
        }

        public DataAccessor(Key key, bool lockWhenReading) : this(key.Value, lockWhenReading) { }

        public DataAccessor(Guid key, bool lockWhenReading)
            : this(new StateServerKey(StateServerKey.DefaultAppId, key.ToByteArray(), key.ToString()), lockWhenReading) { }

        public DataAccessor(Guid key) : this(key, false) { }

        public static DataAccessor CreateDataAccessor(StateServerKey key) { return new DataAccessor(key, false); }
        public static DataAccessor CreateDataAccessor(StateServerKey key, bool lockWhenReading) { return new DataAccessor(key, lockWhenReading); }

        /// <summary>Most requests this client runs at once (the pool of connections to the store).</summary>
        public static int ConcurrentRequests
        {
            get { return Wire.MaxConnections; }
            set { Wire.MaxConnections = value; }
        }

        public StateServerKey Key { get { return _key; } }
        public bool IsLocked { get { return _lockToken != null; } }
        public bool LockWhenReading { get; set; }
        /// <summary>Whether deserialized objects may be kept by the client (reads always go to the store here).</summary>
        public bool AllowCaching { get; set; }

        private string AppArg { get { return _key.AppId.ToString(); } }
        private string LockArg { get { return _lockToken ?? "-"; } }

        #region Serialization
        protected virtual void Serialize(Stream stream, object obj)
        {
            new BinaryFormatter().Serialize(stream, obj);
        }

        protected virtual object Deserialize(Stream stream)
        {
            return new BinaryFormatter().Deserialize(stream);
        }

        private byte[] ToBytes(object obj)
        {
            if (obj == null) throw new ArgumentNullException("obj");
            var ms = new MemoryStream();
            Serialize(ms, obj);
            return ms.ToArray();
        }

        private object FromBytes(byte[] bytes)
        {
            return bytes == null ? null : Deserialize(new MemoryStream(bytes));
        }
        #endregion

        #region Writes
        /// <summary>Creates the object; a StateServerException with ObjectExists is thrown if it is there.</summary>
        public void Create(CreateInfo info, object obj, bool lockAfterCreate)
        {
            var p = new PutParams { PutOptions = PutOptions.ObjReplaceIfNotExist, CreateInfo = info };
            Store(p, ToBytes(obj), lockAfterCreate ? "l" : "");
        }

        /// <summary>Creates or replaces the object.</summary>
        public PutResult Put(CreateInfo info, object obj, IndexCollection indexes)
        {
            var p = new PutParams { CreateInfo = info, PropertyCollection = indexes };
            if (info != null && info.IsAbsoluteTimeout) p.PutOptions |= PutOptions.AbsoluteObjectTimeout;
            return Store(p, ToBytes(obj), "");
        }

        public PutResult Put(PutParams putParams, object obj)
        {
            return Store(putParams, ToBytes(obj), "");
        }

        /// <summary>Replaces a locked object with bytes the caller serialized.</summary>
        public void Update(object obj, byte[] buffer, int offset, int count, bool unlockAfterUpdate)
        {
            if (buffer == null) throw new ArgumentNullException("buffer");
            var bytes = new byte[count];
            Array.Copy(buffer, offset, bytes, 0, count);
            var p = new PutParams { PutOptions = unlockAfterUpdate ? PutOptions.ReleaseObjectLock : PutOptions.None };
            Store(p, bytes, "x");
        }

        private PutResult Store(PutParams p, byte[] bytes, string flags)
        {
            CreateInfo info = p.CreateInfo ?? new CreateInfo();
            if ((p.PutOptions & PutOptions.ObjReplaceIfNotExist) != 0) flags += "c";
            if ((p.PutOptions & PutOptions.AbsoluteObjectTimeout) != 0 || info.IsAbsoluteTimeout) flags += "a";
            if ((p.PutOptions & PutOptions.OldObjectVersionRequired) != 0) flags += "v";
            if ((p.PutOptions & PutOptions.ReleaseObjectLock) != 0) flags += "u";
            string deps = "-";
            if (info.Dependencies != null && info.Dependencies.Length > 0)
            {
                var parts = new List<string>();
                foreach (var d in info.Dependencies) parts.Add(d.AppId + ":" + d.Wire64);
                deps = string.Join(",", parts.ToArray());
            }
            string[] r = Call("SYD.PUT", AppArg, _key.Wire64, flags.Length == 0 ? "-" : flags,
                ((long)info.TimeoutTimeSpan.TotalSeconds).ToString(), LockArg, p.ObjectVersion.ToString(),
                ((int)info.PreemptionPriority).ToString(), Wire.B64(_key.GetKeyStringIfKnown()), deps,
                IndexCollection.EncodeTags(p.PropertyCollection), Wire.B64(bytes));
            p.ObjectVersion = int.Parse(r[1]);
            _lockToken = r[3] == "-" ? null : r[3];
            return r[2] == "1" ? PutResult.Added : PutResult.Updated;
        }

        public void UpdateMetadata(ObjectMetadata metadata, bool unlock)
        {
            if (metadata == null) throw new ArgumentNullException("metadata");
            Call("SYD.SETMETA", AppArg, _key.Wire64, LockArg, ((long)metadata.TimeoutTimeSpan.TotalSeconds).ToString(),
                metadata.TimeoutType == TimeoutType.AbsoluteTimeout ? "1" : "0", ((int)metadata.PreemptionPriority).ToString(), unlock ? "1" : "0");
            if (unlock) _lockToken = null;
        }

        public void ResetObjectTimeout(TimeSpan timeout)
        {
            Call("SYD.TOUCH", AppArg, _key.Wire64, ((long)timeout.TotalSeconds).ToString());
        }

        public void Delete()
        {
            Call("SYD.DEL", AppArg, _key.Wire64, LockArg, "-", "0");
            _lockToken = null;
        }

        public DeleteResult Delete(DeleteOptions options)
        {
            return Delete(options, 0);
        }

        public DeleteResult Delete(DeleteOptions options, int version)
        {
            string flags = ((options & DeleteOptions.NoLock) != 0 ? "f" : "") + ((options & DeleteOptions.ReadCompareVersionRequired) != 0 ? "v" : "");
            string[] r = Wire.Call("SYD.DEL", AppArg, _key.Wire64, LockArg, flags.Length == 0 ? "-" : flags, version.ToString());
            if (r[0] == "OK") { _lockToken = null; return DeleteResult.ObjectDeleted; }
            var status = Wire.Status(r);
            if (status == StateServerResult.ObjectNotFound) return DeleteResult.ObjectNotFound;
            throw StateServerException.For(status, Wire.Message(r));
        }
        #endregion

        #region Locks
        /// <summary>Takes the object's lock, or renews it when this accessor holds it.</summary>
        public StateServerResult AcquireOrUpdateLock(bool updateOnly)
        {
            if (updateOnly && _lockToken == null) return StateServerResult.ObjectLocked;
            string[] r = Wire.Call("SYD.LOCK", AppArg, _key.Wire64, LockArg);
            if (r[0] != "OK")
            {
                var status = Wire.Status(r);
                if (status == StateServerResult.ObjectLocked || status == StateServerResult.ObjectNotFound) return status;
                throw StateServerException.For(status, Wire.Message(r));
            }
            _lockToken = r[1];
            return StateServerResult.Success;
        }

        public void ReleaseLock()
        {
            string token = LockArg;
            _lockToken = null;
            Call("SYD.UNLOCK", AppArg, _key.Wire64, token);
        }
        #endregion

        #region Reads
        /// <summary>Reads the object; null when it is missing (or locked, with the status saying so).</summary>
        public object ReadObject(ReadOptions options, out ReadResult result)
        {
            result = Read(options | ReadOptions.ReadObject);
            return result.Status == StateServerResult.Success ? FromBytes(result.Bytes) : null;
        }

        /// <summary>Reads the object, null when it is missing; throws when it is locked elsewhere.</summary>
        public object ReadObject(bool throwIfMissing)
        {
            ReadResult r;
            object obj = ReadObject(LockWhenReading ? ReadOptions.LockWhenReading : ReadOptions.None, out r);
            if (r.Status == StateServerResult.ObjectLocked || (throwIfMissing && r.Status == StateServerResult.ObjectNotFound))
                throw StateServerException.For(r.Status, "The object could not be read.");
            return obj;
        }

        public ReadResult Read()
        {
            return Read(ReadOptions.ReadObject);
        }

        /// <summary>Reads the object's bytes without deserializing them.</summary>
        public ReadResult Read(ReadOptions options)
        {
            bool lockIt = (options & ReadOptions.LockWhenReading) != 0 || LockWhenReading;
            string flags = (lockIt ? "l" : "") + ((options & ReadOptions.UpdateLKLR) != 0 ? "t" : "") + ((options & ReadOptions.ObjectMayBeLocked) != 0 ? "k" : "");
            string[] r = Wire.Call("SYD.GET", AppArg, _key.Wire64, flags.Length == 0 ? "-" : flags, LockArg);
            var result = new ReadResult();
            if (r[0] != "OK")
            {
                result.Status = Wire.Status(r);
                if (result.Status != StateServerResult.ObjectNotFound && result.Status != StateServerResult.ObjectLocked)
                    throw StateServerException.For(result.Status, Wire.Message(r));
                return result;
            }
            result.ObjectVersion = int.Parse(r[1]);
            if (lockIt) _lockToken = r[2];
            result.Bytes = Wire.Bytes(r[3]);
            return result;
        }

        public ReadMetadataResult ReadMetadata(ReadOptions options)
        {
            var result = new ReadMetadataResult();
            if ((options & ReadOptions.LockWhenReading) != 0)
            {
                ReadResult rr = Read(options);
                if (rr.Status != StateServerResult.Success) { result.Status = rr.Status; return result; }
            }
            string[] r = Wire.Call("SYD.META", AppArg, _key.Wire64);
            if (r[0] != "OK")
            {
                result.Status = Wire.Status(r);
                if (result.Status != StateServerResult.ObjectNotFound) throw StateServerException.For(result.Status, Wire.Message(r));
                return result;
            }
            var m = new ExtendedObjectMetadata();
            m.ObjectVersion = int.Parse(r[1]);
            m.ObjectSize = int.Parse(r[2]);
            m.TimeoutTimeSpan = TimeSpan.FromSeconds(long.Parse(r[3]));
            m.TimeoutType = r[4] == "1" ? TimeoutType.AbsoluteTimeout : TimeoutType.SlidingTimeout;
            m.PreemptionPriority = (ObjectPreemptionPriority)int.Parse(r[5]);
            m.CreateTime = new DateTime(long.Parse(r[6]), DateTimeKind.Utc);
            m.UpdateTime = new DateTime(long.Parse(r[7]), DateTimeKind.Utc);
            m.IsLocked = r[8] == "1";
            m.IsReplicationAllowed = true;
            var parents = new List<StateServerKey>();
            if (r[9] != "-")
                foreach (string p in r[9].Split(','))
                {
                    string[] ak = p.Split(':');
                    parents.Add(new StateServerKey(uint.Parse(ak[0]), Wire.Bytes(ak[1]), null));
                }
            m.Parents = parents;
            result.Metadata = m;
            return result;
        }
        #endregion

        #region Static members
        /// <summary>Raised when an object of an application registered for events expires.</summary>
        public static event ObjectExpiredEventHandler ObjectExpired;

        internal static ObjectDisposition RaiseExpired(uint appId, StateServerKey key, StateServerEventCode code)
        {
            var handler = ObjectExpired;
            var args = new ObjectExpiredEventArgs(new DataAccessor(key, false), appId, key, code);
            if (handler != null) handler(null, args);
            return args.ObjectDisposition;
        }

        public static void ClearAllObjects()
        {
            ApplicationNamespace.GlobalNamespace.Clear();
        }

        public static QueryResult Query(string appName, IndexCollection indexes)
        {
            return ApplicationNamespace.GetNamespaceFor(appName, false).Query(indexes);
        }

        public static QueryResult Query(uint appId, IndexCollection indexes)
        {
            return ApplicationNamespace.GetNamespaceFor(appId).Query(indexes);
        }

        public static QueryResult Query(IndexCollection indexes)
        {
            return ApplicationNamespace.DefaultNamespace.Query(indexes);
        }

        public static QueryResult QueryAllObjects(IndexCollection indexes)
        {
            return ApplicationNamespace.GlobalNamespace.Query(indexes);
        }

        internal static QueryResult RunQuery(string app, IFilter filter)
        {
            var request = new List<string> { "SYD.QUERY", app };
            request.AddRange(IndexCollection.EncodeConditions(filter));
            string[] r = Wire.CallOk(request.ToArray());
            var keys = new StateServerKeyList();
            for (int i = 1; i < r.Length; i++)
            {
                string[] f = r[i].Split(':');
                string name = f[2] == "-" ? null : Wire.Text(f[2]);
                keys.Add(new StateServerKey(uint.Parse(f[0]), Wire.Bytes(f[1]), name));
            }
            return keys;
        }
        #endregion

        private string[] Call(params string[] tokens)
        {
            return Wire.CallOk(tokens);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
