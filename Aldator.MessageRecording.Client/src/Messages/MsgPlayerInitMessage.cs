/*
 * Player initialization message; its MessageType returns its own class name, and it carries the
 * recording it targets.
 */
using System.Text.Json.Serialization;

namespace Aldator.MessageRecording.Client.Messages;

public sealed class MsgPlayerInitMessage : MsgPlayerBaseMessage
{
    public override string MessageType => nameof(MsgPlayerInitMessage);
    
    public string RecordingId { get; set; }
}
