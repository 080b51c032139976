namespace Aldator.MessageRecording.Client;

public enum MessageProcessorStatus
{
    Success,
    FileDoesNotExist,
    SuccessWithTimestampMsgOverrun,
    InterruptedDueToNullMessage,
    Exception
}
