/*
 * Lets System.Text.Json serialize messages polymorphically, tagging each with a MessageType
 * discriminator whose value is the subtype's class name.
 */
using System.Text.Json.Serialization;

namespace Aldator.MessageRecording.Client.Messages;

[JsonPolymorphic(TypeDiscriminatorPropertyName = "MessageType")]
[JsonDerivedType(typeof(MsgPlayerInitMessage), nameof(MsgPlayerInitMessage))]
public abstract class MsgPlayerBaseMessage
{
    public abstract string MessageType { get; }
}
