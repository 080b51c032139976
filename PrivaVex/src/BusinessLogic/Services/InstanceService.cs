/*
 * Reads Compute Engine instances for the configured project: a list for one zone, a list across
 * all zones through the aggregated API, or a single instance by name. Both list methods read the
 * paged async sequence fully into memory and dispose the enumerator in a finally block, so it is
 * released on success, failure or cancellation.
 */
using Google.Cloud.Compute.V1;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PrivaVex.BusinessLogic.Helpers;
using PrivaVex.BusinessLogic.Services.ClientFactories;
using PrivaVex.BusinessLogic.Services.Contracts;

namespace PrivaVex.BusinessLogic.Services
{
  class InstanceService : ServiceBase<InstancesClient, InstancesClientFactory>
  {
    public InstanceService(ConnectionProperties connectionProperties) : base(connectionProperties) {}

    /// <summary>
    /// Returns list of GCP instances
    /// </summary>
    internal async Task<IList<Instance>> GetInstances(CancellationToken cancellationToken)
    {
      // Lists only the zone taken from the connection properties; the token cancels the paging.
      var instancesEnumAsync = Client.ListAsync(Project, Zone).GetAsyncEnumerator(cancellationToken);

      try
      {
        return await instancesEnumAsync.ToListAsync();
      }
      finally
      {
        await instancesEnumAsync.DisposeAsync();
      }
    }

    /// <summary>
    /// Returns list of instances of all project's zones
    /// </summary>
    internal async Task<IList<ZoneInstance>> GetZoneInstancesListAsync(CancellationToken cancellationToken)
    {
      // The aggregated call takes only the project, so instances of every zone come back grouped
      // by scope key.
      var instancesEnumAsync = Client.AggregatedListAsync(new AggregatedListInstancesRequest
                                                          {
                                                            Project = Project
                                                          }).GetAsyncEnumerator(cancellationToken);
      try
      {
        // Scopes with a null or empty instance list are dropped before flattening; for example,
        // scopes holding 2, 0 and 1 instances yield 3 ZoneInstance entries, and Zone keeps the
        // scope key exactly as returned.
        return (await instancesEnumAsync.ToListAsync())
              .Where(i => i.Value.Instances != null && i.Value.Instances.Any())
              .SelectMany(zi => zi.Value.Instances.Select(i => new ZoneInstance
                                                         {
                                                           Zone     = zi.Key
                                                            , Instance = i
                                                         }))
              .ToList();
      }
      finally
      {
        await instancesEnumAsync.DisposeAsync();
      }
    }

    /// <summary>
    /// Returns instance by name
    /// </summary>
    public async Task<Instance> GetInstance(string instance, CancellationToken ctsToken)
      => await Client.GetAsync(new GetInstanceRequest
                               {
                                 Project = Project
                                 , Zone  = Zone
                                 , Instance = instance
                               }, ctsToken);
  }
}
