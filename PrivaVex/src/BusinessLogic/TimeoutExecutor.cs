using System;
using System.Threading.Tasks;

namespace PrivaVex.BusinessLogic
{
  internal static class TimeoutExecutor
  {
    /// <summary>
    /// Runs the payload and waits for its result no longer than the timeout (in seconds)
    /// </summary>
    public static T Execute<T>(Func<Task<T>> payload, int timeout)
    {
      var task = payload();

      try
      {
        if (task.Wait(TimeSpan.FromSeconds(timeout)) && task.IsCompleted)
        {
          return task.Result;
        }

        if (task.IsFaulted)
        {
          if (task.Exception != null) throw task.Exception.InnerExceptions[0];

          throw new InvalidOperationException("VMs enumeration failed due to unknown exception");
        }

        throw new TimeoutException("Operation was timeouted");
      }
      catch (AggregateException ex)
      {
        throw ex.InnerExceptions[0];
      }
    }
  }
}
