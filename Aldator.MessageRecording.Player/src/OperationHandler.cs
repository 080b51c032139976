/*
 * Runs this worker host's share of message-recording work. It stages recordings from a SQL Server
 * or SQLite persistence store into files by partition under a base folder, persists local
 * recording files back into that store, lists and deletes recordings on disk, and mirrors
 * persisted metadata into a shared cache namespace. Initialize must run first for each command: it
 * reads configuration, builds the provider caches and, depending on the command id, sets the
 * recording id, the id list, the file reader and dispenser, or the file writer that the later
 * methods read. The persist and stage methods start their long work on background tasks and report
 * progress through a per-recording state control object in the injected cache, where each host
 * writes its own percentage under its IP address. Before persisting, the host that owns partition
 * 0 writes the recording's metadata under a cache lock while the other hosts poll that lock until
 * it reads completed.
 */
namespace Aldator.MessageRecording.Player;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Aldator.Client;
using Aldator.Connectors.Common;
using Aldator.Connectors.Common.MessageRecording;
using Aldator.MessageRecording.Client;
using Aldator.MessageRecording.Client.Parameters;
using Aldator.Modules.Common;
using Aldator.Modules.Common.PersistenceProviderDefinitions;
using Aldator.Sql.PersistenceProviders.Provider;

/// <summary>
/// Defines a manager class to handle all READ and WRITE operation dispatched to this worker process.
/// </summary>
internal class OperationHandler : IDisposable
{
    // private variables defined per IG instance (part)
    private string _modelName = null;

    // this is the root folder
    private string _pathToBaseRecordingFolder = null;

    // this is the recording folder; points to the one that was provided by the client
    private string _pathToCurrentRecordingFolder = null;
    private ILogger _logger = null;
    private IConfiguration _config = null;
    /// <summary>
    /// Provider instance built by GetIMessagePersistenceProviderAsync and reused while the
    /// requested name matches _lastPersistenceProviderName; the persist paths read primary keys
    /// through this field right after that lookup.
    /// </summary>
    private IMessagePersistenceProvider _msgPersistenceProvider = null;
    /// <summary>
    /// Set by Initialize for the single-recording commands and read by PersistMessagesAsync,
    /// StageMessagesAsync and their error reports; the multiple-recording commands leave it
    /// unchanged.
    /// </summary>
    private string _recordingId = null;
    /// <summary>
    /// Created by Initialize for StageMessages after clearing any previous writer; the staging
    /// background task writes through it and clears it when done, and Dispose releases it.
    /// </summary>
    private FileManagerWriter _fileManagerWriter = null;
    /// <summary>
    /// Ids parsed from the comma-separated RecordingId parameter of the multiple-recording
    /// commands; it starts empty, so the batch methods loop over no recordings until Initialize
    /// fills it.
    /// </summary>
    private List<string> _recordingIdList = new();
    /// <summary>
    /// Read from EnableTimeTracking in Initialize and passed to each persistence provider
    /// constructed; false when the value is missing or not a boolean.
    /// </summary>
    private bool _isTimeTrackingEnabled = false;
    /// <summary>
    /// Generic summary passed next to the specific message whenever a host-level error is recorded
    /// on a control object.
    /// </summary>
    private const string _generalErrorMessage = "The last operation completed with errors/warnings, see host specific message for details";
    /// <summary>
    /// Key of this host's entry in each control object's HostLevelProgress dictionary, so hosts
    /// working on the same recording keep separate percentages; two hosts reporting the same
    /// address would share one entry.
    /// </summary>
    private string _localIp = null;
    /// <summary>
    /// Provider directory holding one list of active providers under
    /// Constants.PersistenceProviderDirectoryKey, stored as camel-case JSON; used to map a provider
    /// name to its type.
    /// </summary>
    private Cache<string, List<ProviderDirectoryItem>> _ppDictionaryCache = null;
    /// <summary>
    /// Provider definitions keyed by provider name, holding JSON text that is deserialized into the
    /// SQLite or SQL Server definition class matching the directory entry's type.
    /// </summary>
    private Cache<string, string> _persistenceProviderDefinitionCache = null;
    /// <summary>
    /// Cache key of the per-recording lock object, '&lt;recording id&gt;-lock'. The persist methods
    /// assign it just before calling AddOrUpdateMessageRecordingMetadata, which reads this field
    /// instead of taking the key as a parameter, so it must be set before that call.
    /// </summary>
    private string _msgRecLockingObjKey = null;
    /// <summary>
    /// Injected state cache holding two kinds of entries: control objects keyed by recording id,
    /// which carry status and per-host progress, and lock objects keyed by '&lt;recording
    /// id&gt;-lock'.
    /// </summary>
    private Cache<string, MessageRecordingStateControl> _cache = null;
    /// <summary>
    /// Dispenser for the single-recording commands; Initialize closes any earlier one before
    /// replacing it, and PersistMessagesAsync and DeleteMessageRecordingArtifacts depend on it
    /// having been created for the current recording.
    /// </summary>
    private MessageDispenser _simMessageDispenser;
    private GridConnection _gridConnection;
    /// <summary>
    /// Name of the provider currently held in _msgPersistenceProvider; it starts empty, so the
    /// first lookup of any non-empty name builds a provider.
    /// </summary>
    private string _lastPersistenceProviderName = string.Empty;
    /// <summary>
    /// Messages per reading chunk passed to each FileManagerReader; stays 100 unless
    /// NumberOfMessagesInReadingChunk parses as an integer.
    /// </summary>
    private int _messageChunkSize = 100;
    /// <summary>
    /// Inactivity timeout in seconds for this worker's tracking object; stays 1800 (30 minutes)
    /// unless IGLiveTrackerObjectTimeoutSecs parses as an integer.
    /// </summary>
    private int _igLiveTrackerObjectTimeoutSecs = 1800;

    /// <summary>
    /// Initializes a new instance of the <see cref="OperationHandler"/> class.
    /// </summary>
    /// <param name="logger">The logger runtime object.</param>
    /// <param name="config">The worker's configuration file.</param>
    /// <param name="cache">The cache object.</param>
    public OperationHandler(ILogger logger, IConfiguration config, Cache<string, MessageRecordingStateControl> cache)
    {
        // Only stores the dependencies; no folder, cache or provider exists until Initialize runs.
        _logger = logger;
        _config = config;
        _cache = cache;
    }

