/*
 * Prepares the player grid when the grid calls Configure. It registers the simulation module,
 * picks the recording folder for the current OS, reads the chunk size and tracker timeout, and
 * checks that the grid name maps to the player's id. It then binds an invoke-once handler to that
 * id and a single-object-invoke handler to the persisted-recordings cache. Finally it initializes
 * the static simulation processor and registers the tracking object. Any failure along the way is
 * logged and rethrown, so the grid does not run with an incomplete setup. Dispose releases the
 * injected logger factory.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Aldator.Client;
using Aldator.Client.GridDeployment;
using Aldator.MessageRecording.Client;
using Aldator.MessageRecording.Player.InvokeOnceHandlers;
using Aldator.MessageRecording.Player.SMIHandlers;
using Aldator.Modules.Common.Diagnostics;
using Aldator.Modules.Hosting;
using System.Runtime.InteropServices;

namespace Aldator.MessageRecording.Player
{
    internal class Startup : IDisposable, IInvocationGridStartup
    {
        private ModulePackage _modulePackage;
        private PlayerCommandInvokeOnceHandler? _stateChangedHandler;
        private PlayerCommandSMIHandler? _smiHandler;
        private readonly ILogger _logger;
        private readonly IHostApplicationLifetime _hostApplicationLifetime;
        private readonly IConfiguration _configuration;
        private readonly ILoggerFactory _loggerFactory;

        /// <summary>
        /// Only the module package is null-checked; the other dependencies are stored as given.
        /// </summary>
        public Startup(ModulePackage modulePackage, IHostApplicationLifetime hostApplicationLifetime, IConfiguration configuration, ILogger<Startup> logger, ILoggerFactory loggerFactory)
        {
            _modulePackage = modulePackage ?? throw new ArgumentNullException(nameof(modulePackage));
            _hostApplicationLifetime = hostApplicationLifetime;
            _configuration = configuration;
            _logger = logger;
            _loggerFactory = loggerFactory;
        }

        public void Configure(GridConnection gridConnection, ILogger logger, byte[] startupParam, string igName)
        {
            try
            {
                // The module is added before the startup parameter is validated, so it is
                // registered even when the check below throws.
                _modulePackage.AddSimulationModule<TwinSurrogate, MsgPlayerSimulationProcessor, MsgPlayerMessageProcessor>("MessageRecordingPlayer");
                
                if (startupParam == null || startupParam.Length == 0)
                    throw new ArgumentNullException("startupParam", "The Message Player IG's startup parameter cannot be null. Expecting serialized MessagePlayerCommandParameter object.");

                // The Windows and Linux paths come from separate keys, and any other OS aborts
                // configuration. A missing key leaves the path null, and that null is passed on to
                // the simulation processor.
                string? recFolderPath = string.Empty;

                if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                    recFolderPath = _configuration["PathToBaseRecordingFolder"];
                else if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                    recFolderPath = _configuration["PathToBaseRecordingFolderLinux"];
                else
                    throw new Exception("The detected OS is not currently supported by AldaTor Digital Twins(tm) runtime.");

                // Defaults to 1000. TryParse never throws, so a value like "abc" keeps the
                // default, while "0" or a negative number is accepted as given.
                int numberOfMessagesInChunk = 1000;

                try
                {
                    if (int.TryParse(_configuration["NumberOfMessagesInReadingChunk"], out var parsedChunkSize))
                        numberOfMessagesInChunk = parsedChunkSize;
                }
                catch { } //let it be set to the default value

                // Both names go through the same conversion, so any grid whose name does not map
                // to the player's fixed id is rejected.
                var igId = igName.ToInvocationGridId();

                if (igId != "__MessageRecordingPlayer_IG".ToInvocationGridId())
                    throw new Exception("Inconsistency detected: the Message Player's Ig Id is not expected");

                _stateChangedHandler = new PlayerCommandInvokeOnceHandler(gridConnection, logger, _configuration);
                
                // The handler is registered under this grid's id. The single-object handler below
                // is instead bound to the cache that its own constructor builds.
                ServiceEvents.SetInvokeOnceHandler(igId, ServiceManager.MessagePlayerCommandInvokeOnceHandler, _stateChangedHandler);

                _smiHandler = new PlayerCommandSMIHandler(gridConnection, logger, _configuration);

                ServiceEvents.SetSingleObjectInvokeAsyncHandler(_smiHandler.PersistedMsgRecControlCache, _smiHandler.SMIOperationHandler);

                // 1800 seconds, which is 30 minutes, is used unless the setting parses as an
                // integer.
                int trackerObjectTimeoutInSeconds = 1800;

                try
                {
                     //the timeout for the IG's _Live_ tracker object. Default is 30 minutes.
                    if (int.TryParse(_configuration["IGLiveTrackerObjectTimeoutSecs"], out var parsedTimeout))
                        trackerObjectTimeoutInSeconds = parsedTimeout;
                }
                catch { } //let it be set to the default value

                // Runs only after both handlers are registered. It receives the folder path and
                // the chunk size chosen above.
                MsgPlayerSimulationProcessor.Initialize(gridConnection, recFolderPath, numberOfMessagesInChunk, logger); //only once per IG instance

                // Configure is synchronous, so it blocks on the async registration. A failure here
                // reaches the catch below after everything else has already been wired.
                ServiceManager.AddOrUpdateMsgRecPlayerIgTrackingObject(gridConnection, trackerObjectTimeoutInSeconds).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "The Aldator.MessageRecording.Player initialization failure.");
                throw;
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // The logger factory is disposed only on an explicit Dispose call, not on a finalizer
            // path.
            if (disposing && _loggerFactory != null)
                _loggerFactory.Dispose();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
