/*
 * Runs one named query against a VM and returns a Result, timing the call and turning missing data
 * or a thrown exception into a failed result. Subclasses fill the shared Result object inside
 * PerformQuery; Execute then normalises or rejects its Data.
 */
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PrivaVex.BusinessLogic.Helpers;
using PrivaVex.BusinessLogic.Queries.Contracts;
using PrivaVex.Dto;

namespace PrivaVex.BusinessLogic.Queries.Logic
{
    internal abstract class ParamQueryBase : IParamQuery
    {
        private readonly string _name;

        protected abstract Task PerformQuery(string vmName, Result result, CancellationToken ctsToken);

        protected ParamQueryBase(ConnectionProperties connectionProperties)
        {
            ConnectionProperties = connectionProperties;
            // The name comes from the type's Query attribute, the same name the dispatcher
            // registers the type under.
            _name = QueryAttribute.GetName(GetType());
        }

        protected ConnectionProperties ConnectionProperties { get; private set; }

        public async Task<IResult> Execute(string vmName, CancellationToken ctsToken)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            // Success starts true; here only a null Data or an exception turns it false, though
            // PerformQuery may set it itself.
            var result = new Result { Success = true, Query = _name.ToLowerInvariant() };

            try
            {
                await PerformQuery(vmName, result, ctsToken);
                if (result.Data != null)
                {
                    // Copies the data into an object array, so a typed array such as the double[]
                    // from the scalar bases is boxed element by element.
                    result.Data = result.Data.Cast<object>().ToArray();
                }
                else
                {
                    result.Success = false;
                    result.ErrorMessage = "No Data";
                }
            }
            catch (System.Exception exception)
            {
                result.Success = false;
                // Only the message is kept, unlike the dispatcher, which keeps the full exception
                // text.
                result.ErrorMessage = exception.Message;
            }
            finally
            {
                sw.Stop();
                // Elapsed milliseconds are recorded on every path, failures included.
                result.ActualTimeTaken = sw.ElapsedMilliseconds;
            }

            return result;
        }
    }
}
