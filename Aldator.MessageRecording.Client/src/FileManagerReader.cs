/*
 * Reads back message recordings stored as msg-NNNN.json partition files in a session folder, one
 * chunk of entries at a time. CreateInstance builds the reader, loads the session's rec-metadata
 * file if there is one, and rejects a missing folder. ReadMsgChunkFromFile and ReadFromFileAsync
 * keep one open JSON reader per file name in _jsonStreams, guarded by a per-file semaphore. Each
 * call therefore resumes where the previous call on that file stopped, and adds the number of
 * entries it read to _numberRetrievedMessages. ReadNextChunk wraps a synchronous read in a
 * MessageChunk, and Dispose closes every open reader and drops all progress counts.
 */
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Threading;
using System.Threading.Tasks.Dataflow;
using System.Threading.Tasks;
using Aldator.Client;
using Newtonsoft.Json;
using Aldator.Connectors.Common.MessageRecording;
using Microsoft.Extensions.Logging;
using System.Collections.Concurrent;
using System;

namespace Aldator.MessageRecording.Client
{

    public class FileManagerReader : IDisposable
    {
        Cache<string, object> _cacheForPartitionCalcs;
        GridConnection _gridConnection;
        ILogger _logger;

        private bool _isDisposed;

        /// <summary>
        /// Keyed by bare file name and compared case-insensitively, so a path and its file name, or
        /// two casings of the name, share one reader and one read position.
        /// </summary>
        private readonly ConcurrentDictionary<string, ReaderHolder> _jsonStreams = new ConcurrentDictionary<string, ReaderHolder>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Running total of entries returned per bare file name; a key appears only after a read
        /// has returned at least one entry.
        /// </summary>
        private readonly ConcurrentDictionary<string, int> _numberRetrievedMessages = new ConcurrentDictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        private MessageRecordingHostMetadata _recordingMetadataObject;
        private string _sessionRecordingId = string.Empty;
        private string _sessionRecordingFolderName = string.Empty;
        private string _pathToMsgRecMetadataFile = string.Empty;
        /// <summary>
        /// Filled by the first run of the file-listing block in ReadNextChunks and reused
        /// afterwards, so files that appear later are not listed.
        /// </summary>
        private IEnumerable<string> fileNames;
        private int _bufferSize { get; set; } = 4096;
        private bool _useAsync { get; set; } = true;
        private int _maxNumberOfWorkersToUse = Environment.ProcessorCount;
        /// <summary>
        /// Decodes without a BOM and without throwing on invalid bytes; invalid sequences become
        /// replacement characters instead of failing the read.
        /// </summary>
        private UTF8Encoding _noBomEncoding = new UTF8Encoding(encoderShouldEmitUTF8Identifier: false, throwOnInvalidBytes: false);
        /// <summary>
        /// One serializer shared by the reads of all files.
        /// </summary>
        private JsonSerializer _jsonSerializer = new JsonSerializer();

        public int MessageChunkSize { get; private set; } = 100;

        public bool MessageRecordingFolderExists { get; private set; }

        public string RecordingId { get; private set; }

        private FileManagerReader(GridConnection gridConnection, 
            string recordingId, 
            string pathToRecordingFolder, 
            int messageChunkSize,
            ILogger logger)
        {
            _gridConnection = gridConnection;
            // A null id is stored as an empty string, so RecordingId is never null.
            this.RecordingId = recordingId == null ? string.Empty : recordingId;
            _cacheForPartitionCalcs = new CacheBuilder<string, object>(0u, gridConnection)
                .Build();
            _sessionRecordingFolderName = pathToRecordingFolder;
            
            if (Directory.Exists(pathToRecordingFolder))
            {
                MessageRecordingFolderExists = true;
                // The session id is the last segment of the folder path; for a folder ending in
                // rec-42 the metadata file looked up is rec-metadata-rec-42.json.
                _sessionRecordingId = _sessionRecordingFolderName.Substring(_sessionRecordingFolderName.LastIndexOf(Path.DirectorySeparatorChar) + 1);
                _pathToMsgRecMetadataFile = Path.Combine(_sessionRecordingFolderName, "rec-metadata-" + _sessionRecordingId + ".json");
                
                // A missing metadata file leaves _recordingMetadataObject null, but the folder
                // still counts as existing.
                if (File.Exists(_pathToMsgRecMetadataFile))
                {
                    var jsonTextFileContent = File.ReadAllText(_pathToMsgRecMetadataFile);
                    _recordingMetadataObject = MessageRecordingHostMetadata.FromJson(jsonTextFileContent);
                }
            }
            // A chunk size of zero or less keeps the default of 100 entries per read.
            if(messageChunkSize > 0)
            {
                this.MessageChunkSize = messageChunkSize;
            }

            _logger = logger;
        }

