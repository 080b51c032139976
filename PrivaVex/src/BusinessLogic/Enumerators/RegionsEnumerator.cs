/*
 * Lists the Compute Engine regions of the configured project and returns those whose status is UP
 * as an array of RegionInfo objects. A shared base holds the connection properties, which supply
 * both the credentials file for the client and the project to list. One cancellation source, armed
 * with the timeout, bounds both building the client and paging through the results.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Google.Api.Gax;
using Google.Cloud.Compute.V1;
using PrivaVex.BusinessLogic.Helpers;
using PrivaVex.Contracts;
using ConnectionProperties = PrivaVex.ConnectionProperties;

namespace PrivaVex.BusinessLogic.Enumerators
{
    /// <summary>
    /// Holds the connection properties for the enumerators derived from it, here both the region
    /// and the zone enumerators.
    /// </summary>
    internal class EnumeratorBase
    {
        protected ConnectionProperties ConnectionProperties;
        public EnumeratorBase(ConnectionProperties connectionProperties)
        {
            ConnectionProperties = connectionProperties;
        }
    }

    internal class RegionsEnumerator : EnumeratorBase, IResourceEnumerator
    {
        public RegionsEnumerator(global::PrivaVex.ConnectionProperties connectionProperties) : base(connectionProperties)
        {
        }

        public async Task<Array> Enumerate(int timeout)
        {
            using CancellationTokenSource cts = new CancellationTokenSource();
            // The timeout arrives in seconds while CancelAfter takes milliseconds, so 5 becomes
            // 5000.
            cts.CancelAfter(timeout*1000);
            RegionsClient client = await new RegionsClientBuilder
            {
                CredentialsPath = ConnectionProperties.KeyFilePath
            }.BuildAsync(cts.Token);

            PagedAsyncEnumerable<RegionList, Region> regions =
                client.ListAsync(new ListRegionsRequest()
                {
                    Project = ConnectionProperties.ProjectId,
                });
            var asyncRegionsEnum = regions.GetAsyncEnumerator(cts.Token);
            try
            {
                // All pages are drained into a list before filtering; the status match is exact
                // and case-sensitive, and each item is boxed to object so the caller receives an
                // object array.
                return (await asyncRegionsEnum.ToListAsync()).Where(r => r.Status.Equals("UP")).Select(r => new RegionInfo { Name = r.Name, Description = r.Description }).Cast<object>().ToArray();
            }
            finally
            {
                if (asyncRegionsEnum != null)
                {
                    await asyncRegionsEnum.DisposeAsync();
                }
            }
        }
    }
}
