/*
 * Exposes HTTP endpoints that post JSON messages to a module instance, read the messages held for
 * it, and acknowledge them, each addressed by module name and instance id in the route. Every
 * endpoint first runs ValidateApiKey, which checks the query-string key only when the injected
 * options demand one. Each endpoint turns its UnauthorizedAccessException into a 401. The cache
 * work is delegated to the injected message poster service, always against the options' default
 * connection string, with the route's module value passed as the service's modelName.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Aldator.Modules.Common;
using Aldator.Modules.WebService.Api.Shared.Attributes;
using Aldator.Modules.WebService.Messaging.Api.Services;
using Aldator.Modules.WebService.ServiceLayer.ApiKey;
using Swashbuckle.AspNetCore.Annotations;

namespace Aldator.Modules.WebService.Messaging.Api.Controllers
{
    /// <summary>
    /// Exposes REST API that lets users post messages to in-process, Aldator-hosted modules.
    /// </summary>
    [ApiController, ValidateModelState, Route( "api/v1/[controller]" )]
    public class MessagesController : ControllerBase
    {
        /// <summary>
        /// Upper bound on the request body in bytes, 1024 * 64 = 65536; a larger declared body gets
        /// 413 before any key check runs.
        /// </summary>
        private const int MaxPayloadSize = 1024 * 64; // 64 KB

        private readonly IMessagePosterService _messagePosterService;
        private readonly IApiKeyService _apiKeyService;
        private readonly AuthenticationOptions _options;

        public MessagesController( IMessagePosterService messagePosterService, IApiKeyService apiKeyService, AuthenticationOptions options )
        {
            _messagePosterService = messagePosterService;
            _apiKeyService = apiKeyService;
            _options = options;
        }

        /// <summary>
        /// Returns true without looking at the key when RequireApiKey is off. Otherwise a blank
        /// key, or one whose length is not exactly 40, throws UnauthorizedAccessException, and only
        /// a 40-character key reaches the key service, whose verdict is returned.
        /// </summary>
        private bool ValidateApiKey( string apiKey )
        {
            bool validApiKey = true;
            if ( _options.RequireApiKey )
            {
                if ( String.IsNullOrWhiteSpace( apiKey ) )
                {
                    throw new UnauthorizedAccessException("API key was required but not provided.");
                }

                if ( apiKey.Length != 40 )
                {
                    throw new UnauthorizedAccessException($"API key invalid: {apiKey}");
                }

                validApiKey = _apiKeyService.ValidateApiKey( apiKey );
            }

            return validApiKey;
        }

        // allow anonymous because an API key can be provided in place of a token
        [ HttpPost( "{module}/{instanceId}" ), SwaggerOperation( "PostModuleMessage" ), AllowAnonymous ]
        public async Task<IActionResult> PostModuleMessageAsync( [ FromRoute, Required ] string module,
            [ FromRoute, Required ] string instanceId,
            [ FromQuery ] string apiKey,
            [ FromBody ] IEnumerable<JObject> payload )
        {
            // ContentLength comes from the Content-Length header; when that header is absent the
            // value is null, the lifted comparison is false, and the request proceeds.
            if ( Request.ContentLength > MaxPayloadSize )
            {
                return StatusCode( 413 );
            }

            try
            {
                // A false verdict from the key service is rethrown as the same exception type, so
                // the outer catch answers 401 in one place.
                if ( !ValidateApiKey( apiKey ) )
                {
                    throw new UnauthorizedAccessException($"API key invalid: {apiKey}");
                }

                var dataMsgs = new List<byte[]>();

                // Each JSON object is serialized back to a string and UTF-8 encoded, so one
                // element of the body becomes one byte array; an empty array yields an empty list.
                foreach ( var jsonObj in payload )
                {
                    var escapedJson = JsonConvert.SerializeObject( jsonObj );
                    dataMsgs.Add( Encoding.UTF8.GetBytes( escapedJson ) );
                }

                // All encoded messages are packed into one buffer, so the whole batch goes to the
                // instance in a single send.
                byte[] messagesCombined = MessageList.Pack( dataMsgs );
                try
                {
                    await _messagePosterService.SendAsync( _options.DefaultAldatorConnectionString, module,
                        instanceId, messagesCombined );
                    return Accepted();
                }
                catch ( Exception ex )
                {
                    // Any failure from the send, including the exception the service raises for an
                    // unhandled callback error, becomes a 500 carrying its message.
                    return StatusCode( 500, $"The message could not be sent to the module instance: { ex.Message }");
                }
            }
            catch ( UnauthorizedAccessException ex )
            {
                return Unauthorized( ex.Message );
            }
        }

        // allow anonymous because an API key can be provided in place of a token
        [ HttpGet( "{module}/{instanceId}" ), SwaggerOperation( "GetModuleMessages" ), SwaggerResponse( 200, type: typeof( IEnumerable<DataSourceMessage> ) ), AllowAnonymous ]
        public async Task<IActionResult> GetModuleMessagesAsync( [ FromRoute, Required ] string module,
            [ FromRoute, Required ] string instanceId,
            [ FromQuery ] string apiKey)
        {
            try
            {
                if ( !ValidateApiKey( apiKey ) )
                {
                    throw new UnauthorizedAccessException($"API key invalid: {apiKey}");
                }

                var messages = await _messagePosterService.GetMessagesAsync( _options.DefaultAldatorConnectionString, module, instanceId );

                // An empty result maps to 204 rather than 200 with an empty list; exceptions other
                // than UnauthorizedAccessException are not caught in this method.
                if ( messages.Any() )
                {
                    return Ok( messages );
                }

                return NoContent();
            }
            catch ( UnauthorizedAccessException ex )
            {
                return Unauthorized( ex.Message );
            }
        }

        // allow anonymous because an API key can be provided in place of a token
        [ HttpPost( "{module}/{instanceId}/ack" ), SwaggerOperation( "AckReceivedMessages" ), SwaggerResponse( 200, type: typeof( bool ) ), AllowAnonymous ]
        public async Task<IActionResult> AckReceivedMessages( [ FromRoute, Required ] string module,
            [ FromRoute, Required ] string instanceId,
            [ FromQuery ] string apiKey )
        {
            try
            {
                if ( !ValidateApiKey( apiKey ) )
                {
                    throw new UnauthorizedAccessException($"API key invalid: {apiKey}");
                }

                // The service returns true or throws, so a 200 here always carries true; its
                // failures land in the general catch as 500.
                var result = await _messagePosterService.AcknowledgeReceptionOfMessagesAsync( _options.DefaultAldatorConnectionString, module, instanceId );

                return Ok( result );
            }
            catch ( UnauthorizedAccessException ex )
            {
                return Unauthorized( ex.Message );
            }
            catch ( Exception ex )
            {
                return StatusCode( 500, ex.Message );
            }
        }
    }
}
