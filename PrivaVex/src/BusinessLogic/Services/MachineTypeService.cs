/*
 * Fetches one machine type description for the configured project. The zone is given on each call
 * rather than taken from the connection properties, so types can be resolved for instances in any
 * zone.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Google.Cloud.Compute.V1;
using PrivaVex.BusinessLogic.Services.ClientFactories;

namespace PrivaVex.BusinessLogic.Services
{
  class MachineTypeService: ServiceBase<MachineTypesClient, MachineTypesClientFactory>
  {
    public MachineTypeService(ConnectionProperties connectionProperties) : base(connectionProperties) {}

    /// <summary>
    /// Returns MachineType by its name
    /// </summary>
    public async Task<MachineType> GetMachineType(string            zone
                                                  , string          type
                                                  , CancellationToken cancellationToken)
      => await Client.GetAsync(new GetMachineTypeRequest
                               {
                                 Project = Project
                                 , MachineType = type
                                 , Zone = zone
                               }
                               , cancellationToken);
  }
}