        /// <summary>
        /// Creates FileManagerReder instance/>
        /// </summary>
        /// <exception cref="DirectoryNotFoundException"></exception>
        public static FileManagerReader CreateInstance(GridConnection gridConnection, 
            string recordingId, 
            string pathToRecordingFolder, 
            int messageChunkSize, 
            ILogger logger)
        {
            // The constructor does all the work; this only turns a missing folder into
            // DirectoryNotFoundException, so every returned instance had an existing folder at
            // creation time.
            var returnObj = new FileManagerReader(gridConnection, recordingId, pathToRecordingFolder, messageChunkSize, logger);
            
            if (returnObj.MessageRecordingFolderExists)
            {
                return returnObj;
            } 
            else 
            {
                var errorMsg = "The message recording folder (" + pathToRecordingFolder + ") does not exist.";
                throw new DirectoryNotFoundException(errorMsg);
            }
        }

        public ConcurrentDictionary<string, MessageChunk> ReadNextChunks()
        {
            ConcurrentDictionary<string, MessageChunk> returnDict = new ConcurrentDictionary<string, MessageChunk>();
            // First dataflow stage: lists msg-*.json files in the folder and all its subfolders,
            // and caches the list in fileNames.
            var getFilesTask = new TransformBlock<string, IEnumerable<string>>(targetDirectory =>
            {
                if (fileNames is null)
                {
                    fileNames = Directory.EnumerateFiles(targetDirectory, "msg-*.json", SearchOption.AllDirectories);
                }
                return fileNames;
            });

            // Second stage: reads one chunk from each listed file in parallel, with
            // DateTimeOffset.UtcNow as the upper boundary, and keys each MessageChunk by its file
            // path.
            var readMsgsTask = new TransformBlock<IEnumerable<string>, ConcurrentDictionary<string, MessageChunk>>(files =>
            {
                var allMsgs = new ConcurrentDictionary<string, MessageChunk>();

                var options = new ParallelOptions() { MaxDegreeOfParallelism = Environment.ProcessorCount };

                _ = Parallel.ForEach(files, options, file =>
                  {
                      List<MessageRecordingEntry> thisFileMessages = ReadMsgChunkFromFile(file, DateTimeOffset.UtcNow ,out MessageProcessorStatus st).ToList();
                      allMsgs.TryAdd(file, new MessageChunk(thisFileMessages, GetNumberRetrievedMessages(file), thisFileMessages.Count, file, st));
                  });
                return allMsgs;  
            });
            return returnDict;
        }

