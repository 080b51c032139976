/*
 * Drives message playback for surrogate twins in a time-stepped simulation, using static state
 * shared by every twin in the process. Initialize stores the grid connection, base folder, chunk
 * size and logger. StartCommandInit, for the RecordPlay command only, then finds the recording
 * folder and replaces the shared MessageDispenser. On each step ProcessModelAsync initializes the
 * twin if needed, lets the dispenser play the twin's partition up to the current time plus the
 * step increment, and asks the controller to delay until the next message is due.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Aldator.Connectors.Common.MessageRecording;
using Aldator.Modules.DigitalTwin.Abstractions;
using Aldator.Modules.DigitalTwin.Abstractions.Exceptions;
using Aldator.MessageRecording.Client;
using Aldator.MessageRecording.Client.Messages;

namespace Aldator.MessageRecording.Player
{
   /// <summary>
   /// Mimic simulation of model/twin simulation functionality. 
   /// It works with "surrogate" twins.
   /// </summary>
   public class MsgPlayerSimulationProcessor : SimulationProcessor<TwinSurrogate>
   {
      /// <summary>
      /// Defaults to a no-op logger so logging works before Initialize is called.
      /// </summary>
      internal static ILogger _logger { get; set; } = NullLogger.Instance;

      /// <summary>
      /// One dispenser is shared by every twin; each call passes in the twin's own partition
      /// number.
      /// </summary>
      internal static MessageDispenser _simProcessorMessageDispenser { get; set; }

      internal static Aldator.Client.GridConnection _gridConnection { get; set; }
      private static string _pathToBaseRecordingFolder;
      private static int _messageChunkSize;

      public static void Initialize(Aldator.Client.GridConnection gridConnection, string pathToBaseRecordingFolder, int messageChunkSize, ILogger logger)
      {
         _gridConnection = gridConnection;
         _pathToBaseRecordingFolder = pathToBaseRecordingFolder;
         _messageChunkSize = messageChunkSize;
         if (logger != null)
         {
            _logger = logger;
         }
      }

      /// <summary>
      /// Init "command" is called once per message player per host during message player host's initialization as it creates the IG surrogate itself and calls init to pass the command to it.
      /// </summary>
      public static void StartCommandInit(MessagePlayerCommand cmd, string recordingId)
      {
         // Other commands leave the current dispenser unchanged.
         if (cmd == MessagePlayerCommand.StartMessagePlayback)
         {
            // A missing base folder is logged and leaves any previous dispenser in place.
            if (!System.IO.Directory.Exists(_pathToBaseRecordingFolder))
            {
               _logger.LogError($"The base message recording folder { _pathToBaseRecordingFolder } does not exist. Please check and edit if necessary the path to it specified in the C:\\ProgramData\\AldaTor Software\\PreinstalledIG\\Aldator.MessageRecordingPlayer\\appsettings.json configuration file.");
               return;
            }

            var recordingFolders = FileManagerReader.GetRecordingFolders(_pathToBaseRecordingFolder, _logger).ToList();
            var recording = recordingFolders.Find(x => x.Id == recordingId);
            if (recording != null && string.Equals(recording.Id, recordingId, StringComparison.OrdinalIgnoreCase))
            {
               var recordingDir = System.IO.Path.Combine(_pathToBaseRecordingFolder, recordingId);
               // The reader works on the recording's own subfolder under the base folder, using
               // the configured chunk size.
               var fmReader = FileManagerReader.CreateInstance(_gridConnection, recordingId, recordingDir, _messageChunkSize, _logger);

               if (_simProcessorMessageDispenser != null)
                  _simProcessorMessageDispenser.Close();
               _simProcessorMessageDispenser = new MessageDispenser(fmReader, _gridConnection, cmd, _logger);
               return;
            }

            // An unknown recording id leaves the previous dispenser, if any, in use.
            _logger.LogWarning($"The message recording { recordingId } is not detected in the base message recording folder '{ _pathToBaseRecordingFolder }'.");
         }
      }

      /// <summary>
      /// Nothing to initialize for the message player at the simulation start.
      /// </summary>
      /// <returns>operation result</returns>
      public override ProcessingResult OnInitSimulation(InitSimulationContext context, TwinSurrogate twin, DateTimeOffset startTime)
      {
         return ProcessingResult.NoUpdate;
      }


      /// <summary>
      /// For every simulation step, the timer will invoke this function for each time client known to the
      /// ActiveStateProcessor. Here the recorded messages due in the current step are played.
      /// </summary>
      /// <param name="context">Helper for the simulato to communicate with outside and update the time client.</param>
      /// <param name="twin">Reference to the surrogate state for this time client in IG</param>
      /// <param name="currentTime">the current modeling time of the model (per processor, does not deipend on time client)</param>
      /// <returns>operation result</returns>
      public async override Task<ProcessingResult> ProcessModelAsync(ProcessingContext<TwinSurrogate> context, TwinSurrogate twin, DateTimeOffset currentTime)
      {
         var result = ProcessingResult.Success;

         try
         {
            ISimulationController simulationController = context.SimulationController;
            var simulationTime = currentTime.ToUnixTimeMilliseconds();

            if (simulationController != null)
            {
               // Messages stamped at or before this time are played in this step. Example: a
               // current time of 12:00:00 with a 1 s increment gives a boundary of 12:00:01.
               var simStepTimeBoundary = currentTime + simulationController.GetSimulationTimeIncrement();
               
               // Null means no initialization has been tried yet. If Init sets the flag to false,
               // the step fails; if Init leaves it null, it is set to true.
               if (twin.IsSuccessfullyInitialized == null)
               {
                  twin.Init(twin.Id, twin.Model); // must be already done when IG object StartCommand is called. Here it is here to guarantee the init has been done.
                  if (twin.IsSuccessfullyInitialized == false)
                  {
                     // This plain Exception is not a ModelSimulationException, so the handler
                     // below does not catch it and it leaves ProcessModelAsync.
                     throw new Exception($"The initialization for the Message Player digital twin {twin.Id} has failed. Please make sure the appsetting.json contains the path to the message recording base folder (PathToBaseRecordingFolder parameter)");
                  }
                  twin.IsSuccessfullyInitialized = true;
                  _logger.LogTrace($"The simulation message player twin {twin.Id} was successfully initialized");
               }

               if (twin.HasCorrespondingMsgDataSource)
               {
                  if (_simProcessorMessageDispenser != null && _simProcessorMessageDispenser.FileReader != null)
                  {
                     var messagePlayingResult = await _simProcessorMessageDispenser.ProcessMessagesAsync(simulationController, twin.PartitionNumber,
                        twin.MessageFileName, simulationTime, 
                        simStepTimeBoundary, context);
                     // After the end of the file, later steps skip playback for this twin.
                     if (messagePlayingResult.ProcessingStatus == MessageProcessorStatus.FileDoesNotExist)
                     {
                        twin.HasCorrespondingMsgDataSource = false;
                        _logger.LogTrace($"The digital twin Id {twin.Id} has no corresponding data source file to play messages: the recording session {twin.RecordingId} does not have the file {twin.MessageFileName}.");
                     }

                     // A next due time at or before the boundary requests no delay.
                     if (messagePlayingResult.NextRequeueSimTime > simStepTimeBoundary)
                     {
                        // Example: a boundary of 12:00:01 and a next message at 12:00:06 give a 5
                        // s delay. DateTimeOffset.MaxValue, returned when nothing remains, gives a
                        // span of many years and takes the indefinite branch.
                        var delayPeriod = messagePlayingResult.NextRequeueSimTime - simStepTimeBoundary;
                        if (delayPeriod.TotalDays < 30)
                        {
                           simulationController.Delay(delayPeriod);
                           _logger.LogInformation($"The simulation message player twin {twin.Id} requested delay for the {delayPeriod.TotalMilliseconds} milliseconds ({delayPeriod.ToString()}).");
                        }
                        else
                        {
                           simulationController.DelayIndefinitely();
                           _logger.LogDebug($"The simulation message player twin {twin.Id} requested an infinite delay (TimeSpan.MaxValue).");
                        }
                     }
                  }
                  else
                     throw new Exception($"[MsgPlayerSimulationProcessor] The File Manager Reader component was not initialized at the start-up of the Message Player IG process.");
               }
            }
            else
            {
               _logger.LogError("The context.SimulationController is null.");
            }
         }
         catch (ModelSimulationException ex)
         {
            _logger.LogError(ex, "The error occurred during the Message Player's ProcessModel call.");
         }

         // Always DoUpdate when this point is reached, even after a logged error.
         return result;
      }
   }
}
