namespace Aldator.MessageRecording.Player
{
    /// <summary>
    /// An enum representing the recording status of the specified parameter
    /// </summary>
    enum MessageRecordingPresence
    {
        New,
        Existing
    }

}