    /// <summary>
    /// Initializes the State Manager runtime object.
    /// </summary>
    /// <param name="param">The initialization parameter.</param>
    /// <param name="conn">Aldator global connection to the namespaces.</param>
    public void Initialize(MessagePlayerCommandParameter param, GridConnection conn)
    {
        // errMsg keeps the latest failure from the steps below; once any step sets it, the
        // command-specific setup is skipped and the method records the error and, for every
        // command but Probe, throws.
        string errMsg = string.Empty;
        bool isFolderNameValid = true;
        // The local address is refreshed on each Initialize and becomes the key under which this
        // host reports progress.
        _localIp = Toolbox.GetLocalIPAddress();
        _gridConnection = conn;

        this._logger.LogDebug("New operation handler is getting initialized.");

        // Only Windows and Linux are accepted, and each reads its own configuration key, so the
        // two platforms can hold paths in their own formats.
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            this._pathToBaseRecordingFolder = this._config["PathToBaseRecordingFolder"];
        }
        else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            this._pathToBaseRecordingFolder = this._config["PathToBaseRecordingFolderLinux"];
        }
        else
        {
            throw new Exception($"The detected OS is not currently supported by AldaTor Digital Twins(tm) runtime.");
        }

        try
        {
            // Both caches are built before any provider lookup; a failure here is logged and kept
            // in errMsg but does not stop the folder setup below.
            this._ppDictionaryCache = new CacheBuilder<string, List<ProviderDirectoryItem>>(Constants.ProviderDirectoryNamespace, this._gridConnection)
            .SetSerialization(CamelCaseJsonSerialization.Serialize, CamelCaseJsonSerialization.Deserialize<List<ProviderDirectoryItem>>)
            .Build();
            this._persistenceProviderDefinitionCache = ProviderDefinitions.GetCache(conn, ProviderType.Persistence);
        }
        catch (Exception e)
        {
            errMsg = "Failed to initialize the provider directory cache: " + e.Message;
            this._logger.LogError(errMsg);
        }

        try
        {
            // The base folder is created only when missing; an existing folder keeps its current
            // permissions.
            if (!Directory.Exists(this._pathToBaseRecordingFolder))
            {
                Directory.CreateDirectory(this._pathToBaseRecordingFolder);

                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    // On Windows a newly created folder gets a full-control allow rule for the
                    // local Users group, inherited by its subfolders and files.
                    DirectoryInfo dInfo = new DirectoryInfo(this._pathToBaseRecordingFolder);
                    DirectorySecurity dSecurity = dInfo.GetAccessControl();
                    dSecurity.AddAccessRule(new FileSystemAccessRule(".\\Users", FileSystemRights.FullControl,
                        InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.None,
                        AccessControlType.Allow));
                    dInfo.SetAccessControl(dSecurity);
                }
            }

        }
        catch (Exception exc)
        {
            // A folder failure marks the folder invalid, which skips the configuration reads and
            // all command-specific setup; its message is the one reported at the end.
            errMsg = "Failed to create a base msg recording folder according to the 'PathToBaseRecordingFolder' value in the appsettings.json Message Player configuration file: " + exc.Message;
            isFolderNameValid = false;
        }

        // create or update Message Player IG's blob object in Aldator Live Tracker namespace
        if (isFolderNameValid)
        {
            // The model name is only checked for being non-empty below; a missing or empty value
            // makes Initialize fail.
            this._modelName = this._config["ModelName"];

            try
            {
                // TryParse keeps the default of 100 when the value is missing or not an integer;
                // zero or negative integers are taken as given.
                if (int.TryParse(this._config["NumberOfMessagesInReadingChunk"], out int messageChunkSize)) this._messageChunkSize = messageChunkSize;
            }
            catch { }

            try
            {
                // bool.TryParse writes false into the field when parsing fails, which matches the
                // field's default.
                bool.TryParse(this._config["EnableTimeTracking"], out this._isTimeTrackingEnabled);
            }
            catch { }

            // set the duration of inactivity in seconds after the number of seconds since the last update of the IG's blob object in the Live Tracker.
            // once the threshold is reached, the object will be cleaned up by the Aldator service
            try
            {
                // Same rule as the chunk size: 1800 stays unless the configured value parses as an
                // integer.
                if (int.TryParse(this._config["IGLiveTrackerObjectTimeoutSecs"], out int igLiveTrackerObjectTimeoutSecs)) this._igLiveTrackerObjectTimeoutSecs = igLiveTrackerObjectTimeoutSecs;
            }
            catch { }

            // The tracking object is written synchronously on every Initialize; a failure sets
            // errMsg, which then blocks the command-specific setup.
            try
            {
                // This will add/update the Message Player IG's tracking object with a new timestamp every time DT app is started
                ServiceManager.AddOrUpdateMsgRecPlayerIgTrackingObject(this._gridConnection, this._igLiveTrackerObjectTimeoutSecs).GetAwaiter().GetResult();
            }
            catch (Exception exc)
            {
                errMsg = "Failed to update a Message Player IG's tracking object: " + exc.Message;
            }
        }

        // Command state is prepared only when the folder is usable, a model name is configured and
        // no earlier step failed; commands not listed in the switch, such as Probe, need no extra
        // state.
        if (isFolderNameValid && !string.IsNullOrEmpty(this._modelName) && string.IsNullOrEmpty(errMsg))
        {
            switch (param.CommandId)
            {
                case MessagePlayerCommand.PersistMessages:
                case MessagePlayerCommand.GetRecordingContent:
                    if (!string.IsNullOrEmpty(param.RecordingId))
                    {
                        // The id is stored before the folder lookup, so a not-found error is
                        // reported against this recording.
                        this._recordingId = param.RecordingId;
                        // Find compares ids with ordinal, case-sensitive equality, so a folder
                        // whose id differs only in letter case is reported as not found.
                        var recordingFoldersList = FileManagerReader.GetRecordingFolders(this._pathToBaseRecordingFolder, this._logger).ToList();
                        MessageRecordingHostMetadata targetRecording = recordingFoldersList.Find(x => x.Id == param.RecordingId);
                        if (targetRecording != null && string.Equals(targetRecording.Id, param.RecordingId, StringComparison.OrdinalIgnoreCase))
                        {
                            // The folder path is built from the requested id only after Find has
                            // matched it to an existing recording folder.
                            this._pathToCurrentRecordingFolder = Path.Combine(this._pathToBaseRecordingFolder, param.RecordingId);
                            var fileManagerReader = FileManagerReader.CreateInstance(conn, this._recordingId, this._pathToCurrentRecordingFolder, _messageChunkSize, this._logger);

                            // A dispenser left by an earlier Initialize on this instance is closed
                            // before the new one replaces it.
                            if(_simMessageDispenser != null)
                            {
                                _simMessageDispenser.Close();
                            }
                            this._simMessageDispenser = new MessageDispenser(fileManagerReader, this._gridConnection, param.CommandId, this._logger);                        
                        }
                        else
                        {
                            errMsg = $"The message recording {param.RecordingId} was not found in the base message recording folder {this._pathToBaseRecordingFolder}";
                        }
                    }
                    else
                    {
                        errMsg = $"The recording Id was not supplied to the Message Player as part of the {param.CommandId}'s parameter";
                    }
                    break;
                case MessagePlayerCommand.StageMultipleRecordings:
                case MessagePlayerCommand.PersistMultipleRecordings:
                case MessagePlayerCommand.DeleteMultipleRecordings:
                    if (!string.IsNullOrEmpty(param.RecordingId))
                    {
                        // Ids are split on commas without trimming: 'a, b' yields 'a' and ' b',
                        // and 'a,,b' keeps an empty id, which later resolves to the base folder
                        // itself and is rejected by IsInsideBaseRecordingFolder.
                        this._recordingIdList = param.RecordingId.Split(',').ToList();
                    }
                    else
                    {
                        errMsg = $"The list of recording Ids was not supplied to the Message Player as part of the {param.CommandId}'s parameter";
                    }
                    break;
                case MessagePlayerCommand.StageMessages:
                    if (!string.IsNullOrEmpty(param.RecordingId))
                    {
                        this._recordingId = param.RecordingId;
                        // The previous writer is cleared before a writer for the requested
                        // recording is created in the base folder.
                        this._fileManagerWriter?.Clear();
                        this._fileManagerWriter = FileManagerWriter.CreateInstance(conn, this._pathToBaseRecordingFolder, this._recordingId, 4096, true, this._logger);
                    }
                    else
                    {
                        errMsg = $"The recording Id was not supplied to the Message Player as part of the {param.CommandId}'s parameter";
                    }
                    break;
                default:
                    break;
            }            
        }
        else if (isFolderNameValid)
        {
            // Reached when the folder is valid but the model name is empty or an earlier step set
            // errMsg; this message replaces any earlier one.
            errMsg = "The Message Player model name is not defined in the appsettings.json Message Player configuration file";
        }

        // Every failure is logged and attached to the recording's control object as a host-level
        // error; Probe only records it, every other command also throws.
        if (!string.IsNullOrEmpty(errMsg))
        {
            this._logger.LogError(errMsg);
            ServiceManager.AddHostLevelErrorToMsgRecControlObject(this._gridConnection, param.CommandId, errMsg, OperationHandler._generalErrorMessage, this._recordingId);
            if (param.CommandId != MessagePlayerCommand.Probe)
            {
                throw new Exception(errMsg);
            }
        }
    }

    /// <summary>
    /// Gets the list of messages recordings.
    /// </summary>
    /// <returns>Returns the list of message recordings serialized as JSON.</returns>
    public string GetMessageRecordings()
    {
        // The base folder is scanned on every call; the result is the list
        // FileManagerReader.GetRecordingFolders returns, serialized as camel-case JSON.
        this._logger.LogInformation("Get the list of message recordings.");
        List<MessageRecordingHostMetadata> folderPaths = FileManagerReader.GetRecordingFolders(this._pathToBaseRecordingFolder, this._logger).ToList();

        return CamelCaseJsonSerialization.Serialize(folderPaths);
    }

    /// <summary>
    /// Persists messages.
    /// </summary>
    /// <param name="persistenceProviderName">Specifies the name of a persistence storage provider.</param>
    public async Task PersistMessagesAsync(string persistenceProviderName)
    {
        // Needs Initialize for PersistMessages or GetRecordingContent on the same recording, which
        // sets _pathToCurrentRecordingFolder, _recordingId and the dispenser; without that folder
        // path the method reports that no messages exist on this host.
        this._logger.LogInformation("The persist messages command is called.");

        // Becomes Existing only when the store already held the recording's metadata; since only
        // the partition 0 host can get that result, only it deletes the '-b' recording at the end.
        MessageRecordingPresence msgRecStatus = MessageRecordingPresence.New;
        IMessagePersistenceProvider messagePersistenceProvider = null;
        string pathToRecordingMetadataFile = string.Empty;
        string errMsg = string.Empty;

        if (!string.IsNullOrEmpty(this._pathToCurrentRecordingFolder))
        {
            // For recording id abc the metadata file is rec-metadata-abc.json inside the recording
            // folder.
            pathToRecordingMetadataFile = Path.Combine(this._pathToCurrentRecordingFolder, "rec-metadata-" + this._recordingId + ".json");

            if (File.Exists(pathToRecordingMetadataFile))
            {
                // The lock key must be in the field before AddOrUpdateMessageRecordingMetadata
                // runs, because that method reads it from there.
                this._msgRecLockingObjKey = this._recordingId + "-lock";
                var recMetadataFromFileStr = File.ReadAllText(pathToRecordingMetadataFile);
                MessageRecordingHostMetadata recMetadataFromFile = MessageRecordingHostMetadata.FromJson(recMetadataFromFileStr);

                // partMap marks the partitions this host owns; bit 0 decides whether this host
                // writes the metadata or waits for it.
                var partMap = this._gridConnection.GetLocalPartitionMap();
                try
                {
                    // The lookup throws for an unknown name, an unreadable definition or an
                    // unsupported type; the message is kept in errMsg and reported below.
                    messagePersistenceProvider = await this.GetIMessagePersistenceProviderAsync(persistenceProviderName);
                    if (messagePersistenceProvider != null)
                    {
                        this._simMessageDispenser.MessagePersistenceProvider = messagePersistenceProvider;
                        // Does not return until the recording's metadata is in the store: the
                        // partition 0 host writes it, the other hosts poll the lock object until
                        // it reads completed.
                        msgRecStatus = await AddOrUpdateMessageRecordingMetadata(messagePersistenceProvider, recMetadataFromFile, persistenceProviderName, this._recordingId, partMap);
                        // The key is read through _msgPersistenceProvider, the instance the lookup
                        // just returned, and stored in the dispenser's map under the recording id,
                        // replacing any earlier key.
                        int primaryKey = await this._msgPersistenceProvider.GetMessageRecordingPrimaryKeyAsync(this._recordingId);
                        this._simMessageDispenser.PrimaryMsgRecordKeys.AddOrUpdate(this._recordingId, (k) => primaryKey, (k, v) => primaryKey);
                    }
                }
                catch (Exception exc)
                {
                    errMsg = exc.Message;
                }

                if (string.IsNullOrEmpty(errMsg) && messagePersistenceProvider != null)
                {
                    // File processing runs on a background task that is not awaited, so the
                    // returned Task completes once the work is scheduled; completion and failures
                    // are reported only through the control object.
                    _ = Task.Run(() =>
                    {
                        try
                        {
                            // One entry per message file together with the partition it belongs
                            // to; each file is processed on its own.
                            List<(string FileName, string PartitionId)> fileInfoList = this._simMessageDispenser.FileReader.GetMessageFilesAndPartitions();
                        int totalCount = fileInfoList.Count;
                        // nStep is 20% of the file count, rounded half away from zero: 50 files
                        // give 10, 7 files give 1.4 and so 1, 2 files give 0.4 and so 0, which the
                        // next line raises to 1 so the modulo below never divides by zero.
                        int nStep = (int)Math.Round(((double)totalCount / 100) * 20, MidpointRounding.AwayFromZero); // track progress in 20% increments .. could be 1%, 10% or 33% etc.
                        if (nStep == 0) nStep = 1;
                        int currentCount = 0;
                        long pendingSeqId = 0;
                        var options = new ParallelOptions()
                        {
                            MaxDegreeOfParallelism = Environment.ProcessorCount
                        };

                        // Reporting 1% first creates or updates this host's progress entry before
                        // any file finishes.
                        this.UpdateProgress(this._recordingId, MessagePlayerCommand.PersistMessages, MessageRecordingStatus.InProgress, 1);
                        // Files run in parallel up to the processor count, and a percentage goes
                        // out when the running count is a multiple of nStep and still below the
                        // total; with 50 files that is after 10, 20, 30 and 40 files (20% to 80%),
                        // and 100% comes from the Complete call after the loop.
                        Parallel.ForEach(fileInfoList, options, (file) =>
                        {
                            // No cancellation source or tag set is passed, and pendingSeqId stays
                            // 0 for every file.
                            this._simMessageDispenser.ProcessMessages(/*cancellationTokenSource:*/ null, Convert.ToInt32(file.PartitionId), file.FileName, pendingSeqId, DateTimeOffset.Now, /*tagExist:*/ null);
                            Interlocked.Increment(ref currentCount);
                            var progress = (int)(((double)currentCount) / totalCount * 100);
                            if (currentCount % nStep == 0)
                            {
                                if (currentCount < totalCount)
                                {
                                    this.UpdateProgress(this._recordingId, MessagePlayerCommand.PersistMessages, MessageRecordingStatus.InProgress, progress);
                                }
                            }
                        });

                        // Runs after all of this host's files are written; the '<id>-b' recording
                        // is deleted only when the metadata step returned Existing.
                        if(msgRecStatus == MessageRecordingPresence.Existing)
                        {
                            this._logger.LogInformation($"\t\tdeleting {this._recordingId}" + "-b");
                            messagePersistenceProvider.DeleteMessageRecordingAsync(this._recordingId + "-b").GetAwaiter().GetResult();
                        }

                        this.UpdateProgress(this._recordingId, MessagePlayerCommand.PersistMessages, MessageRecordingStatus.Complete, 100);
                    }
                        catch (Exception wexc)
                        {
                            // Background failures are logged with the full exception text and
                            // recorded as a host-level error; no status is written here, so this
                            // host's entry keeps its last reported progress.
                            StringBuilder bld = new();
                            wexc.WriteTo(bld);
                            var errMsg = "Exception occurred while persisting the message recording '" + this._recordingId + "': " + bld.ToString();
                            this._logger.LogError(errMsg);
                            ServiceManager.AddHostLevelErrorToMsgRecControlObject(this._gridConnection, MessagePlayerCommand.PersistMessages, errMsg, OperationHandler._generalErrorMessage, this._recordingId);
                        }
                    });

                    // Logged as soon as the background task is scheduled, before any file is
                    // processed.
                    this._logger.LogInformation($"The persist messages command is completed.");
                }
                else if (string.IsNullOrEmpty(errMsg))
                {
                    // Reached when the lookup returned null without throwing.
                    errMsg = "Unable to retrieve the IMessagePersistenceProvider interface before starting persisting the message recording '" + this._recordingId + "'.";
                }
            }
            else
            {
                errMsg = $"The '{this._pathToCurrentRecordingFolder}' folder associated with the specified message recording '{this._recordingId}' was not found on disk.";
            }
        }
        else
        {
            // An empty folder path means Initialize did not set up this recording for persisting
            // on this instance.
            errMsg = $"There were no messages associated with the message recording '{this._recordingId}' on host {this._localIp}'";
        }

        // Setup failures are recorded and this host is marked Error at 100%, so it counts as
        // finished when the overall status is aggregated, then the exception goes to the caller.
        if (!string.IsNullOrEmpty(errMsg))
        {
            this._logger.LogError(errMsg);
            ServiceManager.AddHostLevelErrorToMsgRecControlObject(this._gridConnection, MessagePlayerCommand.PersistMessages, errMsg, _generalErrorMessage, this._recordingId);

            AddOrUpdateHostProgressAndStatusForMsgRecControlObject(MessageRecordingStatus.Error, /*progressPercent*/ 100, this._recordingId);

            throw new Exception(errMsg);
        }
    }

    /// <summary>
    /// Persists the specified message recordings that are found on the disk.
    /// </summary>
    /// <param name="command">Specifies the command that initiated the operation.</param>
    /// <param name="persistenceProviderName">Specifies the name of a persistence storage provider.</param>
    public void PersistMessagesForAllRecordingsAsync(MessagePlayerCommand command, string persistenceProviderName)
    {
        // Returns void and only schedules the work: the provider lookup and every recording run
        // inside one background task, one recording after another, with each recording's files in
        // parallel. Initialize with PersistMultipleRecordings must have filled _recordingIdList
        // first.
        this._logger.LogInformation("The PersistAll message recording command is called for the following msg recordings " + string.Join(", ", this._recordingIdList) + ".");

        IMessagePersistenceProvider messagePersistenceProvider = null;

        var options = new ParallelOptions()
        {
            MaxDegreeOfParallelism = Environment.ProcessorCount,
        };

        string errMsg = string.Empty;
        string pathToCurrentRecordingFolder = string.Empty;


        // The partition map is read once on the calling thread and shared by every recording in
        // the batch.
        var partMap = this._gridConnection.GetLocalPartitionMap();

        _ = Task.Run(async () =>
        {
            try
            {
                // The lookup runs inside the task, so its failure is handled in the else branch
                // below rather than reaching the caller.
                messagePersistenceProvider = await this.GetIMessagePersistenceProviderAsync(persistenceProviderName);
            }
            catch (Exception exc)
            {
                errMsg = exc.Message;
            }

            long pendingSeqId = 0;

            if (string.IsNullOrEmpty(errMsg) && messagePersistenceProvider != null)
            {
                this._logger.LogInformation("The PersistAll message recording command is called.");

                // A failure in one recording is caught below, reported against that id, and the
                // loop moves on to the next id.
                foreach (var recId in this._recordingIdList)
                {
                    this._logger.LogInformation($"Persisting message recording {recId}");

                    // The shared lock key is switched to this recording before the metadata step
                    // reads it.
                    this._msgRecLockingObjKey = recId + "-lock";

                    try
                    {
                        FileManagerReader fileManagerReader = null;
                        MessageDispenser messageDispenser = null;
                        pathToCurrentRecordingFolder = Path.Combine(this._pathToBaseRecordingFolder, recId);
                        var pathToCurrentFile = Path.Combine(pathToCurrentRecordingFolder, "rec-metadata-" + recId + ".json");

                        // The containment check keeps ids such as '..' or absolute paths from
                        // reading metadata outside the base folder; a rejected id is handled like
                        // a missing folder.
                        if (this.IsInsideBaseRecordingFolder(pathToCurrentRecordingFolder) && File.Exists(pathToCurrentFile))
                        {
                            MessageRecordingPresence msgRecStatus = MessageRecordingPresence.New;
                            var recMetadataFromFileStr = File.ReadAllText(pathToCurrentFile);
                            MessageRecordingHostMetadata recMetadataFromFile = MessageRecordingHostMetadata.FromJson(recMetadataFromFileStr);
                            fileManagerReader = FileManagerReader.CreateInstance(this._gridConnection, recId, pathToCurrentRecordingFolder, this._messageChunkSize, this._logger);
                            messageDispenser = new MessageDispenser(fileManagerReader, this._gridConnection, command, this._logger);

                            // The control object is read without a lock and written back whole: a
                            // missing one is created from the file metadata, an existing one keeps
                            // its other fields while Operation and Status change to a running
                            // persist.
                            var stateObject = ServiceManager.GetMsgRecControlObject(conn: this._gridConnection, key: recId, lockObject: false);
                            if (stateObject != null)
                            {
                                if (string.IsNullOrEmpty(stateObject.Name))
                                {
                                    stateObject.Name = recMetadataFromFile.Name;
                                }
                                stateObject.Status = MessageRecordingStatus.InProgress;
                                stateObject.Operation = MessagePlayerCommand.PersistMultipleRecordings;
                            }
                            else
                            {
                                stateObject = new MessageRecordingStateControl()
                                {
                                    Id = recId,
                                    Name = recMetadataFromFile.Name,
                                    StartTime = recMetadataFromFile.StartTime.ToUnixTimeSeconds(),
                                    StopTime = recMetadataFromFile.StopTime.ToUnixTimeSeconds(),
                                    Status = MessageRecordingStatus.InProgress,
                                    Operation = MessagePlayerCommand.PersistMultipleRecordings,
                                };
                            }

                            await ServiceManager.AddOrUpdateMsgRecControlObject(this._gridConnection, stateObject, recId);

                            messageDispenser.MessagePersistenceProvider = messagePersistenceProvider;
                            // Waits here, as in the single-recording path, until the partition 0
                            // host has written this recording's metadata.
                            msgRecStatus = await AddOrUpdateMessageRecordingMetadata(messagePersistenceProvider, recMetadataFromFile, persistenceProviderName, recId, partMap);
                            int primaryKey = await this._msgPersistenceProvider.GetMessageRecordingPrimaryKeyAsync(recId);
                            messageDispenser.PrimaryMsgRecordKeys.AddOrUpdate(recId, (k) => primaryKey, (k, v) => primaryKey);

                            List<(string FileName, string PartitionId)> fileInfoList = messageDispenser.FileReader.GetMessageFilesAndPartitions();
                            int totalCount = fileInfoList.Count;
                            int nStep = (int)Math.Round(((double)totalCount / 100) * 20, MidpointRounding.AwayFromZero); // track progress in 20% increments .. could be 1%, 10% or 33% etc.
                            if (nStep == 0)
                            {
                                nStep = 1;
                            }

                            // The counter is declared per recording, so each recording's
                            // percentages start from zero.
                            int currentCount = 0;                            
                            this.UpdateProgress(recId, command, MessageRecordingStatus.InProgress, 1);
                            Parallel.ForEach(fileInfoList, options, (file) =>
                            {
                                messageDispenser.ProcessMessages(/*cancellationTokenSource:*/ null, Convert.ToInt32(file.PartitionId), file.FileName, pendingSeqId, DateTimeOffset.Now, /*tagExist:*/ null);
                                Interlocked.Increment(ref currentCount);
                                var progress = (int)(((double)currentCount) / totalCount * 100);
                                if (currentCount % nStep == 0)
                                {
                                    if (currentCount < totalCount)
                                    {
                                        this.UpdateProgress(recId, command, MessageRecordingStatus.InProgress, hostProgressPercent: progress);
                                    }
                                }
                            });

                            // The reader and dispenser are released once this recording's files
                            // are done, before the '-b' deletion and the final Complete report.
                            fileManagerReader?.Clear();
                            messageDispenser?.Close();

                            // Only the partition 0 host can see Existing, so only it deletes the
                            // '<id>-b' recording.
                            if (msgRecStatus == MessageRecordingPresence.Existing)
                            {
                                this._logger.LogInformation($"\t\tDeleting the backup message recording '{recId}-b' and all associated messages ");
                                messagePersistenceProvider.DeleteMessageRecordingAsync(recId + "-b").GetAwaiter().GetResult();
                            }
                            this.UpdateProgress(recId, command, MessageRecordingStatus.Complete, 100);
                        }
                        else
                        {
                            // A missing folder or metadata file is a warning for this recording
                            // only; setting errMsg here does not affect the remaining ids because
                            // the provider check already ran.
                            errMsg = $"The '{pathToCurrentRecordingFolder}' folder associated with the specified message recording '{recId}' was not found on disk.";
                            this._logger.LogWarning(errMsg);
                            ServiceManager.AddHostLevelErrorToMsgRecControlObject(this._gridConnection, MessagePlayerCommand.PersistMultipleRecordings, errMsg, OperationHandler._generalErrorMessage, recId);
                        }
                    }
                    catch (Exception persExc)
                    {
                        StringBuilder bld = new();
                        persExc.WriteTo(bld);
                        var errMsg = "Exception occurred while persisting the message recording '" + recId + "': " + bld.ToString();
                        this._logger.LogError(errMsg);
                        ServiceManager.AddHostLevelErrorToMsgRecControlObject(this._gridConnection, MessagePlayerCommand.PersistMultipleRecordings, errMsg, OperationHandler._generalErrorMessage, recId);
                    }
                }
            }
            else
            {
                // Without a provider every requested recording is marked Error at 100% and the
                // exception ends the background task; the calling method has already returned by
                // then.
                this._logger.LogError(errMsg);
                foreach (var recId in this._recordingIdList)
                {
                    ServiceManager.AddHostLevelErrorToMsgRecControlObject(this._gridConnection, MessagePlayerCommand.PersistMultipleRecordings, errMsg, OperationHandler._generalErrorMessage, recId);
                    AddOrUpdateHostProgressAndStatusForMsgRecControlObject(MessageRecordingStatus.Error, /*progressPercent*/ 100, recId);
                }

                throw new OperationCanceledException(errMsg);
            }
        });

        // Logged right after scheduling, not when the batch finishes.
        this._logger.LogInformation($"The PersistAll message recording command is completed.");
    }

    /// <summary>
    /// Stages messages.
    /// </summary>
    /// <param name="persistenceProviderName">Specifies the name of a persistence storage provider.</param>
    public async Task StageMessagesAsync(string persistenceProviderName)
    {
        // Relies on Initialize with StageMessages for _recordingId and _fileManagerWriter; the
        // existence check and control-object setup finish before returning, while the entry
        // copying runs in the background.
        this._logger.LogInformation("The stage messages command is called.");

        IMessagePersistenceProvider messagePersistenceProvider = null;
        string errMsg = string.Empty;
        // cleanRun is captured by the background task and decides the final Staged or Error status
        // in its finally block.
        bool cleanRun = true;

        try
        {
            messagePersistenceProvider = await this.GetIMessagePersistenceProviderAsync(persistenceProviderName);
        }
        catch (Exception exc)
        {
            errMsg = exc.Message;
        }

        if (string.IsNullOrEmpty(errMsg) && messagePersistenceProvider != null)
        {
            // The recording must exist in the store; otherwise the error path below marks this
            // host Error and throws.
            var isPersFound = await messagePersistenceProvider.DoesMessageRecordingExist(this._recordingId);

            if (!isPersFound)
            {
                errMsg = $"Requested recording Id '{this._recordingId}' was not found in the database associated with the persistence provider '{persistenceProviderName}'.";
            }
            else
            {
                MessageRecordingMetadata recMetadataObj = await messagePersistenceProvider.GetMessageRecordingMetadataAsync(this._recordingId);

                // When the store returns no metadata the control object is left alone and staging
                // still goes ahead.
                if (recMetadataObj != null)
                {
                    // The control object is read without a lock; when none exists a new one is
                    // made with the store's id and the StageMessages operation.
                    MessageRecordingStateControl msgRecControlObject = ServiceManager.GetMsgRecControlObject(this._gridConnection, this._recordingId, lockObject: false)
                        ?? new MessageRecordingStateControl() { Id = recMetadataObj.Id, Operation = MessagePlayerCommand.StageMessages };
                    // Ids are compared with exact case; a different id stops staging with an
                    // error.
                    if (msgRecControlObject.Id == recMetadataObj.Id)
                    {
                        msgRecControlObject.Status = MessageRecordingStatus.Unstaged;
                        msgRecControlObject.StartTime = recMetadataObj.StartTime.ToUnixTimeSeconds();
                        // A missing stop time is stored as 0 in the Unix-seconds field.
                        msgRecControlObject.StopTime = recMetadataObj.StopTime.HasValue ? recMetadataObj.StopTime.Value.ToUnixTimeSeconds() : 0;
                        msgRecControlObject.Name = recMetadataObj.Name;
                        msgRecControlObject.RecordingDurationSeconds = recMetadataObj.Duration;
                        await ServiceManager.AddOrUpdateMsgRecControlObject(this._gridConnection, msgRecControlObject, this._recordingId);
                    }
                    else
                    {
                        errMsg = "The message recording state control object's recording Id is different than the one requested for staging operation";
                    }
                }

                if (string.IsNullOrEmpty(errMsg))
                {

                    _ = Task.Run(async () =>
                 {
                     try
                     {
                         var partMap = this._gridConnection.GetLocalPartitionMap();

                         // The range from DateTimeOffset.MinValue to MaxValue asks for every entry
                         // of the recording.
                         IQueryable<MessageRecordingEntry> result = await messagePersistenceProvider.GetMessageRecordingEntriesAsync(this._recordingId, DateTimeOffset.MinValue, DateTimeOffset.MaxValue);

                         // The query is counted before the loop enumerates it; progress uses the
                         // same 20% step as persisting and is reported with Unstaged status until
                         // the end.
                         int totalCount = result.Count();
                         int nStep = (int)Math.Round(((double)totalCount / 100) * 20, MidpointRounding.AwayFromZero); // track progress in 20% increments .. could be 1%, 10% or 33% etc.
                         if (nStep == 0)
                         {
                             nStep = 1;
                         }
                         int currentCount = 0;

                         foreach (var item in result)
                         {
                             currentCount++;
                             int progress = (int)(((double)currentCount) / totalCount * 100);

                             if (currentCount % nStep == 0)
                             {
                                 if (currentCount < totalCount)
                                 {
                                     this.UpdateProgress(this._recordingId, MessagePlayerCommand.StageMessages, MessageRecordingStatus.Unstaged, hostProgressPercent: progress);
                                 }
                             }

                             // Each host writes only entries whose partition bit is set in its own
                             // map, so the staged files are split across hosts by partition
                             // ownership; a partition number past the map's length makes the
                             // BitArray indexer throw and ends staging with Error.
                             if (partMap[item.Partition])
                             {
                                 await this._fileManagerWriter.WriteToFileAsync(item.Partition, MessageRecordingEntry.ToJson(item));
                             }
                         }

                         // Staged at 100% is reported here and again in finally with the same
                         // status and percentage.
                         this.UpdateProgress(this._recordingId, MessagePlayerCommand.StageMessages, MessageRecordingStatus.Staged, 100);
                     }
                     catch (Exception iexc)
                     {
                         cleanRun = false;
                         errMsg = "Unexpected error during the staging operation: " + iexc.Message;
                         this._logger.LogError(errMsg);
                         ServiceManager.AddHostLevelErrorToMsgRecControlObject(this._gridConnection, MessagePlayerCommand.StageMessages, errMsg, OperationHandler._generalErrorMessage, this._recordingId);
                     }
                     finally
                     {
                         // The finally always reports 100%, so even a failed host counts as
                         // finished for aggregation while Error is kept, and it clears the writer
                         // Initialize created.
                         this.UpdateProgress(this._recordingId, MessagePlayerCommand.StageMessages, (cleanRun ? MessageRecordingStatus.Staged : MessageRecordingStatus.Error), 100);
                         this._fileManagerWriter.Clear();
                     }
                 });
                }
            }
        }

        // Only setup failures reach here; failures inside the background task are reported there.
        if (!string.IsNullOrEmpty(errMsg))
        {
            this._logger.LogError(errMsg);
            ServiceManager.AddHostLevelErrorToMsgRecControlObject(this._gridConnection, MessagePlayerCommand.StageMessages, errMsg, OperationHandler._generalErrorMessage, this._recordingId);

            AddOrUpdateHostProgressAndStatusForMsgRecControlObject(MessageRecordingStatus.Error, /*progressPercent*/ 100, this._recordingId);

            // Every setup failure, including a failed provider lookup, surfaces as
            // OperationCanceledException.
            throw new OperationCanceledException(errMsg);
        }

        this._logger.LogInformation($"The stage messages command is completed.");
    }

    /// <summary>
    /// Stages the specified message recordings from the persistence storage to the disk.
    /// </summary>
    public void StageMessagesForAllRecordingsAsync(MessagePlayerCommand command, string persistenceProviderName)
    {
        // Schedules one background task that stages each id in _recordingIdList in turn, each with
        // its own FileManagerWriter; the method returns before any recording is staged.
        this._logger.LogInformation("The StageAll message recording command is called.");

        _ = Task.Run(async () =>
        {
            IMessagePersistenceProvider messagePersistenceProvider = null;
            // This default message covers a lookup that returns null without throwing; a thrown
            // exception replaces it with its own message.
            string providerErrMsg = "Failed to initialize the persistence provider '" + persistenceProviderName + "' for message persistence.";
            try
            {
                messagePersistenceProvider = await this.GetIMessagePersistenceProviderAsync(persistenceProviderName);
            }
            catch (Exception exc)
            {
                providerErrMsg = exc.Message;
            }

            if (messagePersistenceProvider != null)
            {
                foreach (var recId in this._recordingIdList)
                {
                    FileManagerWriter fileManagerWriter = null;
                    // cleanRun starts true for each recording and is cleared when the recording is
                    // missing, when the store returns no metadata, or on an exception; it decides
                    // the final Staged or Error report in finally.
                    bool cleanRun = true;

                    try
                    {
                        var isPersFound = await messagePersistenceProvider.DoesMessageRecordingExist(recId);

                        if (!isPersFound)
                        {
                            cleanRun = false;
                            var errMsg = $"Requested recording Id '{recId}' was not found in the database associated with the persistence provider '{persistenceProviderName}'.";
                            this._logger.LogError(errMsg);
                            ServiceManager.AddHostLevelErrorToMsgRecControlObject(this._gridConnection, MessagePlayerCommand.StageMultipleRecordings, errMsg, OperationHandler._generalErrorMessage, recId);
                        }
                        else
                        {
                            var stateObject = ServiceManager.GetMsgRecControlObject(conn: this._gridConnection, key: recId, lockObject: false);
                            // The writer is created before the metadata is read, so finally can
                            // clear it even when a later step throws.
                            fileManagerWriter = FileManagerWriter.CreateInstance(this._gridConnection, this._pathToBaseRecordingFolder, recId, 4096, true, this._logger);

                            MessageRecordingMetadata recMetadataObj = await messagePersistenceProvider.GetMessageRecordingMetadataAsync(recId);

                            if (recMetadataObj != null)
                            {
                                if (stateObject != null)
                                {
                                    // An existing control object must carry the same id with exact
                                    // case; otherwise the exception ends this recording with
                                    // Error.
                                    if (stateObject.Id == recMetadataObj.Id)
                                    {
                                        stateObject.Status = MessageRecordingStatus.Unstaged;
                                        stateObject.StartTime = recMetadataObj.StartTime.ToUnixTimeSeconds();
                                        stateObject.StopTime = recMetadataObj.StopTime.HasValue ? recMetadataObj.StopTime.Value.ToUnixTimeSeconds() : 0;
                                        stateObject.Name = recMetadataObj.Name;
                                        stateObject.RecordingDurationSeconds = recMetadataObj.Duration;
                                    }
                                    else
                                    {
                                        throw new OperationCanceledException("The message recording state control object's recording Id is different than the one requested for staging operation (" + recId +").");
                                    }
                                }
                                else
                                {
                                    stateObject = new MessageRecordingStateControl()
                                    {
                                        Id = recId,
                                        Name = recMetadataObj.Name,
                                        RecordingDurationSeconds = recMetadataObj.Duration,
                                        StartTime = recMetadataObj.StartTime.ToUnixTimeSeconds(),
                                        StopTime = recMetadataObj.StopTime.HasValue ? recMetadataObj.StopTime.Value.ToUnixTimeSeconds() : 0,
                                        Status = MessageRecordingStatus.Unstaged,
                                        Operation = MessagePlayerCommand.StageMultipleRecordings,
                                    };
                                }
                            }
                            else if (stateObject != null)
                            {
                                // With no metadata in the store the control object is marked Error
                                // with a message, yet the entry query below still runs for this
                                // id.
                                stateObject.Operation = MessagePlayerCommand.StageMultipleRecordings;
                                stateObject.Status = MessageRecordingStatus.Error;
                                stateObject.StatusMessage = $"The message recording {recId} cannot be staged since it was not found in the specified persistence storage";
                            }
                            else
                            {
                                stateObject = new MessageRecordingStateControl()
                                {
                                    Id = recId,
                                    Operation = MessagePlayerCommand.StageMultipleRecordings,
                                    Status = MessageRecordingStatus.Error,
                                    StatusMessage = $"The message recording {recId} cannot be staged since it was not found in the specified persistence storage",
                                };
                            }

                            // The control object is written back whole, without a lock, after all
                            // its fields are set.
                            await ServiceManager.AddOrUpdateMsgRecControlObject(this._gridConnection, stateObject, recId);
                            cleanRun = recMetadataObj != null;

                            var partMap = this._gridConnection.GetLocalPartitionMap();

                            IQueryable<MessageRecordingEntry> result = await messagePersistenceProvider.GetMessageRecordingEntriesAsync(recId, DateTimeOffset.MinValue, DateTimeOffset.MaxValue);

                            int totalCount = result.Count();
                            int nStep = (int)Math.Round(((double)totalCount / 100) * 20, MidpointRounding.AwayFromZero); // track progress in 20% increments .. could be 1%, 10% or 33% etc.
                            if (nStep == 0)
                            {
                                nStep = 1;
                            }
                            int currentCount = 0;

                            foreach (var item in result)
                            {
                                currentCount++;
                                int progress = (int)(((double)currentCount) / totalCount * 100);

                                if (currentCount % nStep == 0)
                                {
                                    if (currentCount < totalCount)
                                    {
                                        // Intermediate reports pass the caller's command while the
                                        // final ones pass StageMessages; UpdateProgress describes
                                        // both as staging and uses the command only for its log
                                        // text.
                                        this.UpdateProgress(recId, command, MessageRecordingStatus.Unstaged, hostProgressPercent: progress);
                                    }
                                }

                                // Same partition filter as StageMessagesAsync: only entries in
                                // partitions this host owns are written.
                                if (partMap[item.Partition])
                                {
                                    await fileManagerWriter.WriteToFileAsync(item.Partition, MessageRecordingEntry.ToJson(item));
                                }
                            }

                            this.UpdateProgress(recId, MessagePlayerCommand.StageMessages, MessageRecordingStatus.Staged, 100);
                        }
                    }
                    catch (Exception staExc)
                    {
                        cleanRun = false;
                        StringBuilder bld = new();
                        staExc.WriteTo(bld);
                        var errMsg = "Exception occurred while staging the message recording '" + recId + "': " + bld.ToString();
                        this._logger.LogError(errMsg);
                        ServiceManager.AddHostLevelErrorToMsgRecControlObject(this._gridConnection, MessagePlayerCommand.StageMultipleRecordings, errMsg, OperationHandler._generalErrorMessage, recId);
                    }
                    finally
                    {
                        // Each recording ends at 100% with Staged or Error, so a failed recording
                        // still counts as finished when other hosts' progress is aggregated.
                        this.UpdateProgress(recId, MessagePlayerCommand.StageMessages, (cleanRun ? MessageRecordingStatus.Staged : MessageRecordingStatus.Error), 100);
                        if (fileManagerWriter != null)
                        {
                            fileManagerWriter.Clear();
                        }
                    }

                    fileManagerWriter = null;
                }
            }
            else
            {
                // Without a provider every requested recording gets a host-level error and Error
                // at 100%, and the exception ends the background task after the method has
                // returned.
                this._logger.LogError(providerErrMsg);
                foreach (var recId in this._recordingIdList)
                {
                    ServiceManager.AddHostLevelErrorToMsgRecControlObject(this._gridConnection, MessagePlayerCommand.StageMultipleRecordings, providerErrMsg, OperationHandler._generalErrorMessage, recId);
                    this.UpdateProgress(recId, MessagePlayerCommand.StageMessages, MessageRecordingStatus.Error, 100);
                }

                throw new OperationCanceledException(providerErrMsg);
            }
        });

        this._logger.LogInformation($"The StageAll messages command is completed.");
    }

    /// <summary>
    /// Removes the message recording files.
    /// </summary>
    public void DeleteMessageRecordingArtifacts()
    {
        // Works only on the recording the dispenser was created for by Initialize for
        // PersistMessages or GetRecordingContent; without a dispenser or its reader it logs an
        // error and deletes nothing.
        this._logger.LogInformation("The delete message recording files command is called.");

        if (this._simMessageDispenser != null)
        {
            if (this._simMessageDispenser.FileReader != null)
            {
                this._simMessageDispenser.DeleteAssociatedMessageRecordingFolder();
                this._logger.LogInformation($"Deleting of the message recording '{this._simMessageDispenser.FileReader.RecordingId}' files is done.");
            }
            else
            {
                this._logger.LogError("The message dispenser's file reader component is not initialized.");
            }
        }
        else
        {
            this._logger.LogError("The message dispenser component is not initialized.");
        }
    }

    /// <summary>
    /// Removes the message recording files for multiple recordings.
    /// </summary>
    public void DeleteSpecifiedMessageRecordingArtifacts()
    {
        // Deletes the folders of _recordingIdList in parallel up to the processor count; each id
        // is checked against the base folder first, so ids like '..' or absolute paths are only
        // logged.
        this._logger.LogInformation("The delete specified message recordings command is called.");


        Stopwatch timer = Stopwatch.StartNew();
        var numberOfRecordings = this._recordingIdList.Count();

        var options = new ParallelOptions()
        {
            MaxDegreeOfParallelism = Environment.ProcessorCount
        };

        Parallel.ForEach(this._recordingIdList, options, (msgRecId) =>
        {
            var folderPath = Path.Combine(this._pathToBaseRecordingFolder, msgRecId);
            if (!this.IsInsideBaseRecordingFolder(folderPath))
            {
                this._logger.LogWarning($"\t\tThe '{folderPath}' folder associated with the specified message recording '{msgRecId}' is not located in the base message recording folder.");
            }
            else if (Directory.Exists(folderPath))
            {
                this._logger.LogInformation("\tThe message recording '{id}' is being removed.", msgRecId);
                // The recursive delete removes the folder with all its files; an exception from
                // any one deletion leaves Parallel.ForEach as an AggregateException.
                Directory.Delete(folderPath, true);
            }
            else
            {
                this._logger.LogWarning($"\t\tThe '{folderPath}' folder associated with the specified message recording '{msgRecId}' was not found on disk.");
            }
        });

        timer.Stop();
        long totalExecutionTime = timer.ElapsedMilliseconds;
        // The logged count is the number of requested ids, including those skipped as missing or
        // outside the base folder.
        this._logger.LogInformation("Sub-folders for {count} specified message recordings were deleted from the disk [overall duration: {duration} msec].", numberOfRecordings, totalExecutionTime);
    }

    /// <summary>
    /// Checks whether a path refers to a location below the base recording folder.
    /// </summary>
    /// <param name="path">Specifies the path to check.</param>
    /// <returns>Returns true if the path lies below the base recording folder, otherwise, returns false.</returns>
    private bool IsInsideBaseRecordingFolder(string path)
    {
        // Both paths are made absolute first so '..' segments are resolved: with base /data/rec,
        // /data/rec/abc gives 'abc' and passes, /data/rec gives '.' and fails, and /data/rec/../x
        // gives '../x' and fails.
        string basePath = Path.GetFullPath(this._pathToBaseRecordingFolder);
        string relative = Path.GetRelativePath(basePath, Path.GetFullPath(path));
        // A rooted relative result means the paths share no common root, such as a different drive
        // on Windows; a name that merely starts with '..', like '..abc', still passes, because
        // only '..' followed by a separator counts as leaving the folder.
        return relative != "."
            && relative != ".."
            && !relative.StartsWith(".." + Path.DirectorySeparatorChar, StringComparison.Ordinal)
            && !Path.IsPathRooted(relative);
    }

    /// <summary>
    /// Gets the detail of a specified message recording from the persistence storage.
    /// </summary>
    /// <param name="commandParameter">Specifies the AldaTor service access parameter.</param>
    /// <param name="conn">Specifies the Aldator global connection to the namespaces.</param>
    /// <returns>Returns true if a command is successfilly executed, otherwise, returns false.</returns>
    internal async Task<bool> GetPersistedMessageRecordingAsync(MessagePlayerCommandParameter commandParameter, GridConnection conn, ILogger logger = null)
    {
        this._logger.LogDebug("The 'Get Message Recording From Persistence Storage' command is called.");
        // The command parameter's Parameter holds the persistence provider name; only the status
        // is returned and the handler's error message is dropped.
        var persStorageName = commandParameter.Parameter.ToString();
        var result = await this.PersistedMessageRecordingCommandHandler(MessagePlayerCommand.GetPersistedMessageRecording, commandParameter.RecordingId, persStorageName, conn, logger);
        this._logger.LogDebug("The 'Get Message Recording From Persistence Storage' command is completed.");

        return result.status;
    }

    /// <summary>
    /// Gets the details of all message recordings from the persistence storage.
    /// </summary>
    /// <param name="commandParameter">Specifies the AldaTor service access parameter.</param>
    /// <param name="conn">Specifies the Aldator global connection to the namespaces.</param>
    /// <returns>Returns true if a command is successfilly executed, otherwise, returns false.</returns>
    internal async Task<bool> GetAllPersistedMessageRecordingsAsync(MessagePlayerCommandParameter commandParameter, GridConnection conn, ILogger logger = null)
    {
        this._logger.LogDebug("The 'Get All Message Recordings From Persistence Storage' command is called.");
        var persStorageName = commandParameter.Parameter.ToString();
        // An empty id is passed because the GetAll branch of the handler does not read it.
        var result = await this.PersistedMessageRecordingCommandHandler(MessagePlayerCommand.GetAllPersistedMessageRecordings, string.Empty, persStorageName, conn, logger);
        this._logger.LogDebug("The 'Get All Message Recordings From Persistence Storage' command is completed.");

        return result.status;
    }

    /// <summary>
    /// Deletes a message recordings from the persistence storage.
    /// </summary>
    /// <param name="commandParameter">Specifies the AldaTor service access parameter.</param>
    /// <param name="conn">Specifies the Aldator global connection to the namespaces.</param>
    /// <returns>Returns true if a command is successfilly executed, otherwise, returns false.</returns>
    internal async Task<bool> DeletePersistedMessageRecordingAsync(MessagePlayerCommandParameter commandParameter, GridConnection conn, ILogger logger = null)
    {
        this._logger.LogDebug("The 'Delete Message Recording From Persistence Storage' command is called.");
        var persStorageName = commandParameter.Parameter.ToString();
        // A recording missing from the store makes the handler throw OperationCanceledException
        // rather than return false.
        var result = await this.PersistedMessageRecordingCommandHandler(MessagePlayerCommand.DeletePersistedMessageRecording, commandParameter.RecordingId, persStorageName, conn, logger);
        this._logger.LogDebug("The 'Delete Message Recording From Persistence Storage' command is completed.");

        return result.status;
    }

    /// <summary>
    /// Deletes a message recordings from the persistence storage.
    /// </summary>
    /// <param name="commandParameter">Specifies the AldaTor service access parameter.</param>
    /// <param name="conn">Specifies the Aldator global connection to the namespaces.</param>
    /// <returns>Returns true if a command is successfilly executed, otherwise, returns false.</returns>
    internal async Task<bool> DeleteAllPersistedMessageRecordingsAsync(MessagePlayerCommandParameter commandParameter, GridConnection conn, ILogger logger = null)
    {
        this._logger.LogDebug("The 'Delete All Message Recordings From Persistence Storage' command is called.");
        var persStorageName = commandParameter.Parameter.ToString();
        var result = await this.PersistedMessageRecordingCommandHandler(MessagePlayerCommand.DeleteAllPersistedMessageRecordings, string.Empty, persStorageName, conn, logger);
        this._logger.LogDebug("The 'Delete All Message Recordings From Persistence Storage' command is completed.");

        return result.status;
    }

    /// <summary>
    /// Private method that executes message recording related command.
    /// </summary>
    /// <param name="messagePlayerCommand">Specifies the command to be processed.</param>
    /// <param name="recordingId">Specifies the recording Id. </param>
    /// <param name="persistenceProviderName">Specifies the persistence provider's name.</param>
    /// <param name="conn">Specifies the Aldator global connection to the namespaces.</param>
    /// <returns>Returns a command's execution status and an error message if any.</returns>
    private async Task<(bool status, string errorMessage)> PersistedMessageRecordingCommandHandler(MessagePlayerCommand messagePlayerCommand, string recordingId, string persistenceProviderName, GridConnection conn, ILogger logger = null)
    {
        // ret stays true unless the provider lookup throws or the single-recording metadata is
        // null; a missing recording throws OperationCanceledException to the caller instead of
        // returning false.
        bool ret = true;
        string errMsg = string.Empty;
        IMessagePersistenceProvider messagePersistenceProvider = null;

        try
        {
            messagePersistenceProvider = await this.GetIMessagePersistenceProviderAsync(persistenceProviderName);
        }
        catch (Exception exc)
        {
            errMsg = exc.Message;
            ret = false;
        }

        // When the lookup returned null without throwing, no command runs and true is returned.
        if (string.IsNullOrEmpty(errMsg) && messagePersistenceProvider != null)
        {
            switch (messagePlayerCommand)
            {
                case MessagePlayerCommand.GetPersistedMessageRecording:
                    var isPersFound = await messagePersistenceProvider.DoesMessageRecordingExist(recordingId);

                    if (!isPersFound)
                    {
                        throw new OperationCanceledException($"Requested recording Id '{recordingId}' was not found in the database associated with the persistence provider '{persistenceProviderName}'.");
                    }

                    MessageRecordingMetadata metadataObject = await messagePersistenceProvider.GetMessageRecordingMetadataAsync(recordingId);

                    if (metadataObject != null)
                    {
                        // The metadata is written into the shared persisted-recordings namespace
                        // under its own Id.
                        await AddOrUpdatePersistedMessageRecording(conn, metadataObject, metadataObject.Id);
                    }
                    else
                    {
                        ret = false;
                    }
                    break;
                case MessagePlayerCommand.GetAllPersistedMessageRecordings:
                    // The query is enumerated only after the namespace is cleared, so recordings
                    // no longer in the store drop out of the namespace.
                    IQueryable<MessageRecordingMetadata> metadataObjects = await messagePersistenceProvider.GetAllMessageRecordingsMetadataAsync();

                    // clean up cache of the previously existing IG objects
                    await ClearAllPersistedMessageRecordingsFromCache(conn: conn);

                    foreach (MessageRecordingMetadata metadataObj in metadataObjects)
                    {
                        await AddOrUpdatePersistedMessageRecording(conn, metadataObj, metadataObj.Id);
                    }
                    break;
                case MessagePlayerCommand.DeletePersistedMessageRecording:
                    var isPersRecFound = await messagePersistenceProvider.DoesMessageRecordingExist(recordingId);

                    if (!isPersRecFound)
                    {
                        throw new OperationCanceledException($"Requested recording Id '{recordingId}' was not found in the database associated with the persistence provider '{persistenceProviderName}'.");
                    }

                    // Deleting one recording leaves its entry in the persisted-recordings
                    // namespace until the entry times out or the namespace is cleared.
                    await messagePersistenceProvider.DeleteMessageRecordingAsync(recordingId);
                    break;
                case MessagePlayerCommand.DeleteAllPersistedMessageRecordings:
                    await messagePersistenceProvider.DeleteAllMessageRecordingsAsync();

                    // clean up cache of the previously existing IG objects
                    await ClearAllPersistedMessageRecordingsFromCache(conn: conn);
                    break;
            }
        }

        return (ret, errMsg);
    }

    /// <summary>
    /// Save or update persisted message recording object.
    /// </summary>
    /// <param name="metadataObj">Specifies the message recording metadata object.</param>
    /// <param name="key">Specifies the message recording id.</param>
    /// <returns>Returns a saved/updated cache response.</returns>
    private static async Task AddOrUpdatePersistedMessageRecording(GridConnection conn, MessageRecordingMetadata metadataObj, string key)
    {
        // A cache handle for the namespace is built on each call with a 200-second sliding
        // timeout, so an entry expires 200 seconds after its last access.
        Cache<string, MessageRecordingMetadata> persistedRecCache = new CacheBuilder<string, MessageRecordingMetadata>("__aldator_persisted_msg_recordings", conn)
            .SetObjectTimeout(TimeSpan.FromSeconds(200), TimeoutType.Sliding)
            .SetSerialization(CamelCaseJsonSerialization.Serialize, CamelCaseJsonSerialization.Deserialize<MessageRecordingMetadata>)
            .Build();

        var response = await persistedRecCache.AddOrUpdateAsync(key, metadataObj);
        // Added and Updated are the only accepted results; anything else throws
        // NotSupportedException.
        switch (response.Result)
        {
            case ServerResult.Added:
            case ServerResult.Updated:
                break;
            default:
                throw new NotSupportedException($"Unexpected result from adding/updating a message recording metadata object from persistence storage to the namespace {"__aldator_persisted_msg_recordings"}: {response.Result}");
        }
    }

    /// <summary>
    /// A method that cleans up all the pre-existing persisted message recordings metadata objects, if any from the cache.
    /// </summary>
    /// <param name="conn">Specifies the AldaTor service connection.</param>
    /// <returns></returns>
    private static async Task ClearAllPersistedMessageRecordingsFromCache(GridConnection conn)
    {
        // Uses the same namespace name and settings as AddOrUpdatePersistedMessageRecording, so
        // both methods act on one cache.
        Cache<string, MessageRecordingMetadata> persistedRecCache = new CacheBuilder<string, MessageRecordingMetadata>("__aldator_persisted_msg_recordings", conn)
                                .SetObjectTimeout(TimeSpan.FromSeconds(200), TimeoutType.Sliding)
                                .SetSerialization(CamelCaseJsonSerialization.Serialize, CamelCaseJsonSerialization.Deserialize<MessageRecordingMetadata>)
                                .Build();

        await persistedRecCache.ClearAsync();
    }

    /// <summary>
    /// Sets/resets progress metrics.
    /// </summary>
    /// <param name="recordingId">Specifies the message recording's id.</param>
    /// <param name="operation">Specifies a player's type of operation.</param>
    /// <param name="status">Specifies an operation's status.</param>
    /// <param name="hostProgressPercent">Specifies an operation's progress percentage for the current host.</param>
    protected void UpdateProgress(string recordingId, MessagePlayerCommand operation, MessageRecordingStatus status, int hostProgressPercent)
    {
        // The operation only picks the word in the log line; status, percentage and recording id
        // go to the control object unchanged.
        string typeDescription = string.Empty;
        switch (operation)
        {
            case MessagePlayerCommand.PersistMessages:
            case MessagePlayerCommand.PersistMultipleRecordings:
                typeDescription = "persisting"; break;
            case MessagePlayerCommand.StageMessages:
            case MessagePlayerCommand.StageMultipleRecordings:
                typeDescription = "staging"; break;
            default:
                typeDescription = "unknown operation for"; break;
        }
        this._logger.LogInformation($"\tProgress for the '{typeDescription}' operation of the '{recordingId}' message recording: {hostProgressPercent}%.");

        this.AddOrUpdateHostProgressAndStatusForMsgRecControlObject(status, hostProgressPercent, recordingId);
    }

    /// <summary>
    /// Initializes IMessagePersistenceProvider provider.
    /// </summary>
    /// <returns>Returns an initialized provider.</returns>
    private async Task<IMessagePersistenceProvider> GetIMessagePersistenceProviderAsync(string persistenceProviderName)
    {
        List<ProviderDirectoryItem> providerDirectoryList = null;
        ProviderDirectoryItem specifiedProviderDef = null;

        // Defaults to true; the selected definition's CreateTableIfMissing replaces it.
        bool callCreateTables = true;

        // Get the persistence provider definitions directory
        var result = await this._ppDictionaryCache.ReadAsync(Constants.PersistenceProviderDirectoryKey);
        // Any result other than Retrieved leaves specifiedProviderDef null, which turns into the
        // not-found exception below.
        if (result.Result == ServerResult.Retrieved)
        {
            this._logger.LogDebug("Retrieved the list of active persistence providers");
            providerDirectoryList = result.Value;

            // Provider names match with exact, case-sensitive comparison.
            specifiedProviderDef = providerDirectoryList?.FirstOrDefault(p => string.Equals(p.Name, persistenceProviderName, StringComparison.Ordinal));
        }

        if (specifiedProviderDef == null)
        {
            throw new OperationCanceledException("Persistence provider '" + persistenceProviderName + "' was not found in the dictionary of active persistence providers.");
        }

        // The directory is read on every call, but a provider is built only when the name differs
        // from the last one built; repeating a name returns the existing instance without
        // rereading its definition.
        if (!string.Equals(persistenceProviderName, this._lastPersistenceProviderName, StringComparison.Ordinal))
        {
            switch (specifiedProviderDef.Type)
            {
                // The type string picks the definition class and provider; only 'SQLite' and 'SQL
                // Server' are accepted.
                case "SQLite":
                    var getResultForSqlitePersistenceProviderDefinition = await this._persistenceProviderDefinitionCache.ReadAsync(persistenceProviderName);
                    if (getResultForSqlitePersistenceProviderDefinition.Result != ServerResult.Retrieved)
                    {
                        this._logger.LogError("Failed to read the persistence provider definition '{providerName}' from the AldaTor service. Result: {result}", persistenceProviderName, getResultForSqlitePersistenceProviderDefinition.Result);
                        throw new ApplicationException("Failed to read the persistence provider definition '" + persistenceProviderName + " from the AldaTor service.");
                    }

                    var sqlitePersistenceProviderDefinition = CamelCaseJsonSerialization.Deserialize<SqlitePersistenceProviderDefinition>(getResultForSqlitePersistenceProviderDefinition.Value);
                    if (sqlitePersistenceProviderDefinition == null)
                    {
                        this._logger.LogError("Failed to deserialize the SQLite persistence provider definition for '{providerName}' from '{json}'.", persistenceProviderName, getResultForSqlitePersistenceProviderDefinition.Value);
                        throw new ApplicationException("Failed to deserialize the SQLite persistence provider definition for '" + persistenceProviderName + ".");
                    }

                    callCreateTables = sqlitePersistenceProviderDefinition.CreateTableIfMissing;
                    this._msgPersistenceProvider = new MessageSqlitePersistenceProvider(sqlitePersistenceProviderDefinition, this._logger, this._isTimeTrackingEnabled);
                    break;
                case "SQL Server":
                    var getResultForMssqlPersistenceProviderDefinition = await this._persistenceProviderDefinitionCache.ReadAsync(persistenceProviderName);
                    if (getResultForMssqlPersistenceProviderDefinition.Result != ServerResult.Retrieved)
                    {
                        this._logger.LogError("Failed to read the persistence provider definition '{providerName}' from the AldaTor service. Result: {result}", persistenceProviderName, getResultForMssqlPersistenceProviderDefinition.Result);
                        throw new ApplicationException("Failed to read the persistence provider definition '" + persistenceProviderName + " from the AldaTor service.");
                    }

                    var mssqlPersistenceProviderDefinition = CamelCaseJsonSerialization.Deserialize<MssqlPersistenceProviderDefinition>(getResultForMssqlPersistenceProviderDefinition.Value);
                    if (mssqlPersistenceProviderDefinition == null)
                    {
                        this._logger.LogError("Failed to deserialize the SQL Server persistence provider definition for '{providerName}' from '{json}'.", persistenceProviderName, getResultForMssqlPersistenceProviderDefinition.Value);
                        throw new ApplicationException("Failed to deserialize the SQL Server persistence provider definition for '" + persistenceProviderName + ".");
                    }

                    callCreateTables = mssqlPersistenceProviderDefinition.CreateTableIfMissing;
                    this._msgPersistenceProvider = new MessageSqlPersistenceProvider(mssqlPersistenceProviderDefinition, this._logger, this._isTimeTrackingEnabled);
                    break;
                default:
                    throw new ApplicationException($"The selected persistence provider '{persistenceProviderName}' has a type {specifiedProviderDef.Type}, which is not currently supported by message persistence protocol.");
            }

            // The name is recorded before the table step, so if CreateTablesIfMissingAsync throws,
            // a later call with the same name returns this provider without running that step
            // again.
            this._lastPersistenceProviderName = persistenceProviderName;

            if (callCreateTables)
            {
                await this._msgPersistenceProvider.CreateTablesIfMissingAsync();
            }
        }

        return this._msgPersistenceProvider;
    }

    /// <summary>
    /// Adds/updates a message recording metadata object in the persistence storage.
    /// </summary>
    /// <param name="msgPersistenceProvider">Specifies a reference to a persistence provider.</param>
    /// <param name="recMetadataFromFile">Specifies a message recording metadata object retrieved from a locally stored file.</param>
    /// <param name="persistenceProviderName">Specifies the name of a persistence provider.</param>
    /// <param name="recId">Specifies the recording Id.</param>
    /// <param name="partMap">Specifies the assigned partitions.</param>
    /// <returns>Returns MessageRecordingPresence value. </returns>
    private async Task<MessageRecordingPresence> AddOrUpdateMessageRecordingMetadata(IMessagePersistenceProvider msgPersistenceProvider, MessageRecordingHostMetadata recMetadataFromFile, string persistenceProviderName, string recId, BitArray partMap)
    {
        // Only the partition 0 host can return Existing; every other host returns New after its
        // wait ends.
        MessageRecordingPresence msgRecStatus = MessageRecordingPresence.New;

        string lockingObjectStatus_InProgress = "in progress";
        string lockingObjectStatus_Completed = "completed";

        // The lock objects live in the injected state cache next to the control objects, under the
        // '-lock' key.
        Cache<string, MessageRecordingStateControl>? localLockCache = null;        
        localLockCache = this._cache;

        // The host whose map has bit 0 set calls ReadExclusiveOrAddAsync, which either creates the
        // lock object with status message 'in progress' or reads an existing one under an
        // exclusive lock, then writes the metadata.
        if (partMap[0])
        {
            this._logger.LogDebug("\t\tThe partition 0 host");

            // let partition 0 host to acquire exclusive lock and set the cached wait flag to true
            var response = await localLockCache.ReadExclusiveOrAddAsync(this._msgRecLockingObjKey, valueCreator: () => { return new MessageRecordingStateControl() { Id = this._msgRecLockingObjKey, Name = "Locking object", Operation = MessagePlayerCommand.PersistMessages, Status = MessageRecordingStatus.InProgress, StatusMessage = lockingObjectStatus_InProgress }; });
            this._logger.LogDebug($"\t\t\tReadExclusiveOrAddAsync return status {response.Result}");

            // The finally sets 'completed' even when the metadata write failed; any exception
            // still reaches the caller after the lock object is updated.
            try
            {
                // add a message recording metadata in Live tracker and file metadata entries to the server-based database
                msgRecStatus = await this.AddOrUpdateMessageRecordingMetadataRecordImpl(msgPersistenceProvider, recMetadataFromFile, persistenceProviderName, recId);
            }
            finally
            {
                // release the exclusive lock and clear wait flag, also when the metadata failed to save, so the other hosts stop waiting
                var msgRecControlObject = response.Value;
                msgRecControlObject.StatusMessage = lockingObjectStatus_Completed;

                // does message recording object exist in the cache? owning host must acquire the exclusive lock
                if (response.Result == ServerResult.Retrieved)
                {                
                    // Retrieved means this host holds the lock and must release it with its token;
                    // Added means the object was just created and gets a plain update.
                    await localLockCache.UpdateAndReleaseExclusiveAsync(key: this._msgRecLockingObjKey, value: msgRecControlObject, lockToken: response.LockToken);
                }
                else if (response.Result == ServerResult.Added)
                {                
                    await localLockCache.UpdateAsync(key: this._msgRecLockingObjKey, value: msgRecControlObject);
                }
            }
        }
        else
        {
            bool continueToWait = true;       
            int initialDelayMs = 100;
            // Delays come from an exponential backoff sequence starting at 100 ms; the loop has no
            // attempt limit and ends only when completed is read, blocking this thread between
            // polls.
            System.Collections.Generic.IEnumerator<int> delaySequence = Toolbox.ExponentialBackoffSequence.Create(initialDelayMs);

            while (true)
            {
                // partition 0 may not have had a chance to create a msg rec control object in local cache yet so execute Exclusive Read, since lockCache is local
                var response = await localLockCache.ReadExclusiveAsync(this._msgRecLockingObjKey);
                // Any result other than Retrieved, such as a lock object not yet created, leads to
                // another wait.
                if (response.Result == ServerResult.Retrieved)
                {
                    // msg rec controll object currently exists in cache and has been exclusively acquired by the current host
                    var msgRecControlObject = response.Value;

                    // increase the awaiting timeout for the exclusive lock
                    msgRecControlObject.MaxRecordingSize += delaySequence.Current;

                    // The current delay value has just been added to MaxRecordingSize; the object
                    // is written back and the lock released before the status is checked, so the
                    // partition 0 host can take the lock again while this host sleeps.
                    await localLockCache.UpdateAndReleaseExclusiveAsync(this._msgRecLockingObjKey, msgRecControlObject, response.LockToken);

                    // Completed is compared ignoring case; any other message keeps this host
                    // waiting.
                    var lockStatusMessage = msgRecControlObject.StatusMessage;

                    // should we proceed msg persisting operation, by first checking a status of the lock?
                    if (string.Equals(lockStatusMessage, lockingObjectStatus_Completed, StringComparison.OrdinalIgnoreCase))
                    {
                        this._logger.LogDebug($"\t\t\tBreaking out of waiting loop");
                        continueToWait = false;
                    }
                    else
                    {
                        this._logger.LogDebug($"\t\t\tReadExclusiveAsync return status {response.Result}, but the status was: {lockStatusMessage}");
                    }
                }
                else
                {
                    this._logger.LogDebug($"\t\t\tReadExclusiveAsync return status {response.Result}");
                }

                // wait for the object to be created OR wait for the lock, if partition 0 has acquired it for processing
                if (continueToWait)
                {
                    delaySequence.MoveNext();
                    Thread.Sleep(delaySequence.Current);
                }
                else
                {
                    break;
                }
            }
        }

        return msgRecStatus;
    }

    /// <summary>
    /// Adds/updates a message recording metadata object in the persistence storage.
    /// </summary>
    /// <param name="msgPersistenceProvider">Specifies a reference to a persistence provider.</param>
    /// <param name="recMetadataFromFile">Specifies a message recording metadata object retrieved from a locally stored file.</param>
    /// <param name="persistenceProviderName">Specifies the name of a persistence provider.</param>
    /// <param name="recId">Specifies the recording Id.</param>
    /// <returns>Returns MessageRecordingPresence value. </returns>
    private async Task<MessageRecordingPresence> AddOrUpdateMessageRecordingMetadataRecordImpl(IMessagePersistenceProvider msgPersistenceProvider, MessageRecordingHostMetadata recMetadataFromFile, string persistenceProviderName, string recId)
    {
        // Duration is whole seconds between start and stop, truncated: 10:00:00 to 10:02:30.9
        // gives 150; a stop time not after the start leaves 0.
        int calcedDuration = 0;
        MessageRecordingPresence msgRecStatus = MessageRecordingPresence.New;

        MessageRecordingMetadata recMetadataObj = await msgPersistenceProvider.GetMessageRecordingMetadataAsync(recId);
        // No record yet: one new record built from the file is saved and New is returned.
        if (recMetadataObj == null)
        {
            this._logger.LogInformation("\t\tAdding the primary record for recording " + recId);
            if (recMetadataFromFile.StopTime > recMetadataFromFile.StartTime)
            {
                calcedDuration = (int)(recMetadataFromFile.StopTime - recMetadataFromFile.StartTime).TotalSeconds;
            }

            MessageRecordingMetadata metadata = new MessageRecordingMetadata()
            {
                Id = recMetadataFromFile.Id,
                Name = recMetadataFromFile.Name,
                StartTime = recMetadataFromFile.StartTime,
                StopTime = recMetadataFromFile.StopTime,
                Status = recMetadataFromFile.Status,
                Duration = calcedDuration,
                ExportTime = DateTimeOffset.UtcNow,
                PersistenceProvider = persistenceProviderName,
                TimeUnit = TimeIntervalUnit.Seconds,
            };

            await msgPersistenceProvider.SaveMessageRecordingMetadataAsync(metadata);
        }
        else
        {
            this._logger.LogInformation("\t\tUpdating the primary record for recording " + recId);

            if (recMetadataFromFile.StopTime > recMetadataFromFile.StartTime)
            {
                calcedDuration = (int)(recMetadataFromFile.StopTime - recMetadataFromFile.StartTime).TotalSeconds;
            }

            // An existing record is first saved again with its provider field set to
            // 'mark-for-deletion', then a new record built from the file is saved under the file's
            // id; Existing tells the caller to delete the '<id>-b' recording after its files are
            // persisted.
            recMetadataObj.PersistenceProvider = "mark-for-deletion";

            this._logger.LogInformation("\t\tmarked for deletion");                    

            await msgPersistenceProvider.SaveMessageRecordingMetadataAsync(recMetadataObj);

            MessageRecordingMetadata metadata = new MessageRecordingMetadata()
            {
                Id = recMetadataFromFile.Id,
                Name = recMetadataFromFile.Name,
                StartTime = recMetadataFromFile.StartTime,
                StopTime = recMetadataFromFile.StopTime,
                Status = recMetadataFromFile.Status,
                Duration = calcedDuration,
                ExportTime = DateTimeOffset.UtcNow,
                PersistenceProvider = persistenceProviderName,
                TimeUnit = TimeIntervalUnit.Seconds,
            };

            await msgPersistenceProvider.SaveMessageRecordingMetadataAsync(metadata);

            msgRecStatus = MessageRecordingPresence.Existing;
        }

        return msgRecStatus;
    }

    /// <summary>
    /// Function that indicates the progress made by this processing node for a specific message recording object, on behalf on EXCLUSIVELY READ status object of a reference record object.
    /// </summary>
    /// <param name="status">Specifies the MessageStatus value.</param>
    /// <param name="hostProgressPercent">Specifies the message recording progress percentage.</param>
    /// <param name="key">Specifies the cache key associated with a message recording state object.</param>
    private void AddOrUpdateHostProgressAndStatusForMsgRecControlObject(MessageRecordingStatus status, int hostProgressPercent, string key)
    {
        // Does nothing when no state cache was supplied.
        if (this._cache != null)
        {
            // The control object keyed by recording id is read under an exclusive lock; the
            // success path ends in UpdateAndReleaseExclusive, which writes it back and releases
            // the lock.
            var readResponse = this._cache.ReadExclusive(key);
            switch (readResponse.Result)
            {
                case ServerResult.Retrieved:
                case ServerResult.NotModified:
                    var resultObj = readResponse.Value;
                    if (resultObj is MessageRecordingStateControl msgRecControlObject)
                    {
                        if (msgRecControlObject.HostLevelProgress == null)
                        {
                            msgRecControlObject.HostLevelProgress = new Dictionary<string, OperationProgress>();
                        }

                        // localIp is per host, therefore, if object with this key exist in the dictionary - update its attributes, otherwise - add a new object
                        if (msgRecControlObject.HostLevelProgress.ContainsKey(this._localIp))
                        {
                            // An existing entry for this host's address gets the new percentage
                            // and time and the message 'Update'; a first report adds an entry with
                            // 'Create'.
                            var hostProgress = msgRecControlObject.HostLevelProgress[this._localIp];
                            hostProgress.HostProgressPercent = hostProgressPercent;
                            hostProgress.LastReported = DateTimeOffset.UtcNow;
                            hostProgress.Message = "Update";
                            msgRecControlObject.HostLevelProgress[this._localIp] = hostProgress;
                        }
                        else
                        {
                            OperationProgress progress = new OperationProgress()
                            {
                                HostProgressPercent = hostProgressPercent,
                                LastReported = DateTimeOffset.UtcNow,
                                Message = "Create",
                            };
                            msgRecControlObject.HostLevelProgress.Add(this._localIp, progress);
                        }

                        // once the complete status is set by any host, check statuses of other hosts, and only signal the complete status once the rest of the hosts report 100% progress.
                        switch (status)
                        {
                            // Terminal statuses at 100% change the overall status only when every
                            // host entry is at 100% or more, and an entry with a null value counts
                            // as finished. Example: host A reports Complete at 100 while host B is
                            // at 60, so the status stays as it was; when B later reports Complete
                            // at 100, the status becomes Complete.
                            case MessageRecordingStatus.Complete:
                            case MessageRecordingStatus.Staged:
                            case MessageRecordingStatus.Error:
                                if (hostProgressPercent == 100)
                                {
                                    bool isComplete = true;
                                    foreach (var item in msgRecControlObject.HostLevelProgress)
                                    {
                                        if (item.Value?.HostProgressPercent < 100)
                                        {
                                            isComplete = false;
                                        }
                                    }

                                    if (isComplete)
                                    {
                                        msgRecControlObject.Status = status;
                                        // A non-error completion clears the status message; Error
                                        // keeps it.
                                        if (status != MessageRecordingStatus.Error)
                                        {
                                            msgRecControlObject.StatusMessage = "";
                                        }
                                    }
                                }
                                else
                                {
                                    // A terminal status below 100% is set right away.
                                    msgRecControlObject.Status = status;
                                }
                                break;
                            default:
                                // Other statuses, such as InProgress or Unstaged, are set on every
                                // report.
                                msgRecControlObject.Status = status;
                                break;
                        }

                        // Any result other than Updated throws.
                        var updateResponse = this._cache.UpdateAndReleaseExclusive(key, msgRecControlObject, readResponse.LockToken);
                        if (updateResponse.Result != ServerResult.Updated)
                            throw new Exception($"Unexpected response from AldaTor service while updating Message Recording object: {updateResponse.Result}.");
                    }
                    else
                    {
                        var errMsg = "Unable to cast obtained message recording control object to type MessageRecordingStateControl";
                        this._logger.LogError(errMsg);
                        throw new Exception(errMsg);
                    }
                    break;
                // A missing control object is only logged, so progress for a recording without one
                // is not stored.
                case ServerResult.NotFound:
                    this._logger.LogError("\tThe state object for the message recording '" + key + "' was not found");
                    break;
                default:
                    throw new Exception($"Unexpected response from AldaTor service while reading the message recording state object: {readResponse.Result}.");
            }
        }
    }

    /// <summary>
    /// Releases resources.
    /// </summary>
    /// <param name="disposing">Indicates whether object is being disposed.</param>
    protected virtual void Dispose(bool disposing)
    {
        // Releases the writer and dispenser and sets them to null, so a second Dispose does
        // nothing.
        if (disposing == true)
        {
            if (this._fileManagerWriter != null)
            {
                this._fileManagerWriter.Dispose();
                this._fileManagerWriter = null;
            }

            if (this._simMessageDispenser != null)
            {
                this._simMessageDispenser.Dispose();
                this._simMessageDispenser = null;
            }
        }
    }

    /// <summary>
    /// Release managed memory.
    /// </summary>
    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }
}
