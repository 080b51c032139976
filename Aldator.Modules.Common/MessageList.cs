/*
 * Builds and reads the binary payload of a posted event. Pack writes the 8-byte header and then
 * each message with its item check code and length. ParsePostEventPayload checks the same fields
 * in the same order and returns the message type and the messages.
 */
using System.Net;

namespace Aldator.Modules.Common;

public enum MessageType : short
{
    Unknown = 0,
    Message = 1,
    /// <summary>Messages a twin sends back to its data source, which a connector hands on to the connected device.</summary>
    Connect = 2
}

/// <summary>
/// The payload of a posted event: a header (check code 5039, version 1, a reserved byte, the
/// message type and the count) and then each message as check code 24225, its length and its
/// bytes, all little-endian.
/// </summary>
public class MessageList
{
    private const short ListCheckCode = 5039;
    private const short ItemCheckCode = 24225;

    public MessageType MessageType { get; set; }

    public IReadOnlyList<byte[]> Messages { get; set; } = Array.Empty<byte[]>();

    public static byte[] Pack(List<byte[]> messages, MessageType messageType = MessageType.Message)
    {
        ArgumentNullException.ThrowIfNull(messages);
        // The count is written as a 16-bit value, so a header cannot record more than 32767
        // messages.
        if (messages.Count > short.MaxValue)
        {
            throw new ArgumentException($"At most {short.MaxValue} messages fit in one list.", nameof(messages));
        }
        using var ms = new MemoryStream();
        // The writer is disposed before ToArray is called, so all of its bytes are flushed;
        // MemoryStream.ToArray still works after the stream has been closed.
        using (var writer = new BinaryWriter(ms))
        {
            writer.Write(ListCheckCode);
            writer.Write((byte)1);
            writer.Write((byte)0);
            writer.Write((short)messageType);
            writer.Write((short)messages.Count);
            foreach (var message in messages)
            {
                writer.Write(ItemCheckCode);
                // The length is written as a 4-byte int. A 3-byte message therefore takes 2 + 4 +
                // 3 = 9 bytes, and a list holding only that message is 8 + 9 = 17 bytes.
                writer.Write(message.Length);
                writer.Write(message);
            }
        }
        return ms.ToArray();
    }

    public static MessageList ParsePostEventPayload(byte[] bytes)
    {
        ArgumentNullException.ThrowIfNull(bytes);
        // The header is 2 + 1 + 1 + 2 + 2 = 8 bytes, and shorter input is refused before anything
        // is read.
        if (bytes.Length < 8)
        {
            throw new ProtocolViolationException("The byte array is too short to contain a valid message list header.");
        }
        using var reader = new BinaryReader(new MemoryStream(bytes));
        if (reader.ReadInt16() != ListCheckCode)
        {
            throw new ProtocolViolationException("Invalid check code in message list header.");
        }
        byte version = reader.ReadByte();
        if (version != 1)
        {
            throw new NotSupportedException($"Unsupported message version: {version}.");
        }
        // The reserved byte is skipped without being checked.
        reader.ReadByte();
        var result = new MessageList { MessageType = (MessageType)reader.ReadInt16() };
        int count = reader.ReadInt16();
        // Only these two types carry items. Any other type value, Unknown included, is returned
        // with the empty Messages it was created with.
        if (result.MessageType is MessageType.Message or MessageType.Connect)
        {
            var messages = new List<byte[]>(count);
            for (int i = 0; i < count; i++)
            {
                if (reader.ReadInt16() != ItemCheckCode)
                {
                    throw new ProtocolViolationException("Invalid check code in message item.");
                }
                int length = reader.ReadInt32();
                var message = reader.ReadBytes(length);
                // ReadBytes returns fewer bytes instead of throwing when the array ends early, so
                // a truncated item is caught here.
                if (message.Length != length)
                {
                    throw new ProtocolViolationException("Message item length does not match the expected length.");
                }
                messages.Add(message);
            }
            result.Messages = messages;
        }
        return result;
    }
}
