// Stand-in for the data grid client SDK's enums. One meaning, one member: callers that name a
// member differently are mended to these names (the comment on each member lists the old names).
namespace Aldator.Client
{
    public enum ServerResult
    {
        /// <summary>The object was read (read, read-exclusive, metadata). Old names: Success, Ok, OK, Succeeded (reads), Exists (read-or-add found it), AlreadyHeldRead, AlreadyHeldExclusive, Retry.</summary>
        Retrieved,
        /// <summary>No object under the key. Old names: ReadMiss, DoesNotExist, NoSuchObject.</summary>
        NotFound,
        /// <summary>A read with a known version found the object unchanged.</summary>
        NotModified,
        /// <summary>A new object was stored. Old names: Created, AddedToCache, Succeeded (read-or-add created it).</summary>
        Added,
        /// <summary>An existing object was replaced. Old name: OkCommitted.</summary>
        Updated,
        /// <summary>The object was removed.</summary>
        Removed,
        /// <summary>An add found an object already stored under the key. Old names: KeyAlreadyExists.</summary>
        AlreadyExistsError,
        /// <summary>The object stayed locked by another caller, or the handler did not answer, within the wait.</summary>
        Timeout,
        /// <summary>The call is not supported for this object or namespace.</summary>
        NotSupported,
        /// <summary>A posted event was handed to the handler and it returned.</summary>
        Delivered,
        /// <summary>An invoke (single object, invoke-once, server invoke) ran to completion. Old names: Ok/Success for invoke-once results.</summary>
        InvokeCompleted,
        /// <summary>The handler threw, or no handler is registered; ErrorData holds the message. Old names: InvokeHandlerError, Failed, OperationFailed.</summary>
        UnhandledExceptionInCallback,
    }

    /// <summary>How an object's timeout is counted. Old names: FromLastAccess, Idle, Auto, SlidingTimeout (Sliding); FromCreation, LastWrite, Soft, Extending (Absolute).</summary>
    public enum TimeoutType { Absolute, Sliding }

    /// <summary>What the expiration handler asks the grid to do with an expired object.</summary>
    public enum ObjectDisposition
    {
        /// <summary>Remove the expired object. Old name: Delete.</summary>
        Remove,
        /// <summary>Keep the object and start its timeout again. Old names: NormalExpiration (timers), Save.</summary>
        LeaveAlone,
    }

    /// <summary>Why the expiration handler was called.</summary>
    public enum ExpirationType { Timeout }

    /// <summary>Backing-store events of an object. Old name: Asynchronous (WriteBehind).</summary>
    public enum BackingStoreMode { None, WriteBehind }

    public enum ClientCacheUsage { Default, None }

    public enum GeoServerReadMode { Default }

    /// <summary>Operations the server runs on an object itself.</summary>
    public enum ServerInvokeOpCode { Get, Increment }
}
