/*
 * Caches one client per ConnectionProperties value, building it on first request through a builder
 * from a new TFactory. The cache is a static field of the generic class, so each closed type, such
 * as the instances client factory, has its own cache shared by all its instances. Cache hits
 * depend on how ConnectionProperties defines equality.
 */
using System.Collections.Concurrent;

namespace PrivaVex.BusinessLogic.Services.ClientFactories
{
  abstract class ClientFactory<TClient, TBuilder, TFactory> : IClientFactory<TClient>
    where TBuilder: class, new()
    where TFactory: IBuilderFactory<TBuilder>, new()
  {
    //cache for TClient instances
    static readonly ConcurrentDictionary<ConnectionProperties, TClient> Clients =
            new ConcurrentDictionary<ConnectionProperties, TClient>();

    /// <summary>
    ///Returns cached TClient instance or creates new and puts it into cache
    /// </summary> 
    public TClient GetClient(ConnectionProperties connectionProperties) =>
      Clients.GetOrAdd(connectionProperties, GetClientInternal);

    /// <summary>
    /// Under contention ConcurrentDictionary.GetOrAdd can call this more than once for one key, but
    /// only one built client is stored and returned to every caller.
    /// </summary>
    private TClient GetClientInternal(ConnectionProperties connectionProperties)
    {
      var factory = new TFactory();
      var builder = factory.CreateBuilder(connectionProperties);

      return BuildClient(builder);
    }

    protected abstract TClient BuildClient(TBuilder builder);
  }
}
