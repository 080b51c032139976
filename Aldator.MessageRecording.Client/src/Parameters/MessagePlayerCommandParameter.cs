/*
 * Carries one player command for a recording, with an untyped argument whose meaning depends on
 * the command.
 */
using Aldator.Connectors.Common.MessageRecording;
namespace Aldator.MessageRecording.Client.Parameters;

public class MessagePlayerCommandParameter
{
    public string RecordingId { get; set; }
    public MessagePlayerCommand CommandId { get; set; }
    public object Parameter { get; set; }
}
