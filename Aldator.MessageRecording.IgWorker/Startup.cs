/*
 * Sets up the recording connector's worker once it has joined its invocation grid: reads the
 * recording's configuration from the startup parameter, answers the connector's state changes
 * (invoke-once "Message Recording Connector State Changed") and records the messages that the twin
 * workers post to the connector's namespace, which bears the invocation grid's name.
 */
using System.Runtime.InteropServices;
using Aldator.Client;
using Aldator.Client.GridDeployment;
using Aldator.InvocationGrid.Hosting;
using Aldator.MessageRecording.Client;
using Aldator.MessageRecording.Client.Parameters;
using Aldator.Modules.Common;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace Aldator.MessageRecording.IgWorker
{
    internal class Startup : IInvocationGridStartup
    {
        private readonly IConfiguration _configuration;

        public Startup(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        internal MessageRecorder? Recorder { get; private set; }

        public void Configure(GridConnection gridConnection, ILogger logger, byte[] startupParam, string igName)
        {
            if (startupParam == null || startupParam.Length == 0)
                throw new ArgumentNullException(nameof(startupParam), "The recording connector's startup parameter cannot be null. Expecting a serialized MessageRecorderConfigurationParameter object.");
            var parameter = CamelCaseJsonSerialization.Deserialize<MessageRecorderConfigurationParameter>(new MemoryStream(startupParam));

            // The same folder keys as the message recording player, which reads the recordings back.
            string? recFolderPath = RuntimeInformation.IsOSPlatform(OSPlatform.Windows)
                ? _configuration["PathToBaseRecordingFolder"]
                : _configuration["PathToBaseRecordingFolderLinux"];
            if (string.IsNullOrWhiteSpace(recFolderPath))
                throw new InvalidOperationException("The base recording folder is not set.");

            Recorder = new MessageRecorder(gridConnection, logger, parameter, recFolderPath);
            ServiceEvents.SetInvokeOnceHandler(igName.ToInvocationGridId(), ServiceManager.ConnectorStateChangedOperationId, Recorder);
            var recordingNamespace = new CacheBuilder<string, byte[]>(igName, gridConnection).Build();
            ServiceEvents.SetPostedEventHandler(recordingNamespace, Recorder.RecordAsync);
        }
    }
}
