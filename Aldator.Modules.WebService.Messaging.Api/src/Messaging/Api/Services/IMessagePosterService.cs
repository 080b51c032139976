/*
 * Contract the messages controller calls: send a packed payload to a module instance, fetch its
 * messages, and acknowledge them, each against a given connection string.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Aldator.Modules.Common;

namespace Aldator.Modules.WebService.Messaging.Api.Services
{
    public interface IMessagePosterService
    {
        Task SendAsync( string connectionString, string modelName, string instanceId, byte[] payload );

        Task<IEnumerable<DataSourceMessage>> GetMessagesAsync( string connectionString, string modelName, string instanceId );

        Task<bool> AcknowledgeReceptionOfMessagesAsync( string connectionString, string modelName, string instanceId );
    }
}
