/*
 * Reaches the caching grid through the Aldator client. Sending raises an event on a cache named
 * after the target module, keyed by instance id. Reading and acknowledging go to one fixed cache
 * through server-side invokes on a per-instance key. Cache handles come from CacheFactory, which
 * is given a builder callback for when the cache must be created. No instance fields are kept;
 * shared values live only in static fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Aldator.Client;
using Aldator.Client.KeyEncoding;
using Aldator.Modules.Common;
using Aldator.Modules.WebService.ServiceLayer;

namespace Aldator.Modules.WebService.Messaging.Api.Services
{
    public class MessagePosterService : IMessagePosterService
    {
        private const string _sourceMessagesCacheName = "__aldator_RESTConnector";
        private const string _sourceMessagesIGName = "__aldator_RESTConnector_IG";

        /// <summary>
        /// Computed once from the fixed cache name and sent as the sender id with every posted
        /// event.
        /// </summary>
        private static readonly uint _sourceMessagesAppId = CacheNameExtensions.ToAppId(_sourceMessagesCacheName);
        private static readonly JsonSerializer _serializer = new JsonSerializer();

        public async Task SendAsync( string connectionString, string modelName, string instanceId, byte[] messages )
        {
            // This next call will create a new cache if it does not already exist.  You can remove creation
            // logic to prevent accidental creation of unexpected caching containers.
            var senderCache = await CacheFactory<string, byte[]>.GetCacheAsync( connectionString, modelName,
                ( gridConnection, cacheName ) => new CacheBuilder<string, byte[]>( cacheName, gridConnection )
                    .SetClientCache( "none", 0 )
                    .Build() );

            // Event metadata travels as a JSON string beside the raw bytes: the target instance
            // and module plus the sender app id.
            var messageSrcInfo = new MessageModuleEventInfo
            {
                TargetId = instanceId,
                TargetModuleName = modelName,
                SenderAppId = _sourceMessagesAppId
            };

            var postResponse = await senderCache.PostEventAsync( instanceId, messageSrcInfo.ToJsonString(),
                messages );

            // Only UnhandledExceptionInCallback is turned into an exception, using the server's
            // UTF-8 error text when present; any other result returns normally.
            if ( postResponse.Result == ServerResult.UnhandledExceptionInCallback )
            {
                var ex = postResponse.ErrorData == null
                    ? "Unhandled exception processing message."
                    : Encoding.UTF8.GetString( postResponse.ErrorData );

                throw new Exception( ex );
            }
        }

        public async Task<IEnumerable<DataSourceMessage>> GetMessagesAsync( string connectionString, string modelName, string instanceId )
        {
            var senderCache = await CacheFactory<string, byte[]>.GetCacheAsync( connectionString, _sourceMessagesCacheName,
                ( gridConnection, cacheName ) => new CacheBuilder<string, byte[]>( cacheName, gridConnection )
                    .Build() );

            // A Get invoke with an empty payload on the module-and-instance key reads that
            // instance's entry in the fixed cache.
            var rsvc = await senderCache.SingleObjectServerInvokeAsync( CreateMsgRESTServiceModuleInstanceKey(modelName, instanceId),
                Array.Empty<byte>(), ServerInvokeOpCode.Get, "__aldator_svr_inv_IG" );
            if ( rsvc.Result != ServerResult.InvokeCompleted )
            {
                throw new InvalidOperationException( $"Message retrieval failed with response: {rsvc.Result}");
            }
            // A completed invoke with no result object yields an empty sequence instead of
            // reaching deserialization.
            if ( rsvc == null || rsvc.ResultObject == null )
            {
                return Enumerable.Empty<DataSourceMessage>();
            }

            return DataSourceMessage.DeserializeMessages( rsvc.ResultObject );
        }

        public async Task<bool> AcknowledgeReceptionOfMessagesAsync( string connectionString, string modelName, string instanceId )
        {
            var senderCache = await CacheFactory<string, byte[]>.GetCacheAsync( connectionString, _sourceMessagesCacheName,
                ( gridConnection, cacheName ) => new CacheBuilder<string, byte[]>( cacheName, gridConnection )
                    .Build() );

            // Acknowledgement is an Increment invoke on the same per-instance key, with the four
            // bytes BitConverter produces for int 0 as its argument.
            var rsvc = await senderCache.SingleObjectServerInvokeAsync( CreateMsgRESTServiceModuleInstanceKey( modelName, instanceId ),
                 BitConverter.GetBytes(0), ServerInvokeOpCode.Increment, "__aldator_svr_inv_IG" );
            if ( rsvc.Result != ServerResult.InvokeCompleted )
            {
                throw new InvalidOperationException( $"Message retrieval failed with response: {rsvc.Result}" );
            }
            // Reaching this line means the invoke completed, so the method never returns false.
            return true;
        }

        /// <summary>
        /// Joins module and instance with a double underscore, e.g. modelName "Pump" and instanceId
        /// "7" give "Pump__7".
        /// </summary>
        private static string CreateMsgRESTServiceModuleInstanceKey( string modelName, string instanceId ) 
        { 
            return $"{modelName}__{instanceId}";
        }
    }
}
