/*
 * Keeps one process-wide stack of EventHandler callbacks and runs them when the current AppDomain
 * unloads or the process exits. The static constructor creates the lock before the single
 * instance, and that instance's constructor subscribes SingletonDomainUnload to both events.
 * AddHandler pushes handlers under the lock. Enumerating a Stack yields the most recent item
 * first, so handlers run newest first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Security;
using System.Threading;

namespace d
{
    // Represents the class of objects that can uninitialize managed modules independent of
    //     the Appdomain
    internal class ModuleUninitializer : Stack
    {
        private static object @lock;

        internal static ModuleUninitializer _ModuleUninitializer;

        [SecuritySafeCritical]
        internal void AddHandler(EventHandler handler)
        {
            bool monitorTaken = false;
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                // With the ref overload, monitorTaken becomes true only once the lock is actually
                // held, so the finally block releases only a lock it obtained.
                Monitor.Enter(@lock, ref monitorTaken);
                // Prepares the handler ahead of time so it can run at unload without further
                // preparation.
                RuntimeHelpers.PrepareDelegate(handler);
                Push(handler);
            }
            finally
            {
                if (monitorTaken)
                {
                    Monitor.Exit(@lock);
                }
            }
        }

        [SecurityCritical]
        static ModuleUninitializer()
        {
            // The lock is created first because any later AddHandler or unload call locks on it.
            @lock = new object();
            _ModuleUninitializer = new ModuleUninitializer();
        }

        [SecuritySafeCritical]
        private ModuleUninitializer()
        {
            EventHandler handler = new EventHandler(SingletonDomainUnload);
            AppDomain.CurrentDomain.DomainUnload += handler;
            // Both events share one handler, and the stack is never popped. If both events fire,
            // every registered handler runs once per event.
            AppDomain.CurrentDomain.ProcessExit += handler;
        }

        [SecurityCritical]
        [PrePrepareMethod]
        private void SingletonDomainUnload(object source, EventArgs arguments)
        {
            bool monitorTaken = false;
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                Monitor.Enter(@lock, ref monitorTaken);
                foreach (EventHandler handler in this)
                {
                    handler(source, arguments);
                }
            }
            finally
            {
                if (monitorTaken)
                {
                    Monitor.Exit(@lock);
                }
            }
        }
    }
}
