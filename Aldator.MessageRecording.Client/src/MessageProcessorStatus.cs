namespace Aldator.MessageRecording.Client;

public enum MessageProcessorStatus
{
    Success,
    FileDoesNotExist,
    SuccessWithTimestampMsgOverrun,
    InterruptedDueToNullMessage,
    Exception,
    /// <summary>The reader handed over its last chunk for the step (set by a reader that ends early; the file reader never sets it).</summary>
    BlockingCollectionIsCompleted
}
