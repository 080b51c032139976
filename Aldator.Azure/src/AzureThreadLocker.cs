/*
 * Serializes work through a named Mutex that other processes opening the same name share.
 * Ownership belongs to a thread, so Unlock must run on the thread whose Lock succeeded, or
 * ReleaseMutex throws.
 */
using System.Threading;

namespace Aldator.Azure;

public static class AzureThreadLocker
{
    #region Fields

    private static Mutex _mutex;

    #endregion


    #region Methods

    public static bool Lock()
    {
        if (_mutex == null)
        {
            _mutex = new Mutex(false, "AzureThreadLock");
        }
        return _mutex.WaitOne();
    }


    public static void Unlock()
    {
        if (_mutex == null)
        {
            _mutex = new Mutex(false, "AzureThreadLock");
        }
        _mutex.ReleaseMutex();
    }

    #endregion
}
