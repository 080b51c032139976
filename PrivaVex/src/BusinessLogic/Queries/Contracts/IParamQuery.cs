/*
 * Runs a query against one named VM, producing a cancellable IResult.
 */
using System.Threading;
using System.Threading.Tasks;

namespace PrivaVex.BusinessLogic.Queries.Contracts
{
    interface IParamQuery
    {
        Task<IResult> Execute(string vmName, CancellationToken ctsToken);
    }
}
