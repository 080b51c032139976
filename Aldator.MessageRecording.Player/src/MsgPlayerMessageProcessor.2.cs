/*
 * Turns raw message bytes into a player message from JSON and acts on its type: an init message
 * re-runs the twin's Init with the twin's own id and model, while any other type is logged as an
 * error.
 */
using Aldator.Modules.DigitalTwin.Abstractions;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using Aldator.MessageRecording.Client;
using Aldator.MessageRecording.Client.Messages;

namespace Aldator.MessageRecording.Player
{
    public class MsgPlayerMessageProcessor : MessageProcessor<TwinSurrogate>
    {
        public override Task<ProcessingResult> ProcessMessageAsync(ProcessingContext<TwinSurrogate> context,
                                                                   TwinSurrogate digitalTwin, byte[] newMessage)
        {
            var jsonOptions = new JsonSerializerOptions()
            {
                PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
                AllowTrailingCommas = true,
                ReadCommentHandling = JsonCommentHandling.Skip
            };

            // A JSON null literal yields null here, which falls to the default branch; the
            // null-conditional keeps that log line from throwing.
            var msg = JsonSerializer.Deserialize<MsgPlayerBaseMessage>(newMessage, jsonOptions);

            switch (msg)
            {
                case MsgPlayerInitMessage:
                    digitalTwin.Init(digitalTwin.Id, digitalTwin.Model);
                    break;

                default:
                    context.LogMessageAsync(LogSeverity.Error, $"Unknown message type {msg?.MessageType} for the message player's twin {digitalTwin.Id}");
                    break;
            }

            // DoUpdate is returned in every branch, including unknown types.
            return Task.FromResult(ProcessingResult.DoUpdate);
        }

    }
}
