/*
 * Creates a machine types client builder whose credentials come from the connection's key file
 * path; the client itself is built from it elsewhere.
 */
using Google.Cloud.Compute.V1;

namespace PrivaVex.BusinessLogic.Services.ClientFactories
{
    internal class MachineTypesClientBuilderFactory : IBuilderFactory<MachineTypesClientBuilder>
    {
        public MachineTypesClientBuilder CreateBuilder(ConnectionProperties connectionProperties)
        {
            return new MachineTypesClientBuilder
            {
                CredentialsPath = connectionProperties.KeyFilePath
            };
        }
    }
}
