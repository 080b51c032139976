/*
 * Keeps one GcpConnection per connection name in a thread-safe dictionary, creating it the first
 * time a name is added and swapping in new properties when a later add with the same name carries
 * different ones. Lookups by host return null instead of throwing when nothing is registered under
 * that string, so callers must check the result.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using PrivaVex.BusinessLogic.Models;

namespace PrivaVex.BusinessLogic
{
  class ConnectionsContainer
  {
    public void AddConnection(ConnectionProperties conProps)
    {
      // Records are keyed by conProps.Name, while the lookups below use the host argument, so a
      // connection is only found when its name equals that host string.
      if (connectionsDictionary.TryGetValue(conProps.Name, out var conRec))
      {
        // The existing record is kept and only its properties are replaced, so its LastQueryTime
        // is not reset.
        if (!conProps.Equals(conRec.Connection.ConnectionProperties))
        {
          conRec.Connection.ConnectionProperties = conProps;
        }
      }
      else if (!connectionsDictionary.TryAdd(conProps.Name, new ConnectionRecord()
                                                            {
                                                              Connection    = new GcpConnection(conProps)
                                                              , LastQueryTime = DateTime.Now
                                                            }))
      {
        // Reached when another thread added the same name between the failed TryGetValue and this
        // TryAdd; the race is reported, not retried.
        throw new InvalidOperationException("Can not add connection to the pool.");
      }
    }

    internal GcpConnection GetConnection(string host)
    {
      connectionsDictionary.TryGetValue(host, out var conRec);

      return conRec?.Connection;
    }

    internal ConnectionRecord GetConnectionRecord(string host)
    {
      connectionsDictionary.TryGetValue(host, out var conRec);

      return conRec;
    }

    private ConcurrentDictionary<string, ConnectionRecord> connectionsDictionary =
      new ConcurrentDictionary<string, ConnectionRecord>();
  }
}
