/*
 * Creates a metric service client builder whose credentials come from the connection's key file
 * path; the client itself is built from it elsewhere.
 */
using Google.Cloud.Monitoring.V3;

namespace PrivaVex.BusinessLogic.Services.ClientFactories
{
    internal class MetricServiceClientBuilderFactory : IBuilderFactory<MetricServiceClientBuilder>
    {
        public MetricServiceClientBuilder CreateBuilder(ConnectionProperties connectionProperties)
        {
            return new MetricServiceClientBuilder
            {
                CredentialsPath = connectionProperties.KeyFilePath
            };
        }
    }
}
