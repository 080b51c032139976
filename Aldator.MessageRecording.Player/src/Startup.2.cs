using Microsoft.Extensions.Hosting;
using Aldator.MessageRecording.Client;
using Aldator.Client;
using Aldator.Client.GridDeployment;
using Aldator.Connectors.Common.MessageRecording;
using Aldator.MessageRecording.Player.InvokeOnceHandlers;
using Aldator.InvocationGrid.Hosting;
using Aldator.Modules.Common;
using Aldator.Modules.Hosting;
using Aldator.MessageRecording.Player.SMIHandlers;
using Microsoft.Extensions.Logging;
using System.Runtime.InteropServices;
using Microsoft.Extensions.Configuration;

namespace Aldator.MessageRecording.Player
{
    /// <summary>
    /// Contains the startup logic for the AldaTor Message Recording Player service.
    /// </summary>
    internal class Startup : IDisposable, IInvocationGridStartup
    {
        private ModulePackage _modulePackage;

        /// <summary>
        /// The invoke once handler for the MessageRecording Player IG.
        /// </summary>
        private PlayerCommandInvokeOnceHandler _stateChangedHandler;

        /// <summary>
        /// The SMI handler for the MessageRecording Player IG.
        /// </summary>
        private PlayerCommandSMIHandler? _smiHandler;

        /// <summary>
        /// The deployment logger for the Message Recording Player IG.
        /// </summary>
        private ILogger _logger;
        private IHostApplicationLifetime _hostApplicationLifetime;
        private IConfiguration _configuration;
        private ILoggerFactory _loggerFactory;

        public Startup(ModulePackage modulePackage, IHostApplicationLifetime hostApplicationLifetime, IConfiguration configuration, ILogger<Startup> logger, ILoggerFactory loggerFactory)
        {
            _modulePackage = modulePackage ?? throw new ArgumentNullException(nameof(modulePackage));
            _hostApplicationLifetime = hostApplicationLifetime;
            _configuration = configuration;
            _logger = logger;
            _loggerFactory = loggerFactory;
        }

        /// <summary>
        /// Invoked when the service is starting.
        /// </summary>
        public void Configure(GridConnection gridConnection, ILogger logger, byte[] startupParam, string igName)
        {
            try
            {
                //Add the Digital Twin Module with MessageProcessor.
                _modulePackage.AddDigitalTwinModule<TwinSurrogate, MsgPlayerMessageProcessor>("MessageRecordingPlayer");


                if ((startupParam == null) || (startupParam.Length == 0))
                {
                    throw new ArgumentNullException("startupParam", "The Message Player IG's startup parameter cannot be null. Expecting serialized MessagePlayerCommandParameter object.");
                }

                string basePathToRecordings = string.Empty;
                //Setup base path to recordings folder. It is expected that MessageRecorder is hosted on the same host/VM as Message Player as the recording folder
                //would need to be shared
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    basePathToRecordings = _configuration["PathToBaseRecordingFolder"];
                }
                else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                {
                    basePathToRecordings = _configuration["PathToBaseRecordingFolderLinux"];
                }
                else
                {
                    throw new Exception("The detected OS is not currently supported by AldaTor Digital Twins(tm) runtime.");
                }

                uint igID = InvocationGridExtensions.ToInvocationGridId(igName);

                //This is needed only if we want the MessagePlayer to dynamically determine this at startup: DynamicMessageRecordingNaming.MsgPlayerIGName;
                //But since this value will be statically configured, this check is kept here as sanity check
                if (igID != InvocationGridExtensions.ToInvocationGridId("__MessageRecordingPlayer_IG"))
                {
                    throw new Exception("Inconsistency detected: the Message Player's Ig Id is not expected");
                }

                _stateChangedHandler = new PlayerCommandInvokeOnceHandler(gridConnection, logger, _configuration);

                //Set up the invoke once handler for the recording player's IG.
                ServiceEvents.SetInvokeOnceHandler(igID,
                        ServiceManager.MessagePlayerCommandInvokeOnceHandler, _stateChangedHandler);
                //Set InvokeAsync handler for persisted message SMI protocol
                _smiHandler = new PlayerCommandSMIHandler(gridConnection, logger, _configuration);
                ServiceEvents.SetSingleObjectInvokeAsyncHandler<Guid, byte[]>(
                    _smiHandler.PersistedMsgRecControlCache, _smiHandler.SMIOperationHandler);

                //Add tracking object - check default value of track object timeout and overwrite
                int trackingObjTimeout = 1800;
                try
                {
                    //Default value is trackingObjTimeout
                    if (!int.TryParse(_configuration["IGLiveTrackerObjectTimeoutSecs"], out trackingObjTimeout))
                    {
                        trackingObjTimeout = 1800;
                    }
                }
                catch { }
                ServiceManager.AddOrUpdateMsgRecPlayerIgTrackingObject(gridConnection, trackingObjTimeout).GetAwaiter().GetResult();
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"The Aldator.MessageRecording.Player initialization failure.");
                throw;
            }

        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && _loggerFactory != null)
            {
                _loggerFactory.Dispose();
            }
        }


        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose( bool disposing )' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
