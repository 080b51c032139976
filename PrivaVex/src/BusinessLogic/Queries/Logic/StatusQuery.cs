/*
 * Reports the instance status string, fetched through an InstanceService, as a one-element data
 * array.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Google.Cloud.Compute.V1;
using PrivaVex.BusinessLogic.Helpers;
using PrivaVex.BusinessLogic.Services;
using PrivaVex.Dto;

namespace PrivaVex.BusinessLogic.Queries.Logic
{
    [Query("status")]
    internal class StatusQuery : ParamQueryBase
    {
        private readonly InstanceService _instanceService;

        public StatusQuery(ConnectionProperties connectionProperties) : base(connectionProperties)
        {
            // The base property is read here, after the base constructor has set it.
            _instanceService = new InstanceService(ConnectionProperties);
        }


        protected override async Task PerformQuery(string vmName, Result result, CancellationToken ctsToken)
        {
            try
            {
                Instance instance = await _instanceService.GetInstance(vmName, ctsToken);
                result.Success = true;
                result.Data = new[] { instance.Status };
            }
            catch (Exception e)
            {
                // Failures are caught here, printed to the console and recorded on the result, so
                // Execute's own catch does not see them and Data stays null.
                Console.WriteLine(e);
                result.Success = false;
                result.ErrorMessage = e.Message;
            }
        }
    }
}
