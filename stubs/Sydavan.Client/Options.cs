// Stand-in for the grid's older managed client (Sydavan.Client): the option, result and metadata
// types of DataAccessor. Status values are the store's own status codes.
using System;
using System.Collections.Generic;

namespace Sydavan.Client
{
    public enum StateServerResult
    {
        Success = 0,
        Ok = 0,
        CantConnect = -104,
        BadArguments = -106,
        ObjectExists = -108,
        ObjectNotFound = -109,
        NotFound = -109,
        KeyNotFound = -109,
        NoSuchKey = -109,
        ObjectLocked = -112,
        OperationFailed = -115,
        NotLicensed = -116,
        TemporaryFailure = -118,
        VersionMismatch = -120,
    }

    /// <summary>Status names of another code base that callers compare with.</summary>
    public static class CephErrorCode
    {
        public const StateServerResult CEPH_TIMEOUT = StateServerResult.TemporaryFailure;
    }

    public static class Constants
    {
        /// <summary>Partitions of the store's key space (event notifications are polled by partition).</summary>
        public const int NumberOfPartitions = 1024;
    }

    [Flags]
    public enum ReadOptions
    {
        None = 0,
        ReadObject = 1,
        ReturnBinaryValues = 1,
        ReadMetadata = 2,
        ReturnMetadata = 2,
        CurrentMetadata = 2,
        LockWhenReading = 4,
        LockOnRead = 4,
        UpdateLKLR = 8,
        UpdateLastAccessedTime = 8,
        ForceReadFromCacheServer = 16,
        ReadMayBeFromClientCache = 32,
        ObjectMayBeLocked = 64,
        LimitInfo = 128,
    }

    [Flags]
    public enum PutOptions
    {
        None = 0,
        /// <summary>Create the object only if it does not exist yet.</summary>
        ObjReplaceIfNotExist = 1,
        AbsoluteObjectTimeout = 2,
        OldObjectVersionRequired = 4,
        ReleaseObjectLock = 8,
    }

    public enum PutResult { Added, Updated }

    [Flags]
    public enum DeleteOptions
    {
        None = 0,
        DeleteObject = 1,
        NoLock = 2,
        ReadCompareVersionRequired = 4,
    }

    public enum DeleteResult { Success, ObjectDeleted, ObjectNotFound }

    public enum ObjectPreemptionPriority
    {
        LeastImportant = 0,
        NormalPreemption = 1,
        AboveNormal = 2,
        MostImportant = 3,
    }

    public enum TimeoutType { SlidingTimeout = 0, AbsoluteTimeout = 1, ResetTimeoutOnUpdate = 2 }
    public enum BackingStoreAsyncPolicy { None = 0, RefreshAhead = 1, WriteBehind = 2 }
    public enum GeoServerCoherencyPolicy { None = 0, Notify = 1, Poll = 2 }

    public class CreateInfo
    {
        private TimeSpan _timeout;

        public CreateInfo() { PreemptionPriority = ObjectPreemptionPriority.NormalPreemption; IsReplicationAllowed = true; }

        public CreateInfo(TimeSpan timeout, bool isAbsoluteTimeout, ObjectPreemptionPriority priority, StateServerKey[] dependencies, bool allowReplication)
        {
            if (dependencies != null && dependencies.Length > MaxDependencies)
                throw new ArgumentException("Too many dependencies.", "dependencies");
            TimeoutTimeSpan = timeout;
            IsAbsoluteTimeout = isAbsoluteTimeout;
            PreemptionPriority = priority;
            Dependencies = dependencies;
            IsReplicationAllowed = allowReplication;
        }

        /// <summary>Time to live; zero means no timeout.</summary>
        public TimeSpan TimeoutTimeSpan
        {
            get { return _timeout; }
            set
            {
                if (value < TimeSpan.Zero) throw new ArgumentOutOfRangeException("TimeoutTimeSpan");
                _timeout = value;
            }
        }
        public bool IsAbsoluteTimeout { get; set; }
        public bool IsAbsoluteTimeoutOnRead { get; set; }
        public ObjectPreemptionPriority PreemptionPriority { get; set; }
        public StateServerKey[] Dependencies { get; set; }
        public bool IsReplicationAllowed { get; set; }

        public static int MaxDependencies { get { return 1; } }
    }

    public class PutParams
    {
        public PutOptions PutOptions { get; set; }
        public CreateInfo CreateInfo { get; set; }
        /// <summary>In: the version required with OldObjectVersionRequired. Out: the version stored.</summary>
        public int ObjectVersion { get; set; }
        /// <summary>Index values stored with the object for queries.</summary>
        public IndexCollection PropertyCollection { get; set; }
    }

    public class ReadResult
    {
        public StateServerResult Status { get; internal set; }
        public byte[] Bytes { get; internal set; }
        public int ObjectVersion { get; internal set; }
        public bool IsStale { get; internal set; }
    }

    public struct ReadMetadataResult
    {
        public StateServerResult Status { get; internal set; }
        public ExtendedObjectMetadata Metadata { get; internal set; }
    }

    [Serializable]
    public class ObjectMetadata
    {
        public TimeSpan TimeoutTimeSpan { get; set; }
        public TimeoutType TimeoutType { get; set; }
        public ObjectPreemptionPriority PreemptionPriority { get; set; }
        public bool IsReplicationAllowed { get; set; }
    }

    [Serializable]
    public class ExtendedObjectMetadata : ObjectMetadata
    {
        public int ObjectSize { get; internal set; }
        public int ObjectVersion { get; internal set; }
        public bool IsLocked { get; internal set; }
        public DateTime CreateTime { get; internal set; }
        public DateTime UpdateTime { get; internal set; }
        public IEnumerable<StateServerKey> Parents { get; internal set; }
        public BackingStoreAsyncPolicy BackingStoreMode { get { return BackingStoreAsyncPolicy.None; } }
        public TimeSpan BackingStoreInterval { get { return TimeSpan.Zero; } }
        public bool AllowRemoteAccess { get { return false; } }
        public GeoServerCoherencyPolicy DefaultCoherencyPolicy { get { return GeoServerCoherencyPolicy.None; } }
        public TimeSpan CoherencyInterval { get { return TimeSpan.Zero; } }
        public bool IsProxy { get { return false; } }
    }
}
