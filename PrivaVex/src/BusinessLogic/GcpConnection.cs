/*
 * Holds one set of connection properties and runs region, zone and VM enumeration and queries
 * against them. Each enumeration builds a fresh enumerator and hands its work to TimeoutExecutor,
 * which blocks the caller for up to the timeout in seconds and rethrows the first inner exception.
 * Queries are passed on to QueryDispatcher and returned as a task.
 */
using System;
using System.Threading.Tasks;
using PrivaVex.Contracts;
using PrivaVex.BusinessLogic.Enumerators;
using PrivaVex.BusinessLogic.Queries;

namespace PrivaVex.BusinessLogic
{
  internal class GcpConnection
  {
    public GcpConnection(ConnectionProperties conProps) => ConnectionProperties = conProps;

    public override int GetHashCode() => ConnectionProperties.GetHashCode();

    private Array Enumerate<T>(int timeout, Func<T> creator) where T : IResourceEnumerator
    {
      // The creator runs before TimeoutExecutor starts waiting, so the time spent building the
      // enumerator is not counted against the timeout.
      var enumerator = creator();

      return TimeoutExecutor.Execute(() => enumerator.Enumerate(timeout), timeout);
    }

    internal Array EnumRegions(int timeout)
      => Enumerate(timeout, () => new RegionsEnumerator(ConnectionProperties));

    internal Array EnumZones(int timeout) => Enumerate(timeout, () => new ZonesEnumerator(ConnectionProperties));

    internal Array EnumVMs(int timeout) => Enumerate(timeout, () => new VmEnumerator(ConnectionProperties));

    public ConnectionProperties ConnectionProperties { get; internal set; }

    public DateTime LastQueryTime { get; set; }

    /// <summary>
    /// Returns the dispatcher's task without awaiting it, and the timeout is only passed along, not
    /// enforced here.
    /// </summary>
    public Task<IResult> Query(string     queryString
                               , string   vmName
                               , int      timeout) => 
      QueryDispatcher.Dispatch(ConnectionProperties
                               , queryString
                               , vmName, timeout);
  }
}
