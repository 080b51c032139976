/*
 * Front end that ties together the connection container, a queue of pending queries and a
 * dictionary of results keyed by query ID. Enumeration calls run synchronously on the caller's
 * thread against the connection registered under the host and throw when none exists. Query only
 * enqueues a request. The same container, queue and dictionary are handed to the QueryWorker built
 * in the constructor, and callers poll IsQueryCompleted and then read the result by ID.
 */
using System;
using Nito.AsyncEx;
using System.Collections.Concurrent;
using PrivaVex.BusinessLogic;
using PrivaVex.BusinessLogic.Models;
using PrivaVex.BusinessLogic.Queries;
using PrivaVex.Dto;

namespace PrivaVex.BusinessLogic
{

  internal class GcpWorker:IDisposable
  {
    /// <summary>
    /// The shared fields are set by their initializers, which run before this constructor body, so
    /// QueryWorker receives live instances.
    /// </summary>
    public GcpWorker() => _queryWorker = new QueryWorker(_connections, _queriesQueue, _results);

    public void Dispose() => _queryWorker.Dispose();

    internal void AddConnection(ConnectionProperties conProps) => _connections.AddConnection(conProps);

    internal Array EnumVMs(string host, int timeout)
    {
      var connection = _connections.GetConnection(host);

      // Enumeration needs AddConnection to have been called earlier with a name equal to this
      // host.
      if (connection == null) throw new InvalidOperationException($"No connection for {host} found");

      return connection.EnumVMs(timeout);
    }

    internal Array EnumRegions(string host, int timeout)
    {
      var connection = _connections.GetConnection(host);

      if (connection == null) throw new InvalidOperationException($"No connection for {host} found");

      return connection.EnumRegions(timeout);
    }

    internal Array EnumZones(string host, int timeout)
    {
      var connection = _connections.GetConnection(host);

      if (connection == null) throw new InvalidOperationException($"No connection for {host} found");

      return connection.EnumZones(timeout);
    }

    public void Query(string  host
                      , string  instance
                      , string  query
                      , string  queryId
                      ,int      timeout)
    {
      // Returns at once; no check is made that the host has a connection or that the query ID is
      // unused.
      _queriesQueue.Enqueue(new Query()
                            {
                              Host        = host
                              , VmName      = instance
                              , QueryString = query
                              , QueryId     = queryId
                              , Timeout     = timeout
                            });
    }

    public int GetResultsCount() => _results.Count;

    /// <summary>
    /// Reading a result leaves it in the dictionary, so entries and GetResultsCount keep growing
    /// until ClearResults is called.
    /// </summary>
    public object GetResult(string queryId)
    {
      if (_results.TryGetValue(queryId,out var result))
      {
        return result;
      }

      // Thrown both for a query that is still pending and for an ID that was never queued.
      throw new InvalidOperationException("Query result with this ID was not found in the results queue.");
    }

    public void ClearResults() => _results.Clear();

    private readonly QueryWorker _queryWorker;

    private readonly ConnectionsContainer _connections = new ConnectionsContainer();

    private readonly AsyncProducerConsumerQueue<Query> _queriesQueue =
      new AsyncProducerConsumerQueue<Query>();

    private readonly ConcurrentDictionary<string, IResult> _results = new ConcurrentDictionary<string, IResult>();

    /// <summary>Returns 'true' if query was successfully completed and result generated)</summary>
    public bool IsQueryCompleted(string queryId) => _results.ContainsKey(queryId);
  }
}
