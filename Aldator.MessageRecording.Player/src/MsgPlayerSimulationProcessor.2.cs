using System;
using System.Linq;
using System.Threading.Tasks;
using Aldator.MessageRecording.Client;
using Aldator.Modules.DigitalTwin.Abstractions;
using Aldator.Modules.DigitalTwin.Abstractions.Exceptions;
using Microsoft.Extensions.Logging;
using Aldator.Client;
using Microsoft.Extensions.Logging.Abstractions;
using Aldator.Connectors.Common.MessageRecording;
using System.IO;
using Aldator.MessageRecording.Client.Messages;

namespace Aldator.MessageRecording.Player
{
    public class MsgPlayerSimulationProcessor : SimulationProcessor<TwinSurrogate>
    {
        internal MessageDispenser _simProcessorMessageDispenser { get; set; }
        internal GridConnection _gridConnection { get; set; }
        internal ILogger _logger { get; set; } = NullLogger.Instance;
        
        private string _pathToBaseRecordingFolder;
        private int _messageChunkSize;

        /// <summary>
        /// The simulation processor initialization procedure
        /// </summary>
        /// <param name="gridConnection">The IG grid connection.</param>
        /// <param name="pathToBaseRecordingFolder">The path to the recordings root folder.</param>
        /// <param name="messageChunkSize">The size of the message chunk for reading files.</param>
        /// <param name="logger">The backend IG logger.</param>
        public void Initialize(GridConnection gridConnection, string pathToBaseRecordingFolder, 
            int messageChunkSize, ILogger logger)
        {
            _gridConnection = gridConnection;
            _pathToBaseRecordingFolder = pathToBaseRecordingFolder;
            _messageChunkSize = messageChunkSize;
            if (logger != null)
                _logger = (ILogger)logger;
        }

        /// <summary>
        /// This is the simulation start-up initializatoin procedure
        /// </summary>
        /// <param name="cmd">The message player command.</param>
        /// <param name="recordingId">The message recording Id.</param>
        public void StartCommandInit(MessagePlayerCommand cmd, string recordingId)
        {
            if (cmd == MessagePlayerCommand.RecordMessagesAsFile)
            {
                if (!Directory.Exists(_pathToBaseRecordingFolder))
                {
                    _logger.LogError("The base message recording folder " + _pathToBaseRecordingFolder + " does not exist. Please check " +
                        "and edit if necessary the path to it specified in the " +
                        @"C:\ProgramData\AldaTor Software\PreinstalledIG\Aldator.MessageRecordingPlayer\appsettings.json configuration file.");
                    return;
                }

                var sessions = FileManagerReader.GetRecordingFolders(_pathToBaseRecordingFolder, _logger).ToList();

                var sess = sessions.Find(x => x.Id == recordingId);

                if (sess != null &&
                    string.Equals(sess?.Id, recordingId, StringComparison.OrdinalIgnoreCase))
                {
                    var pathName = Path.Combine(_pathToBaseRecordingFolder, recordingId);
                    FileManagerReader? fmr = FileManagerReader.CreateInstance(_gridConnection, recordingId, pathName, _messageChunkSize, _logger);
                    if (_simProcessorMessageDispenser != null)
                    {
                        _simProcessorMessageDispenser.Close();
                    }

                    _simProcessorMessageDispenser = new MessageDispenser(fmr, _gridConnection, MessagePlayerCommand.RecordMessagesAsFile, _logger);
                }
                else
                {
                    _logger.LogWarning($"The message recording {recordingId} is not detected in the base " +
                        $"message recording folder '{_pathToBaseRecordingFolder}'.");
                }
            }
        }


        /// <summary>
        /// Initialize twin. Remote Message Source (a provider of the recorded message) is not read here.
        /// </summary>
        /// <param name="context">InitSimulationContext.</param>
        /// <param name="twin">TwinSurroagte.</param>
        /// <param name="startTime">Start time of simulation.</param>
        /// <returns>A processing result which indicates whether the digital twin was processed successfully.</returns>
        public override ProcessingResult OnInitSimulation(InitSimulationContext context, TwinSurrogate twin, DateTimeOffset startTime)
        {
            return ProcessingResult.NoUpdate;
        }


