/*
 * Turns a configured builder into a metric service client with a synchronous Build call, for use
 * by the generic ClientFactory base.
 */
using Google.Cloud.Monitoring.V3;

namespace PrivaVex.BusinessLogic.Services.ClientFactories
{
    internal class MetricServiceClientFactory : ClientFactory<MetricServiceClient, MetricServiceClientBuilder, MetricServiceClientBuilderFactory>
    {
        protected override MetricServiceClient BuildClient(MetricServiceClientBuilder builder)
        {
            return builder.Build();
        }
    }
}
