// Stand-in for the data grid client SDK's small types: responses, policies, event arguments and
// exceptions, as the suite calls them.
using System;
using System.Collections.Generic;
using GridWire;

namespace Aldator.Client
{
    /// <summary>The result of one cache call.</summary>
    public sealed class CacheResponse<TKey, TValue>
    {
        public ServerResult Result { get; internal set; }
        public TKey Key { get; internal set; }
        public TValue Value { get; internal set; }
        /// <summary>Held by the caller after an exclusive read; hands the lock to an update, remove or release.</summary>
        public LockToken LockToken { get; internal set; }
        public long Version { get; internal set; }
    }

    /// <summary>Names the exclusive lock a caller holds on one object.</summary>
    public sealed class LockToken
    {
        internal string Value { get; }
        internal LockToken(string value) { Value = value; }
        public override string ToString() => Value;
        internal static string Wire(LockToken t) => t?.Value ?? "-";
    }

    /// <summary>The result of an invoke or a posted event.</summary>
    public sealed class InvokeResponse
    {
        public ServerResult Result { get; internal set; }
        public byte[] ErrorData { get; internal set; }
        public byte[] ResultObject { get; internal set; }

        internal static InvokeResponse From(string[] reply)
        {
            var r = new InvokeResponse { Result = (ServerResult)Enum.Parse(typeof(ServerResult), reply[0]) };
            byte[] data = reply.Length > 1 ? GridWire.Wire.Bytes(reply[1]) : new byte[0];
            if (r.Result == ServerResult.InvokeCompleted) r.ResultObject = data; else r.ErrorData = data;
            return r;
        }
    }

    /// <summary>The policy an object is created with.</summary>
    public sealed class CreatePolicy
    {
        public TimeSpan Timeout { get; internal set; }
        public TimeoutType TimeoutType { get; internal set; }
        public BackingStoreMode BackingStoreMode { get; internal set; }
        public TimeSpan BackingStoreEventInterval { get; internal set; }

        internal string[] ToWire() => new[]
        {
            ((long)Timeout.TotalMilliseconds).ToString(), TimeoutType.ToString(),
            BackingStoreMode.ToString(), ((long)BackingStoreEventInterval.TotalMilliseconds).ToString()
        };
    }

    public sealed class CreatePolicyBuilder
    {
        public TimeSpan Timeout { get; set; }
        public TimeoutType TimeoutType { get; set; }
        public BackingStoreMode BackingStoreMode { get; set; }
        public TimeSpan BackingStoreEventInterval { get; set; }

        public CreatePolicy Build() => new CreatePolicy
        {
            Timeout = Timeout, TimeoutType = TimeoutType,
            BackingStoreMode = BackingStoreMode, BackingStoreEventInterval = BackingStoreEventInterval
        };
    }

    /// <summary>What a read-or-add value factory hands back: the new value and, optionally, its policy.</summary>
    public sealed class ValueFactoryResult<TValue>
    {
        public TValue Value { get; }
        public CreatePolicy Policy { get; }

        public ValueFactoryResult(TValue value, CreatePolicy policy = null)
        {
            Value = value;
            Policy = policy;
        }
    }

    public sealed class ReadOptions
    {
        public ClientCacheUsage ClientCacheUsage { get; }
        public GeoServerReadMode GeoServerReadMode { get; }
        /// <summary>The version the caller holds; a read of an unchanged object answers NotModified. -1: none.</summary>
        public long FastReadVersion { get; }

        public ReadOptions() : this(default, default, -1) { }

        public ReadOptions(ClientCacheUsage clientCacheUsage, GeoServerReadMode geoServerReadMode, long fastReadVersion)
        {
            ClientCacheUsage = clientCacheUsage;
            GeoServerReadMode = geoServerReadMode;
            FastReadVersion = fastReadVersion;
        }
    }

    /// <summary>A posted event as its handler receives it.</summary>
    public sealed class EventPayload
    {
        public string EventInfo { get; }
        public byte[] Bytes { get; }
        public EventPayload(string eventInfo, byte[] bytes) { EventInfo = eventInfo; Bytes = bytes; }
    }

    /// <summary>A single-object invoke as its handler receives it.</summary>
    public sealed class SingleObjectInvokeArgs
    {
        public string OperationId { get; }
        public byte[] Bytes { get; }
        public SingleObjectInvokeArgs(string operationId, byte[] bytes) { OperationId = operationId; Bytes = bytes; }
    }

    public class AldatorException : Exception
    {
        public AldatorException(string message) : base(message) { }
        public AldatorException(string message, Exception inner) : base(message, inner) { }
    }

    public class AldatorServiceUnavailableException : AldatorException
    {
        public AldatorServiceUnavailableException(string message, Exception inner) : base(message, inner) { }
    }

    public class ObjectNotFoundException : AldatorException
    {
        public ObjectNotFoundException(string message) : base(message) { }
    }
}
