/*
 * Builds Compute Engine InstancesClient objects authenticated from the key file named in the
 * connection properties, with caching left to the ClientFactory base.
 */
using Google.Cloud.Compute.V1;

namespace PrivaVex.BusinessLogic.Services.ClientFactories
{
  internal class InstancesClientBuilderFactory : IBuilderFactory<InstancesClientBuilder>
  {
    /// <summary>
    /// Only KeyFilePath shapes the client, yet the whole properties object is the cache key.
    /// </summary>
    public InstancesClientBuilder CreateBuilder(ConnectionProperties connectionProperties) =>
      new InstancesClientBuilder {CredentialsPath = connectionProperties.KeyFilePath};
  }

  class InstancesClientFactory : ClientFactory<InstancesClient, InstancesClientBuilder, InstancesClientBuilderFactory>
  {
    protected override InstancesClient BuildClient(InstancesClientBuilder builder) => builder.Build();
  }
}
