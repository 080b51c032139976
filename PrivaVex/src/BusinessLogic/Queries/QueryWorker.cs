/*
 * Consumes queued queries in a background loop started by the constructor, resolves each host to a
 * connection record, runs the query on that connection and stores the outcome under the query's
 * identifier in a dictionary shared with the producer. Disposing cancels the loop and marks the
 * shared queue complete.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Nito.AsyncEx;
using PrivaVex.BusinessLogic.Models;
using PrivaVex.Dto;

namespace PrivaVex.BusinessLogic.Queries
{
    internal class QueryWorker : IDisposable
    {
        private readonly ConnectionsContainer _connections;
        private readonly AsyncProducerConsumerQueue<Query> _queriesQueue;
        private readonly ConcurrentDictionary<string, IResult> _results;

        public QueryWorker(ConnectionsContainer connections, AsyncProducerConsumerQueue<Query> queriesQueue, ConcurrentDictionary<string, IResult> results)
        {
            _queriesQueue = queriesQueue;
            _results = results;
            _connections = connections;
            // Field initializers run before this body, so _cts already exists when the loop
            // starts; the returned task is kept but not awaited.
            _task = DoWork(_cts.Token);
        }

        private readonly CancellationTokenSource _cts = new CancellationTokenSource();
        private readonly Task _task;


        private async Task DoWork(CancellationToken cancellationToken)
        {
            while (true)
            {
                // This wait sits outside the try, so cancelling the token ends the loop instead of
                // recording a result.
                Query query = await _queriesQueue.DequeueAsync(cancellationToken);
                try
                {
                    ConnectionRecord connectionRecord = _connections.GetConnectionRecord(query.Host);
                    if (connectionRecord != null)
                    {
                        // Local time of the attempt is recorded before the query runs, even if it
                        // then fails.
                        connectionRecord.LastQueryTime = DateTime.Now;
                        // A later query with the same identifier overwrites the earlier result.
                        _results[query.QueryId] = await connectionRecord.Connection.Query(query.QueryString, query.VmName, query.Timeout);
                    }
                    else
                    {
                        _results[query.QueryId] = new Result { Success = false, ErrorMessage = "No such host" };
                    }

                }
                catch (Exception e)
                {
                    // Any failure, including one from the connection lookup, is stored as the full
                    // exception text so a reader of the dictionary still finds a result.
                    _results[query.QueryId] = new Result { Success = false, ErrorMessage = e.ToString() };
                }
            }
        }
        
        void Stop()
        {
            // if we task running 
            if (_task != null)
            {
                // then cancel it
                _cts.Cancel();
            }
            // Completing the shared queue stops every producer adding to it, not just the ones
            // feeding this worker.
            _queriesQueue.CompleteAdding();
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
