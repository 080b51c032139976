/*
 * Turns a configured builder into a machine types client with a synchronous Build call, for use by
 * the generic ClientFactory base.
 */
using Google.Cloud.Compute.V1;

namespace PrivaVex.BusinessLogic.Services.ClientFactories
{
    internal class MachineTypesClientFactory : ClientFactory<MachineTypesClient, MachineTypesClientBuilder, MachineTypesClientBuilderFactory>
    {
        protected override MachineTypesClient BuildClient(MachineTypesClientBuilder builder)
        {
            return builder.Build();
        }
    }
}
