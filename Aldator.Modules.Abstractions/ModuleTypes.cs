namespace Aldator.Modules.Abstractions;

/// <summary>What a message, API or for-each processor did with the object it was given.</summary>
public enum ProcessingResult
{
    /// <summary>The object was changed and is written back.</summary>
    Success,
    /// <summary>The object was not changed.</summary>
    NoChanges,
    /// <summary>The object is removed and the remaining messages are not processed.</summary>
    DeleteObjectAndAbortProcessing,
    /// <summary>Processing failed; the object is left as it was.</summary>
    Failure
}

/// <summary>How the expiration of a new object is counted.</summary>
public enum ExpirationType
{
    /// <summary>From the last access to the object.</summary>
    Sliding,
    /// <summary>From the creation of the object.</summary>
    Absolute
}

/// <summary>The expiration that a processor gives an object it creates; a zero expiration never expires.</summary>
public class NewObjectPolicy
{
    public TimeSpan Expiration { get; set; } = TimeSpan.Zero;

    public ExpirationType ExpirationType { get; set; } = ExpirationType.Sliding;
}

/// <summary>The outcome of an API method: what happened to the object and the bytes returned to the caller.</summary>
public class InvokeResult
{
    public ProcessingResult ProcessingResult { get; set; }

    public byte[]? ResultBytes { get; set; }
}

/// <summary>How the object is locked while an API method runs.</summary>
public enum ApiProcessorLockingMode
{
    None,
    Exclusive,
    Shared
}

/// <summary>What an API call does when its object is not in the grid.</summary>
public enum ObjNotFoundBehavior
{
    ReturnError,
    Create
}

/// <summary>Marks a method of an <see cref="ApiProcessor{T}"/> as the handler of one operation id.</summary>
[AttributeUsage(AttributeTargets.Method)]
public class SydavanApiMethodAttribute : Attribute
{
    public string OperationId { get; set; } = string.Empty;

    public ApiProcessorLockingMode LockingMode { get; set; } = ApiProcessorLockingMode.None;

    public ObjNotFoundBehavior ObjNotFoundBehavior { get; set; } = ObjNotFoundBehavior.ReturnError;
}

/// <summary>Gives the locking mode of a <see cref="ForEachApiProcessor{T}"/>'s Evaluate method.</summary>
[AttributeUsage(AttributeTargets.Method)]
public class SydavanEvalMethodAttribute : Attribute
{
    public ApiProcessorLockingMode LockingMode { get; set; } = ApiProcessorLockingMode.None;
}
