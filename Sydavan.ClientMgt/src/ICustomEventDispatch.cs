/*
 * Contract for invoking a delegate with an argument array, plus an InvokeRequired flag for callers
 * to check.
 */
using System;

namespace Sydavan.ClientMgt
{

  public interface ICustomEventDispatch
  {
    object Invoke(Delegate method, object[] args);
    bool InvokeRequired { get; }
  }
}
