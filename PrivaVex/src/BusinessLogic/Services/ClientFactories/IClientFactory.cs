/*
 * Builds a TClient from a set of connection properties.
 */
namespace PrivaVex.BusinessLogic.Services.ClientFactories
{
    internal interface IClientFactory<TClient>
    {
        TClient GetClient(ConnectionProperties connectionProperties);
    }
}
