/*
 * Maps query names to factories for every IParamQuery type in this assembly that carries a
 * non-blank query name, then runs the requested query for a VM under a timeout. Each dispatch
 * creates a fresh query object, so no query state is shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Google.Protobuf;
using PrivaVex.BusinessLogic.Helpers;
using PrivaVex.BusinessLogic.Queries.Contracts;
using PrivaVex.Dto;

namespace PrivaVex.BusinessLogic.Queries
{
    internal static class QueryDispatcher
    {
        private static readonly Dictionary<string, Func<ConnectionProperties, IParamQuery>> paramQueriesDictionary;

        static QueryDispatcher()
        {
            // Built once by reflection; two types with the same name make ToDictionary throw,
            // which fails the type initializer. Each type needs a public constructor taking
            // ConnectionProperties for Activator to call.
            paramQueriesDictionary = Assembly.GetExecutingAssembly().GetTypes()
                .Where(t => t.GetInterfaces().Any(i => i == typeof(IParamQuery)))
                .Where(t => !String.IsNullOrWhiteSpace(QueryAttribute.GetName(t)))
                .ToDictionary(t => QueryAttribute.GetName(t), t => new Func<ConnectionProperties, IParamQuery>(c => (IParamQuery) Activator.CreateInstance(t, c)));
        }


        public static async Task<IResult> Dispatch(ConnectionProperties connectionProperties, string query, string vmName, int timeout)
        {
            // Lookup is exact and case-sensitive, so the name must match the attribute's text.
            if (!paramQueriesDictionary.ContainsKey(query))
            {
                return new Result
                {
                    Success = false,
                    ErrorMessage = "Unknown query"
                };
            }

            try
            {
                using (CancellationTokenSource cts = new CancellationTokenSource())
                {
                    // The timeout is taken in seconds here, so 30 cancels the token after thirty
                    // seconds.
                    cts.CancelAfter(TimeSpan.FromSeconds(timeout));
                    return await paramQueriesDictionary[query](connectionProperties).Execute(vmName, cts.Token);
                }
            }
            catch (TaskCanceledException)
            {
                return new Result
                {
                    Success = false,
                    ErrorMessage = "Query timeouted"
                };
            }
            catch (Exception e)
            {
                // Other failures, such as a query constructor throwing through Activator, return
                // the full exception text including its stack trace.
                return new Result
                {
                    Success = false,
                    ErrorMessage = e.ToString()
                };
            }
        }

        
    }
}
