/*
 * Records messages into per-partition JSON array files under a session folder, one msg-NNNN.json
 * file per partition, choosing the partition from the cache's GetPartitionFor on an object key or
 * taking it from the caller. The first write fetches the recording control object from
 * ServiceManager, creates the session folder and writes its rec-metadata file. The folder path is
 * known only after that step, so partition streams are opened only after it. Each partition keeps
 * one lazily opened FileStream and one semaphore, and each message is written followed by a comma.
 * Dispose rewinds the final comma, closes every array with a bracket, and updates the metadata's
 * status and stop time.
 */
using System.IO;
using System.Collections.Concurrent;
using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;
using System.Text;
using Aldator.Client;
using Newtonsoft.Json;
using Aldator.Connectors.Common.MessageRecording;
using Microsoft.Extensions.Logging;
using System;

namespace Aldator.MessageRecording.Client
{
    public class FileManagerWriter : IDisposable
    {
        Cache<string, object> _cacheForPartitionCalcs;
        GridConnection _gridConnection;
        /// <summary>
        /// One stream per partition; Lazy ensures the file is created and its opening bracket is
        /// written only once, even when several writers race on a new partition.
        /// </summary>
        ConcurrentDictionary<int, Lazy<FileStream>> _fileStreams = new ConcurrentDictionary<int, Lazy<FileStream>>();
        /// <summary>
        /// One single-slot semaphore per partition, so writes to different partitions run in
        /// parallel while writes to the same file never interleave.
        /// </summary>
        ConcurrentDictionary<int, SemaphoreSlim> _partSemaphores = new ConcurrentDictionary<int, System.Threading.SemaphoreSlim>();
        private string _baseFolderName = string.Empty;
        private string _sessionRecordingId = string.Empty;
        private string _sessionRecordingName = string.Empty;
        private string _sessionRecordingFolderName = string.Empty;
        private byte[] _commaDelimiter = Encoding.UTF8.GetBytes(",");
        private byte[] _leftBracketSymbol = Encoding.UTF8.GetBytes("[");
        private byte[] _rightBracketSymbol = Encoding.UTF8.GetBytes("]");
        ILogger _logger;
        /// <summary>
        /// Set only after OnFirstMessageReceived returns, so if the setup throws, the next write
        /// runs the setup again.
        /// </summary>
        private bool _firstMessageReceived = false;

        private bool _isDisposed;


        public MessageRecordingStatus Status { get; private set; }

        public string Name { get; set; }

        public int BufferSize { get; private set; } = 4096;
        
        public bool UseAsync { get; private set; } = true;

        private FileManagerWriter(GridConnection gridConnection, 
            string pathToFolder, 
            string recordingId, 
            int bufferSize,
            bool useAsync,
            ILogger logger)
        {
            _gridConnection = gridConnection;
            _cacheForPartitionCalcs = new CacheBuilder<string, object>(0u, gridConnection)
                .Build();
            _sessionRecordingId = recordingId;

            // CreateDirectory returns the directory even when it already exists, and FullName
            // stores the base folder as an absolute path.
            _baseFolderName = Directory.CreateDirectory(pathToFolder).FullName;

            // A buffer size of zero or less keeps the default of 4096 bytes.
            if(bufferSize > 0) { this.BufferSize = bufferSize;  }
            this.UseAsync = useAsync;
            this._logger = logger;
        }

        public static FileManagerWriter CreateInstance(GridConnection gridConnection, 
            string pathToFolder, 
            string recordingId, 
            int bufferSize,
            bool useAsync,
            ILogger logger)
        {
            
            return new FileManagerWriter(gridConnection, pathToFolder, recordingId, bufferSize, useAsync, logger);
            
        }

        /// <summary>
        /// Async write routed by object key; the cache partition of the key selects the file.
        /// </summary>
        public async Task WriteToFileAsync(string objKey, string msgEnvelope)
        {
            if (!_firstMessageReceived)
            {
                lock (_globalLock)
                {
                    OnFirstMessageReceived();
                    _firstMessageReceived = true;
                }
            }

            var partition = _cacheForPartitionCalcs.GetPartitionFor(objKey);

            await WriteToFileImplAsync(partition, msgEnvelope);

        }

        /// <summary>
        /// Same as the keyed overload, but the caller chooses the partition; for example, 7 writes
        /// to msg-0007.json.
        /// </summary>
        public async Task WriteToFileAsync(int partition, string msgEnvelope)
        {
            if (!_firstMessageReceived)
            {
                lock (_globalLock)
                {
                    OnFirstMessageReceived();
                    _firstMessageReceived = true;
                }
            }

            await WriteToFileImplAsync(partition, msgEnvelope);
        }