        /// <summary>
        /// Reads one message chunk at a time passing an upper timestamp boundary.
        /// Usually called from different threads to read messages in parallel.
        /// </summary>
        public IEnumerable<MessageRecordingEntry> ReadMsgChunkFromFile(string fileName, DateTimeOffset upperBoundary, out MessageProcessorStatus status)
        {
            // Counts the entries taken in this call; the outer finally adds this count to the
            // per-file total even when the read ends in an exception.
            int numberReadMessages = 0; 
            var messages = new List<MessageRecordingEntry>(MessageChunkSize);
            status = MessageProcessorStatus.Success; // assume happy path, modify below if needed
            // The key is computed before the try so that the finally block can use it.
            string key = NormalizeFileKey(fileName);
            try
            {
                // execute standard checks before locking the threads

                if (!File.Exists(BuildPathToFile(fileName)))
                {
                    status = MessageProcessorStatus.FileDoesNotExist;
                    return messages;
                }

                // The first call for a file name decides whether its stream opens in sync or async
                // mode; later calls reuse that stream whatever mode they ask for.
                var holder = GetOrCreateHolder(fileName, useAsync: false);
                // Only one caller per file reads at a time, so two threads never consume the same
                // entries or interleave tokens.
                holder.Gate.Wait();
                try
                {
                    var reader = holder.Reader.Value;
                    // read messages up to the number and while not reaching the end of json array
                    while (numberReadMessages < MessageChunkSize && reader.Read())
                    {
                        // Other tokens, such as the array brackets, are skipped; Deserialize
                        // consumes the whole object and leaves the reader just after it. Example:
                        // with a chunk size of 100 and a file of 250 entries, successive calls
                        // return 100, 100, 50 and then 0 entries.
                        if (reader.TokenType == JsonToken.StartObject)
                        {
                            MessageRecordingEntry entry = _jsonSerializer.Deserialize<MessageRecordingEntry>(reader);
                            // A null entry ends the chunk early; the entries already read in this
                            // call are still returned.
                            if (entry is null)
                            {
                                status = MessageProcessorStatus.InterruptedDueToNullMessage;
                                break;
                            }
                            numberReadMessages++;
                            messages.Add(entry);

                            // An entry newer than upperBoundary is still added and reading
                            // continues; the status only flags that the chunk ran past the
                            // boundary, so any filtering by time is left to the caller.
                            if (entry.Timestamp > upperBoundary && status != MessageProcessorStatus.SuccessWithTimestampMsgOverrun)
                                status = MessageProcessorStatus.SuccessWithTimestampMsgOverrun;

                        }
                    }

                    // NOTE: do not dispose reader/handle here so it remains open for next chunk read call
                    return messages;
                }
                finally
                {
                    // Released on every path, including deserialization errors, so a failed read
                    // does not block later reads of the same file.
                    holder.Gate.Release();
                }
            }
            catch (Exception e)
            {
                // Errors are logged and reported through the status instead of being thrown; the
                // entries read before the error are returned, and the reader stays where it
                // stopped.
                _logger.LogError(e, "The error occurred while reading the messages from the {name} source file.", fileName);
                status = MessageProcessorStatus.Exception;
                return messages;
            }
            finally
            {
                // AddOrUpdate adds atomically; for example, a stored 100 plus 50 read now gives
                // 150.
                if(numberReadMessages > 0) {
                    _numberRetrievedMessages.AddOrUpdate(key, numberReadMessages, (_, oldValue) => oldValue + numberReadMessages);
                }

            }
        }

        public MessageChunk ReadNextChunk(string file, DateTimeOffset upperBoundary)

        {
            // Only FileDoesNotExist gets the empty MessageChunk with null Messages; every other
            // status, including Exception, carries the entries read and the running total after
            // this read.
            List<MessageRecordingEntry> messages = ReadMsgChunkFromFile(file, upperBoundary, out MessageProcessorStatus st).ToList();
            MessageChunk result = null;
            if (st == MessageProcessorStatus.FileDoesNotExist)
            {
                result = new MessageChunk(file, st);
            }
            else
            {
               result = new MessageChunk(messages, GetNumberRetrievedMessages(file), messages.Count, file, st);
            }
            return result;
        }

        /// <summary>
        /// Async counterpart of ReadMsgChunkFromFile, with the same chunk size, boundary, status
        /// and counting rules; it returns the list and status as a tuple instead of through an out
        /// parameter.
        /// </summary>
        public async Task<(List<MessageRecordingEntry>, MessageProcessorStatus)> ReadFromFileAsync(string fileName, DateTimeOffset upperBoundary)
        {
            int numberReadMessages = 0;
            (List<MessageRecordingEntry> messages, MessageProcessorStatus status) result = (new List<MessageRecordingEntry>(), MessageProcessorStatus.Success);
            string key = NormalizeFileKey(fileName);
            try
            {
                // execute standard checks before locking the threads

                if (!File.Exists(BuildPathToFile(fileName)))
                {
                    result.status = MessageProcessorStatus.FileDoesNotExist;
                    return result;
                }

                var holder = GetOrCreateHolder(fileName, useAsync: true);
                // WaitAsync lets the gate be held across the awaited reads below, where a lock
                // statement could not be held.
                await holder.Gate.WaitAsync().ConfigureAwait(false);
                try
                {
                    var reader = holder.Reader.Value;
                    // read messages up to the number and while not reaching the end of json array
                    while (numberReadMessages < MessageChunkSize && await reader.ReadAsync().ConfigureAwait(false))
                    {
                        if (reader.TokenType == JsonToken.StartObject)
                        {
                            // Deserialize itself runs synchronously; only the step from one token
                            // to the next is awaited.
                            MessageRecordingEntry entry = _jsonSerializer.Deserialize<MessageRecordingEntry>(reader);
                            if (entry is null)
                            {
                                result.status = MessageProcessorStatus.InterruptedDueToNullMessage;
                                break;
                            }
                            numberReadMessages++;
                            result.messages.Add(entry);

                            if (entry.Timestamp > upperBoundary && result.status != MessageProcessorStatus.SuccessWithTimestampMsgOverrun)
                                result.status = MessageProcessorStatus.SuccessWithTimestampMsgOverrun;

                        }
                    }

                    // NOTE: do not dispose reader/handle here so it remains open for next chunk read call
                    return result;
                }
                finally
                {
                    holder.Gate.Release();
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, "The error occurred while reading the messages from the {name} source file.", fileName);
                result.status = MessageProcessorStatus.Exception;
                return result;
            }
            finally
            {
                if (numberReadMessages > 0)
                {
                    _numberRetrievedMessages.AddOrUpdate(key, numberReadMessages, (_, oldValue) => oldValue + numberReadMessages);
                }
            }
        }