        /// <summary>
        /// The simulation processing phase
        /// </summary>
        /// <param name="context">The processing context.</param>
        /// <param name="twin">The twin surrogate object associated with the partition.</param>
        /// <param name="currentTime">The start time for twin execution.</param>
        /// <returns>Returns after completing the twin execution.</returns>
        public override async Task<ProcessingResult> ProcessModelAsync(ProcessingContext<TwinSurrogate> context, TwinSurrogate twin, DateTimeOffset currentTime)
        {
            var processResult = ProcessingResult.DoUpdate;

            try
            {
                var controller = context.SimulationController;
                long simulationTime = currentTime.ToUnixTimeMilliseconds();

                if (controller != null)
                {
                    DateTimeOffset simEndTime = currentTime + controller.GetSimulationTimeIncrement();

                    // Do the initial part of READING the file
                    if (twin.IsSuccessfullyInitialized == null)
                    {
                        // this is sent to the twin surrogate objects to be serialized/deserialized across the grid
                        twin.Init(twin.Id, twin.Model);
                        if (twin.IsSuccessfullyInitialized == false)
                        {
                            throw new Exception("The initialization for the Message Player digital twin " + twin.Id + " has failed. Please make sure the appsetting.json " +
                                "contains the path to the message recording base folder (PathToBaseRecordingFolder parameter)");
                        }

                        // this just sets the in-memory objects shared by NOT serialized/deserialized across the grid
                        twin.IsSuccessfullyInitialized = true;

                        _logger.LogTrace("The simulation message player twin " + twin.Id + " was successfully initialized");
                    }

                    // the file exists: take the next chunk of messages (or first one) and deserialize/send them in parallel (in case the file has been read after the end of
                    // the previous step
                    if (twin.HasCorrespondingMsgDataSource)
                    {
                        if (_simProcessorMessageDispenser != null && _simProcessorMessageDispenser.FileReader != null)
                        {
                            var ts = _simProcessorMessageDispenser.ProcessMessages(controller, twin.PartitionNumber, twin.MessageFileName, simulationTime, simEndTime, context);
                            if (ts.Item2 == MessageProcessorStatus.NoMessageSource)
                            {
                                twin.HasCorrespondingMsgDataSource = false;
                                _logger.LogTrace($"The digital twin Id {twin.Id} has no corresponding data source file to play messages: the recording session {twin.RecordingId} does not have the file {twin.MessageFileName}.");
                            }

                            if (ts.Item1 > simEndTime)
                            {
                                TimeSpan next = ts.Item1 - simEndTime;
                                if (next.TotalDays < 30)
                                {
                                    // as simulations atm are limited to 10 seconds of simulation time to play ALL messages associated with
                                    // THIS simulation step, we need to delay the next simulation step to the exact time this twin is due
                                    // to process a new message in the further simulation steps. Delay implementation simply inserts
                                    // a new twin request to process with the time stamp received
                                    controller.Delay(next);
                                    _logger.LogInformation($"The simulation message player twin {twin.Id} requested delay for the {next.TotalMilliseconds} milliseconds ({next.ToString()}).");
                                }
                                else
                                {
                                    // there are no messages anymore in the history for this twin, so this request is merely to signal that the simulation has completed
                                    controller.Delay(TimeSpan.MaxValue);
                                    _logger.LogInformation($"The simulation message player twin {twin.Id} requested the end of simulation (TimeSpan.MaxValue): {TimeSpan.MaxValue.ToString()}.");
                                }
                            }
                        }
                        else
                        {
                            throw new Exception("[MsgPlayerSimulationProcessor] The File Manager Reader component was not initialized at the start-up of the Message Player IG process.");
                        }
                    }
                }
                else
                {
                    _logger.LogError("The context.SimulationController is null.");
                }

            }
            catch (ModelSimulationException msex)
            {
                _logger.LogError(msex, "The error occurred during the Message Player's ProcessModel call.");
            }

            return processResult;
        }

    }
}