        private async Task WriteToFileImplAsync(int partition, string msgEnvelope)
        {
            // The semaphore and stream are fetched before waiting, so creating them is not
            // serialized by the partition gate.
            System.Threading.SemaphoreSlim partSlimSem = _partSemaphores.GetOrAdd(partition, (x) => new System.Threading.SemaphoreSlim(1, 1));

            Lazy<FileStream> streamWriter = _fileStreams.GetOrAdd(partition,
               (x) => new Lazy<FileStream>(() =>
               {
                   // FileMode.Create truncates any existing file of the same name, so writing to a
                   // folder that already holds this partition overwrites it.
                   var filestream = new FileStream(BuildPathToFile(partition), FileMode.Create, FileAccess.Write, FileShare.ReadWrite, this.BufferSize, this.UseAsync);
                   // The opening bracket is written synchronously, even on an async stream, before
                   // any message can be appended.
                   filestream.Write(_leftBracketSymbol, 0, _leftBracketSymbol.Length);

                   return filestream;
               }));

            // Encoding happens outside the gate to keep the locked section short.
            byte[] msgBytes = Encoding.UTF8.GetBytes(msgEnvelope);

            await partSlimSem.WaitAsync();
            try
            {
                // Message and comma are written under the same gate, so each entry is always
                // followed by its delimiter; the file stays a JSON array without its closing
                // bracket until Dispose.
                await streamWriter.Value.WriteAsync(msgBytes, 0, msgBytes.Length);
                await streamWriter.Value.WriteAsync(_commaDelimiter, 0, _commaDelimiter.Length);
            }
            finally
            {
                partSlimSem.Release();
            }
        }
        /// <summary>
        /// Writes message to a file bases on Cache partition number
        /// </summary>
        /// <param name="objKey">The key of the new object for which the target partition will be determined.</param>
        /// <param name="msgEnvelope">The message to be written.</param>
        public void WriteToFile(string objKey, string msgEnvelope)
        {
            if (!_firstMessageReceived)
            {
                lock (_globalLock)
                {
                    OnFirstMessageReceived();
                    _firstMessageReceived = true;
                }
            }

            int partition = _cacheForPartitionCalcs.GetPartitionFor(objKey);

            // each partition will have its own filestream/ single value

            Lazy<FileStream> streamWriter = _fileStreams.GetOrAdd(partition,
                (x) => new Lazy<FileStream>(() =>
                {

                    var filestream = new FileStream(BuildPathToFile(partition), FileMode.Create, FileAccess.Write, FileShare.ReadWrite, this.BufferSize, this.UseAsync);
                    filestream.Write(_leftBracketSymbol);

                    return filestream;
                }));

            // Reading Value here opens the file and writes the bracket on first use, before the
            // gate is taken.
            FileStream writerToUse = streamWriter.Value;
            SemaphoreSlim partSlimSem = _partSemaphores.GetOrAdd(partition, (x) => new SemaphoreSlim(1, 1));
            partSlimSem.Wait();
            try
            {
                byte[] msgBytes = Encoding.UTF8.GetBytes(msgEnvelope);
                streamWriter.Value.Write(msgBytes.AsSpan());
                streamWriter.Value.Write(_commaDelimiter.AsSpan());
            }
            finally
            {
                partSlimSem.Release();
            }
        }

        /// <summary>
        /// Handle creation of the folder and metadata file upon when the first
        /// message in the stream is received.
        /// </summary>
        private void OnFirstMessageReceived()
        {
            // The recording's state decides which metadata is written; a null control object ends
            // in an exception.
            var msgRecState = ServiceManager.GetMsgRecControlObject(_gridConnection, _sessionRecordingId, lockObject: false);
            if (msgRecState != null)
            {
                this.Status = msgRecState.Status;
                switch (this.Status)
                {
                    // A running recording: Enabled as Aldator.MessageRecording.Client starts and enables it, Recording as the web service names it.
                    case MessageRecordingStatus.Started:
                    case MessageRecordingStatus.Enabled:
                    case MessageRecordingStatus.Recording:
                        {
                            // StartTime is in Unix seconds; a start whose year falls before 1900
                            // is rejected.
                            var recStartTime = DateTimeOffset.FromUnixTimeSeconds(msgRecState.StartTime);
                            if (recStartTime.Year < 1900)
                            {
                                var errMsg = "The session recording start time is null or missing in the recording control object";
                                _logger.LogError(errMsg);
                                throw new Exception(errMsg);
                            }

                            _sessionRecordingName = msgRecState.Name;

                            // The session folder is named after the control object's Id under the
                            // base folder; partition files and metadata are written there.
                            _sessionRecordingFolderName = Path.Combine(_baseFolderName, msgRecState.Id);
                            Directory.CreateDirectory(_sessionRecordingFolderName);

                            // For a running recording, the metadata gets an end time of start plus
                            // duration; for example, a start of 1,000 s and a duration of 3,600 s
                            // give 4,600 s after the Unix epoch.
                            var meta = new MessageRecordingHostMetadata(msgRecState, recStartTime.AddSeconds(msgRecState.RecordingDurationSeconds));

                            var metaAsJsonString = MessageRecordingHostMetadata.ToJson(meta);
                            File.WriteAllText(Path.Combine(_sessionRecordingFolderName, "rec-metadata-" + msgRecState.Id + ".json"), metaAsJsonString);
                            break;
                        }
                        
                    // Unstaged: a stored recording that the player stages to disk.
                    case MessageRecordingStatus.Stopped:
                    case MessageRecordingStatus.StartedUnbounded:
                    case MessageRecordingStatus.Unstaged:
                        {
                            var recStartTime = DateTimeOffset.FromUnixTimeSeconds(msgRecState.StartTime);
                            if (recStartTime.Year < 1900)
                            {
                                var errMsg = "The session recording start time is null or missing in the recording control object";
                                _logger.LogError(errMsg);
                                throw new Exception(errMsg);
                            }
                            _sessionRecordingName = msgRecState.Name;

                            _sessionRecordingFolderName = Path.Combine(_baseFolderName, msgRecState.Id);

                            Directory.CreateDirectory(_sessionRecordingFolderName);

                            // Stopped, unbounded or stored recordings get metadata built from the
                            // control object alone, without a computed end time.
                            var meta = new MessageRecordingHostMetadata(msgRecState);

                            var metaAsJsonString = MessageRecordingHostMetadata.ToJson(meta);
                            File.WriteAllText(Path.Combine(_sessionRecordingFolderName, "rec-metadata-" + msgRecState.Id + ".json"), metaAsJsonString);
                            break;
                        }
                    // Any other status throws before a folder or file is created.
                    default:
                        {
                            var errString = $"The {nameof(FileManagerWriter)} class does not support the message recording status {this.Status}";
                            throw new NotSupportedException(errString);
                        }

                }

            }
            else
            {
                var errMsg = "The message recording state object is missing, perhaps recording session was stopped or paused.";
                _logger.LogError(errMsg);
                throw new Exception(errMsg);
            }
        }

