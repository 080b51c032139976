/*
 * Drains an async enumerator into a list in arrival order; it does not dispose the enumerator, so
 * the caller keeps that duty.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PrivaVex.BusinessLogic.Helpers
{
    internal static class Extensions
    {
        public static async Task<IList<T>> ToListAsync<T>(this IAsyncEnumerator<T> @this)
        {
            var result = new List<T>();
            while (await @this.MoveNextAsync())
            {
                result.Add(@this.Current);
            }

            return result;
        }
    }
}
