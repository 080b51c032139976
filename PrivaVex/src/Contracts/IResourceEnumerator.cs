/*
 * Lists resources as an untyped array within a timeout.
 */
using System.Threading.Tasks;

namespace PrivaVex.Contracts
{
    internal interface IResourceEnumerator
    {
        Task<System.Array> Enumerate(int timeout);
    }
}
