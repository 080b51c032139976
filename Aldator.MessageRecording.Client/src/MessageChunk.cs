/*
 * Holds one chunk of recorded entries from a partition file, together with the file's running read
 * total and the status of the read.
 */
using Aldator.Connectors.Common.MessageRecording;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Aldator.MessageRecording.Client
{
    public class MessageChunk
    {
        
        /// <summary>
        /// PartitionNumber is parsed from fileName, so it must be a bare msg-NNNN name; for
        /// example, msg-0012.json gives 12.
        /// </summary>
        public MessageChunk(List<MessageRecordingEntry> msgs, 
            int totalNumRetrievedMsgs,
            int numMsgsInThisChunk, 
            string fileName,
            MessageProcessorStatus status)
        {
            this.Messages = msgs;
            this.NumRetrievedMsgFromFileSoFar = totalNumRetrievedMsgs;
            this.NumMsgsInThisChunk = numMsgsInThisChunk;
            this.FileName = fileName;
            this.ProcessingStatus = status;
            this.PartitionNumber = FileManagerReader.ExtractPartitionNumber(fileName);
            this.LastAccessedMsgIndex = 0;
        }

        /// <summary>
        /// Used when nothing could be read: Messages stays null and both counts are zero.
        /// </summary>
        public MessageChunk(string fileName, MessageProcessorStatus status)
        {
            this.Messages = null;
            this.NumRetrievedMsgFromFileSoFar= 0;
            this.NumMsgsInThisChunk = 0;
            this.FileName = fileName;
            this.ProcessingStatus = status;
            this.PartitionNumber = FileManagerReader.ExtractPartitionNumber(fileName);
            this.LastAccessedMsgIndex = 0;
        }
        public List<MessageRecordingEntry> Messages { get; private set; }

        public int NumRetrievedMsgFromFileSoFar { get; private set; }

        public int NumMsgsInThisChunk { get; private set; }

        public string FileName { get; private set; }

        public MessageProcessorStatus ProcessingStatus { get; set; }

        public int PartitionNumber { get; private set; }

        /// <summary>
        /// Starts at 0 and is moved forward by consumers.
        /// </summary>
        public int LastAccessedMsgIndex { get; set; }

    }
}
