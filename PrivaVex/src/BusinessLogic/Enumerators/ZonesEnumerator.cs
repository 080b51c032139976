/*
 * Lists the Compute Engine zones of the configured project, keeps those whose status is UP, and
 * returns them as ZoneInfo objects carrying the short name of each zone's region. It follows the
 * same steps as the region listing: build a client from the key file under a timeout-bound token,
 * page through the list, then filter and project.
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
    internal class ZonesEnumerator : EnumeratorBase, IResourceEnumerator
    {
        public ZonesEnumerator(global::PrivaVex.ConnectionProperties connectionProperties) : base(connectionProperties)
        {
        }

        public async Task<Array> Enumerate(int timeout)
        {
            using CancellationTokenSource cts = new CancellationTokenSource();
            cts.CancelAfter(timeout*1000);
            ZonesClient client = await new ZonesClientBuilder
            {
                CredentialsPath = ConnectionProperties.KeyFilePath
            }.BuildAsync(cts.Token);

            PagedAsyncEnumerable<ZoneList, Zone> zones =
                client.ListAsync(new ListZonesRequest()
                {
                    Project = ConnectionProperties.ProjectId,
                });
            var asyncZonesEnum = zones.GetAsyncEnumerator(cts.Token);
            try
            {
                // Zone.Region holds a resource path, so only its final segment is kept as the
                // region name.
                return (await asyncZonesEnum.ToListAsync()).Where(r => r.Status.Equals("UP")).Select(r => new ZoneInfo { Name = r.Name, Description = r.Description, Region = GetLastPathPart(r.Region) }).Cast<object>().ToArray();
            }
            finally
            {
                if (asyncZonesEnum != null)
                {
                    await asyncZonesEnum.DisposeAsync();
                }
            }
        }

        /// <summary>
        /// Splits on '/' and returns the last piece, so "projects/p/regions/r1" yields "r1"; a
        /// trailing slash yields an empty string, and a string without slashes comes back
        /// unchanged.
        /// </summary>
        private string GetLastPathPart(string resourceUrl)
        {
            return resourceUrl.Split('/').Last();
        }
    }
}