        /// <summary>
        /// Looks only at the direct subfolders of the root. A folder counts as a recording when it
        /// holds rec-metadata-&lt;folder name&gt;.json that parses to a non-null object; other
        /// folders are skipped without error.
        /// </summary>
        public static IEnumerable<MessageRecordingHostMetadata> GetRecordingFolders(string rootRecordingFolder, ILogger logger)
        {
            
            var msgRecordingsMetadataList = new List<MessageRecordingHostMetadata>();
            // An empty string is also rejected with ArgumentNullException.
            if (string.IsNullOrEmpty(rootRecordingFolder)) 
                { throw new ArgumentNullException(nameof(rootRecordingFolder)); }
            if (Directory.Exists(rootRecordingFolder)) 
            {
                var folderNames = new List<string>(Directory.EnumerateDirectories(rootRecordingFolder));
                foreach (var folder in folderNames)
                {
                    var msgRecordingName = folder.Substring(folder.LastIndexOf(Path.DirectorySeparatorChar) + 1);
                    var metaFileName = Path.Combine(folder, "rec-metadata-" + msgRecordingName + ".json");
                    if (File.Exists(metaFileName)) 
                    {
                        var meta = MessageRecordingHostMetadata.FromJson(File.ReadAllText(metaFileName));
                        if(meta != null)
                        {
                            msgRecordingsMetadataList.Add(meta);
                        }
                    }
                }
                // The logged count covers all subfolders, not only the recordings found.
                logger.LogInformation($"{folderNames.Count} directories found.");
            }
            else
            {
                var errMsg = "The specified message recording root folder (" + rootRecordingFolder + ") does not exist.";
                throw new DirectoryNotFoundException(errMsg);
            }
            
            return msgRecordingsMetadataList;
        }

        /// <exception cref="DirectoryNotFoundException"></exception>
        public void DeleteMessageRecordingFolder()
        {
            if (Directory.Exists(_sessionRecordingFolderName))
            {
                // Deletes the session folder recursively, together with all its partition and
                // metadata files.
                Directory.Delete(_sessionRecordingFolderName, true);
            }
            else
            {
                var errorMsg = "The associated message recording folder (" + _sessionRecordingFolderName + ") does not exist.";
                throw new DirectoryNotFoundException(errorMsg);
            }
        }

        /// <summary>
        /// Lists msg-*.json files in the session folder itself, not its subfolders, and pairs each
        /// bare name with its four-character partition text, e.g. (msg-0007.json, 0007).
        /// </summary>
        public List<(string, string)> GetMessageFilesAndPartitions()
        {
            var returnTuple = new List<(string, string)>();
            
            if (Directory.Exists(_sessionRecordingFolderName))
            {
                var dir = new DirectoryInfo(_sessionRecordingFolderName);
                
                foreach ( var file in dir.EnumerateFiles("msg-*.json")) 
                { 
                    returnTuple.Add((file.Name, ExtractPartitionNumberAsString(file.Name)));
                }
            }
            else
            {
                var errorMsg = "The specified message recording session folder (" + _sessionRecordingFolderName + ") does not exist";
                throw new DirectoryNotFoundException(errorMsg);
            }
                
            return returnTuple;
        }
        

        /// <summary>
        /// Extracts the part of the file name that contains the partition number,
        /// converts it to an integer using C# convert extension and returns it as an integer.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns>integer</returns>
        public static int ExtractPartitionNumber(string fileName)
        {
            // Takes the four characters after the msg- prefix, so msg-0007.json gives 7; names
            // shorter than eight characters throw ArgumentOutOfRangeException, and non-digit text
            // throws FormatException.
            return Convert.ToInt32(fileName.Substring(4, 4));
        }