        private string BuildPathToFile(int partitionNumber)
        {
            // Partition numbers are zero-padded to four digits, so 7 becomes msg-0007.json, which
            // matches the slice that ExtractPartitionNumber reads.
            var fileName = $"msg-{partitionNumber:0000}.json";
            return Path.Combine(_sessionRecordingFolderName, fileName);
        }

        private void Dispose(bool disposing)
        {
            if (_isDisposed) return;

            _isDisposed = true;

            if (disposing)
            {
                lock (_globalLock)
                {
                    // loop over all open file streams, remove last comma, close array, and dispose streamwriter objects within
                    foreach (var writer in _fileStreams.Values)
                    {
                        // some streams might not have a message
                        if (writer.Value.Position > 2)
                        {
                            // After at least one message the last byte is the trailing comma, and
                            // stepping back one byte lets the closing bracket overwrite it; a
                            // stream holding only the opening bracket keeps its position and ends
                            // as [].
                            writer.Value.Position -= 1;
                        }
                        writer.Value.Write(_rightBracketSymbol);
                        writer.Value.Flush();
                        writer.Value.Dispose();
                    }
                    // update recording metadata with stop time and status as completed
                    var recordingMetadataFileName = Path.Combine(_sessionRecordingFolderName, "rec-metadata-" + _sessionRecordingId + ".json");

                    // The metadata is rewritten only when its file exists and a recording id was
                    // given.
                    if (File.Exists(recordingMetadataFileName) && !string.IsNullOrEmpty(_sessionRecordingId))
                    {
                        var jsonTextFileContent = File.ReadAllText(recordingMetadataFileName);
                        var recordingMetadataObject = MessageRecordingHostMetadata.FromJson(jsonTextFileContent);

                        // Running recordings become Complete with a stop time of now, and an
                        // unbounded one becomes Stopped; Stopped and Unstaged recordings keep
                        // their stored status.
                        switch (this.Status)
                        {
                            case MessageRecordingStatus.Started:
                            case MessageRecordingStatus.Enabled:
                            case MessageRecordingStatus.Recording:
                                recordingMetadataObject.StopTime = DateTimeOffset.UtcNow;
                                recordingMetadataObject.Status = MessageRecordingStatus.Complete;
                                break;
                            case MessageRecordingStatus.StartedUnbounded:
                                recordingMetadataObject.Status = MessageRecordingStatus.Stopped;
                                break;
                        }
                        // The name taken from the control object is written back in every case.
                        recordingMetadataObject.Name = _sessionRecordingName;
                        var recordingMetadataJson = MessageRecordingHostMetadata.ToJson(recordingMetadataObject);
                        File.WriteAllText(Path.Combine(_sessionRecordingFolderName, "rec-metadata-" + _sessionRecordingId + ".json"), recordingMetadataJson);

                    }
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Clear()
        {
            // Clear finalizes the files exactly like Dispose, and the partition streams are closed
            // afterwards.
            Dispose();
        }

        /// <summary>
        /// Static, so the first-message setup and Dispose of all writer instances share one lock.
        /// </summary>
        private static object _globalLock = new object();

    }
}
