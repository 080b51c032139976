using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace Aldator.Modules.Hosting
{
    /// <summary>
    /// Carrier exchange message format interface.
    /// This class is used to parse and manage lists of messages and other related data.
    /// </summary>
    /// <remarks>
    /// This class is designed to handle the parsing and management of message lists
    /// in a format that is compatible with the carrier exchange system.
    /// </remarks>
    internal class MessageList
    {
        /// <summary>
        /// Parses a post event payload from the gRPC interface.
        /// </summary>
        /// <param name="bytes">The bytes to parse.</param>
        /// <returns>A MessageList object representing the payload.</returns>
        /// <exception cref="ArgumentNullException">The input specified <see cref="bytes"/> value is null.</exception>
        /// <exception cref="ProtocolViolationException">The input specified <see cref="bytes"/> is invalid.</exception>
        public static MessageList ParsePostEventPayload(byte[] bytes)
        {
            if (bytes == null)
            {
                throw new ArgumentNullException(nameof(bytes), "The byte array cannot be null.");
            }
            // At a minimum, the serialized message list must contain the following fields:
            // A message list header, which contains:
            //   - 2 bytes with the check code (5039)
            //   - 1 byte with the version number (0x1)
            //   - 1 byte reserved
            //   - 2 bytes with the message type
            //   - 2 bytes with the number of messages in the list
            if (bytes.Length < 8)
                throw new ProtocolViolationException("The byte array is too short to contain a valid message list header.");
            var result = new MessageList();

            using var ms = new MemoryStream(bytes);
            using var reader = new BinaryReader(ms);
            // Read the message list header
            // The first two bytes are the check code, which should be 5039
            short checkCode = reader.ReadInt16();
            if (checkCode != 5039) // 5039 is the check code for the message list
            {
                throw new ProtocolViolationException("Invalid check code in message list header.");
            }
            byte versionNumber = reader.ReadByte();
            if (versionNumber != 1)
            {
                throw new NotSupportedException($"Unsupported message version: {versionNumber}.");
            }
            byte reserved = reader.ReadByte();
            result.MessageType = (MessageType)reader.ReadInt16();
            var messageCount = reader.ReadInt16();
            // Read the messages
            if (result.MessageType == MessageType.Message)
            {
                List<byte[]> messages = new List<byte[]>((int)messageCount);
                for (int i = 0; i < messageCount; i++)
                {
                    if (reader.ReadInt16() != 24225) // 24225 is the check code for the message item
                    {
                        throw new ProtocolViolationException("Invalid check code in message item.");
                    }
                    int messageLength = reader.ReadInt32();
                    var messageBytes = reader.ReadBytes(messageLength);
                    if (messageBytes.Length != messageLength)
                    {
                        throw new ProtocolViolationException("Message item length does not match the expected length.");
                    }
                    messages.Add(messageBytes);
                }
                result.Messages = messages;
            }
            return result;
        }

        public MessageType MessageType { get; set; }
        public IReadOnlyList<byte[]> Messages { get; set; }
        public MessageList()
        {
        }
    }
}
