/*
 * Handles messages sent to the player's surrogate twin. Each payload is deserialized as JSON into
 * MsgPlayerBaseMessage, with camelCase names, trailing commas allowed and comments skipped. An
 * init message reinitializes the twin with its own id and model; any other type, or a null result,
 * only logs a warning. Every message returns DoUpdate.
 */
using Microsoft.Extensions.Logging.Abstractions;
using Aldator.MessageRecording.Client;
using Aldator.MessageRecording.Client.Messages;
using Aldator.Modules.DigitalTwin.Abstractions;
using System.Text.Json;

namespace Aldator.MessageRecording.Player
{
   public class MsgPlayerMessageProcessor : MessageProcessor<TwinSurrogate>
   {
      public override Task<ProcessingResult> ProcessMessageAsync(ProcessingContext<TwinSurrogate> context, TwinSurrogate digitalTwin, byte[] newMessage)
      {
         var options = new JsonSerializerOptions
         {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            AllowTrailingCommas = true,
            ReadCommentHandling = JsonCommentHandling.Skip
         };
         var msg = JsonSerializer.Deserialize<MsgPlayerBaseMessage>(newMessage, options);
         if (msg is MsgPlayerInitMessage imsg)
         {
            digitalTwin.Init(digitalTwin.Id, digitalTwin.Model);
         }
         else
         {
            context.LogMessageAsync(LogSeverity.Warning, $"Unknown message type {msg?.MessageType} for the message player's twin {digitalTwin.Id}");
         }

         return Task.FromResult(ProcessingResult.Success);
      }
   }
}
