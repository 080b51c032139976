/*
 * Holds one batch of message envelopes grouped under string keys, with its partition id, offset
 * string, sequence number and a settable Processed flag. The constructor copies the supplied
 * grouping into a concurrent dictionary. Equality and hashing are built from the same four values:
 * partition id, offset, sequence number and the Messages dictionary.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using Microsoft.Extensions.Configuration;

namespace Aldator.Modules.AzureIoTConnector.IgWorker.Connector
{
    internal class MessageBatchWrapper
    {
        public string PartitionId { get; private set; }
        public long SequenceNumber { get; private set; }
        public string OffsetString { get; private set; }
        public bool Processed { get; set; }
        public ConcurrentDictionary<string, List<MessageEnvelope>> Messages { get; private set; }
        public MessageBatchWrapper(IDictionary<string, List<MessageEnvelope>> msgBatch, string partitionId, string offset, long seqNumber)
        {
            // The key/list pairs are copied, so later key changes on the caller's dictionary do
            // not reach Messages, but each List instance is still shared.
            Messages = new ConcurrentDictionary<string, List<MessageEnvelope>>(msgBatch);
            PartitionId = partitionId;
            OffsetString = offset;
            SequenceNumber = seqNumber;
            // Starts false; only the public setter changes it afterwards.
            Processed = false;
        }

        public override int GetHashCode()
        {
            int hash = 17;
            // Each step multiplies by 23 and adds the next hash, wrapping on overflow in the
            // default unchecked context; a null PartitionId or OffsetString throws here.
            hash = hash * 23 + PartitionId.GetHashCode();
            hash = hash * 23 + OffsetString.GetHashCode();
            hash = hash * 23 + SequenceNumber.GetHashCode();
            hash = hash * 23 + Messages.GetHashCode();

            return hash;
        }
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // An exact runtime type match is required, so a derived-type instance is unequal even
            // with identical values.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            MessageBatchWrapper other = obj as MessageBatchWrapper;
            if (other == null)
            {
                return false;
            }

            return Compare(this, other);
        }

        public bool Equals(MessageBatchWrapper msgWrp)
        {
            if (msgWrp == null)
            {
                return false;
            }

            return Compare(this, msgWrp);
        }

        private static bool Compare(MessageBatchWrapper msgWrp1, MessageBatchWrapper msgWrp2)
        {
            // Strings are compared by content, but Messages uses ConcurrentDictionary's default
            // reference equality, matching only the same dictionary instance.
            return (msgWrp1.PartitionId == msgWrp2.PartitionId) &&
                   (msgWrp1.OffsetString == msgWrp2.OffsetString) &&
                   (msgWrp1.SequenceNumber == msgWrp2.SequenceNumber) &&
                   (msgWrp1.Messages.Equals(msgWrp2.Messages));
        }
    }

    internal class MessageEnvelope
    {
        public string TargetNamespace { get; set; }
        public byte[] MsgBytes { get; set; }
        public AzureIotConnectorSendResult SendResult { get; set; }

        public MessageEnvelope() { }
    }
}
