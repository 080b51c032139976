/*
 * Defines an internal two-member enum separating New from Existing recordings.
 */
namespace Aldator.MessageRecording.Player
{
    internal enum MessageRecordingPresence { New, Existing }    
}