        private string ExtractPartitionNumberAsString(string fileName)
        {
            // Same slice as ExtractPartitionNumber but kept as text, so leading zeros are
            // preserved.
            return fileName.Substring(4, 4);
        }

        // note this may not be up to date on message read progress
        internal int GetNumberRetrievedMessages(string fileName)
        {
            // Normalized the same way as the read paths, so a full path and its bare name report
            // the same total.
            var key = NormalizeFileKey(fileName);
            if (_numberRetrievedMessages.TryGetValue(key, out var count))
                return count;
            return 0;
        }

        private void Dispose(bool disposing)
        {
            // A second call does nothing; the instance cannot be reopened after Dispose or Clear.
            if (_isDisposed) return;

            _isDisposed = true;

            if (disposing)
            {
                // Readers that were never used hold no stream, and ReaderHolder.Dispose closes
                // only the readers that were created.
                lock (_globalLock)
                {
                    foreach (var holder in _jsonStreams.Values)
                        holder.Dispose();

                    _jsonStreams.Clear();
                    // Progress counts are dropped together with the readers.
                    _numberRetrievedMessages.Clear();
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
            // Clear behaves exactly like Dispose; the instance is finished afterwards.
            Dispose();
        }

        /// <summary>
        /// Static, so the Dispose calls of all reader instances serialize on one lock.
        /// </summary>
        private static object _globalLock = new object();

        /// <summary>
        /// Pairs one file's lazily opened reader with the semaphore that serializes access to it.
        /// </summary>
        private sealed class ReaderHolder : IDisposable
        {
            public ReaderHolder(Func<JsonTextReader> readerFactory)
            {
                Gate = new SemaphoreSlim(1, 1);
                // ExecutionAndPublication runs the factory at most once, so concurrent first
                // readers share one FileStream.
                Reader = new Lazy<JsonTextReader>(readerFactory, System.Threading.LazyThreadSafetyMode.ExecutionAndPublication);
            }

            public SemaphoreSlim Gate { get; }
            public Lazy<JsonTextReader> Reader { get; }

            public void Dispose()
            {
                // Checking IsValueCreated avoids opening a file only to close it; because
                // CloseInput is set, closing the reader also closes the StreamReader and the
                // FileStream.
                if (Reader.IsValueCreated)
                    Reader.Value.Close();
                Gate.Dispose();
            }
        }

        /// <summary>
        /// Reduces a path to its file name, so a full path ending in msg-0003.json and the bare
        /// name msg-0003.json map to the same key.
        /// </summary>
        private string NormalizeFileKey(string fileName) => Path.GetFileName(fileName);

        private string BuildPathToFile(string fileName)
        {
            // Accepts either an absolute file path, or a file name under the session folder.
            if (Path.IsPathRooted(fileName))
                return fileName;

            // Relative names, including ones that contain subfolders, are resolved under the
            // session folder.
            return Path.Combine(_sessionRecordingFolderName, fileName);
        }

        private JsonTextReader CreateJsonReader(string fileName, bool useAsync)
        {
            var path = BuildPathToFile(fileName);
            // Read access with FileShare.ReadWrite lets the file be read while a writer still has
            // it open for writing.
            var stream = new FileStream(
                path,
                FileMode.Open,
                FileAccess.Read,
                FileShare.ReadWrite,
                _bufferSize,
                useAsync: useAsync);

            // No BOM detection: bytes are decoded as UTF-8 as they are, through a 1024-character
            // buffer, and disposing the StreamReader also closes the FileStream.
            var textReader = new StreamReader(stream, _noBomEncoding, detectEncodingFromByteOrderMarks: false, 1024, leaveOpen: false);
            // SupportMultipleContent lets the reader go on past the end of one top-level value
            // instead of stopping there; CloseInput makes Close release the whole stream chain.
            return new JsonTextReader(textReader)
            {
                SupportMultipleContent = true,
                CloseInput = true
            };
        }

        private ReaderHolder GetOrCreateHolder(string fileName, bool useAsync)
        {
            var key = NormalizeFileKey(fileName);

            // GetOrAdd may run the factory more than once under contention, but only one holder is
            // stored; discarded holders never opened a file because the reader is lazy. The
            // fileName of the caller whose holder is stored fixes the path that is opened.
            return _jsonStreams.GetOrAdd(key, _ =>
            {
                return new ReaderHolder(() => CreateJsonReader(fileName, useAsync));
            });
        }
        

    }
}
