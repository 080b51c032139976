using System;
using System.Threading;

namespace Sydavan.ClientMgt
{
  /// <summary>
  /// Variation of ManualResetEvent waitHandle used internally. 
  /// </summary>
  /// <remarks>
  /// Resources associated with the waitHandle are released when the waitHandle has been signaled and 
  /// all waiters have exited their wait.
  /// 
  /// NOTE: Set and Close may only be called once per waitHandle object.
  /// </remarks>
  internal class OneShotManualResetEvent : WaitHandle
  {
    public OneShotManualResetEvent(bool isInitiallySignaled)
    {
      if(isInitiallySignaled)
      {
        isSignaled = true;
        waiters = 0;
        mre = null;
      }
      else
      {
        isSignaled = false;
        waiters = 0;
        mre = new ManualResetEvent(false);
      }
    }

    /// <summary>
    /// Signal the event and release waiters.
    /// </summary>
    /// <returns>Always true</returns>
    /// <remarks>Event will be signaled by a call to this method.</remarks>
    public bool Set()
    {
      lock(this)
      {
        if(isSignaled)
        {
          return true;
        }
        isSignaled = true;
        if(waiters > 0)
        {
          mre.Set();
        }
        else
        {
          Close();
        }
        return true;
      }
    }

    /// <summary>
    /// Wait for the signal event.
    /// </summary>
    /// <returns>true when the event is signaled</returns>
    public override bool WaitOne()
    {
      if(!MustWait())
      {
        return true;
      }
      try
      {
        return mre.WaitOne();
      }
      finally
      {
        ReleaseWaiter();
      }
    }

    /// <summary>
    /// Wait for the signal event up to the specified timeout with exitContext set.
    /// </summary>
    /// <param name="millisecondsTimeout"></param>
    /// <param name="exitContext"></param>
    /// <returns>true if the event was signaled</returns>
    public override bool WaitOne(int millisecondsTimeout, bool exitContext)
    {
      if(!MustWait())
      {
        return true;
      }
      try
      {
        return mre.WaitOne(millisecondsTimeout, exitContext);
      }
      finally
      {
        ReleaseWaiter();
      }
    }

    /// <summary>
    /// Wait for the signal event within the specifed timeout.
    /// </summary>
    /// <param name="timeout"></param>
    /// <param name="exitContext"></param>
    /// <returns>true if the event was signaled</returns>
    public override bool WaitOne(System.TimeSpan timeout, bool exitContext)
    {
      if(!MustWait())
      {
        return true;
      }
      try
      {
        return mre.WaitOne(timeout, exitContext);
      }
      finally
      {
        ReleaseWaiter();
      }
    }

    /// <summary>
    /// Handle to the Windows kernel object that implements the waitHandle.
    /// </summary>
    /// <remarks>
    /// Returns InvalidHandle if the underlying event has been released.
    /// </remarks>
    [Obsolete]
    public override System.IntPtr Handle
    {
      get
      {
        lock(this)
        {
          if(mre != null)
          {
            return mre.Handle;
          }
          return InvalidHandle;
        }
      }
    }

    /// <summary>
    /// Wraps ManualResetEvent.Dispose
    /// </summary>
    /// <remarks>
    /// On explicit dispose, closes the underlying ManualResetEvent and marks the waitHandle signaled.
    /// </remarks>
    protected override void Dispose(bool isExplicitDispose)
    {
      if(isExplicitDispose)
      {
        lock(this)
        {
          if(mre != null)
          {
            mre.Close();
          }
          mre = null;
          isSignaled = true;
        }
      }
      base.Dispose(isExplicitDispose);
    }

    /// <summary>
    /// Return true if the caller should wait on the event. False if the event is already signaled.
    /// </summary>
    /// <returns></returns>
    /// <remarks>
    /// If the event is already signaled, a call to Set has already been made.
    /// If not signaled, register the waiter in the field 'waiters', and return true.
    /// </remarks>
    private bool MustWait()
    {
      lock(this)
      {
        if(isSignaled)
        {
          return false;
        }
        else
        {
          waiters++;
        }
      }
      return true;
    }

    /// <summary>
    /// Waiter has exited. 
    /// </summary>
    /// <remarks>
    /// If waiters == 0 and signaled, then release resources.
    /// </remarks>
    private void ReleaseWaiter()
    {
      lock(this)
      {
        if(--waiters == 0 && isSignaled)
        {
          Close();
        }
      }
    }

    /// <summary>
    /// The underlying ManualResetEvent used by OneShotManualReset.
    /// </summary>
    private ManualResetEvent mre;

    /// <summary>
    /// True if the waitHandle is signaled.
    /// </summary>
    private bool isSignaled;

    /// <summary>
    /// Count of the number of objects waiting on the waitHandle.
    /// </summary>
    private int waiters;
  }
}
