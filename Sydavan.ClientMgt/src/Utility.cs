using System;
using System.Collections;              // for 'Queue'
using System.Diagnostics;              // for [Conditional] misc. diagnostic attributes
using System.Net;                      // for IPAddress
using System.Threading;

using Sydavan.ClientMgt.PInvoke;

namespace Sydavan.ClientMgt {
    /// <summary>
    /// Some utility functions that are shared by multiple types in different source files.
    /// </summary>
    internal class Utility {
        private static WaitCallback queuedWorkCallback = new WaitCallback (ExecQueuedWork);
        private static Queue workQueue = new Queue(10);
        private static bool   workerActive = false;

        /// <summary>
        /// Executes queued, fire-and-forget work items.
        /// </summary>
        // executed by thread pool thread
        private static void ExecQueuedWork(object ignored) {
            for (FireAndForgetWorkItem workItem = GetNextWorkItem();
                 workItem != null;
                 workItem = GetNextWorkItem())
                workItem.DoWork();
        }   // end of ExecQueuedWork

        /// <summary>
        /// Gets the next queued, fire-and-forget work item to execute, thread-safely.
        /// </summary>
        private static FireAndForgetWorkItem GetNextWorkItem() {
            lock (workQueue.SyncRoot) {
                if (workQueue.Count > 0)
                    return (FireAndForgetWorkItem) workQueue.Dequeue();
                else {
                    workerActive = false;
                    return null;
                }   // end else queue is empty
            }   // end of lock
        }   // end GetNextWorkItem

        // Fires an event, calling back the handler on a thread-pool thread.
        internal static void FireEvent(MulticastDelegate eventToFire, object arg) {
            if (eventToFire == null)    // implies no handlers
                return;
            FireEvent (eventToFire.GetInvocationList(), arg);
        }   // end of FireEvent

        /// <summary>
        /// Implements the way we invoke clients' event handlers in a way that maintains the thread context 
        /// required by ICustomEventDispatch objects, and creates new threads for ordinary objects.
        /// </summary>
        /// <param name="invocationList">The invocation list that obtains the handler methods and targets.</param>
        /// <param name="arg">The argument to pass to the event handlers.</param>
        /// 
        internal static void FireEvent(Delegate[] invocationList, object arg) {
            object[] args = new object[]{arg};

            FireEvent(invocationList, args);
        }   // end of FireEvent

        /// <summary>
        /// Implements the way we invoke clients' event handlers in a way that maintains the thread context 
        /// required by ICustomEventDispatch objects, and executes calls to normal objects on a thread-pool
        /// thread.
        /// </summary>
        /// <param name="invocationList">The invocation list that obtains the handler methods and targets.</param>
        /// <param name="args">The arguments to pass to the event handlers.</param>
        internal static void FireEvent(Delegate[] invocationList, object[] args) {
            if (invocationList == null)
                return;

            bool createWorker = false;                 // true if we queued a event to fire, and the worker isn't active

            for (int ix=0; ix < invocationList.Length; ix++) {
                Delegate d      = invocationList[ix];
                object   target = d.Target;
                if (target != null) {
                    Type     type = d.Method.DeclaringType;
                    if (typeof(ICustomEventDispatch).IsAssignableFrom(type)) {
                        ICustomEventDispatch ced = (ICustomEventDispatch) target;
                        if (!ced.InvokeRequired) {
                            try {
                                d.DynamicInvoke (args);
                            } catch (Exception)
                            {
                            }
                            continue;
                        } // end if we didn't have to invoke the handler
                    } // end if an event dispatcher
                }   // end if non-static Event
                lock (workQueue.SyncRoot) { // where normal GUI handlers come in if we can't deliver them properly
                    try {
                        createWorker = createWorker || !workerActive;
                        workerActive = true;
                        workQueue.Enqueue(new FireAndForgetWorkItem(d, args));
                    } catch (Exception)
                    {
                    }
                }   // end of lock
            }   // end for each handler
            if (createWorker)
                ThreadPool.QueueUserWorkItem(queuedWorkCallback);
        }   // end of FireEvent

        // Encapsulates a method to call after the current notice returns.
        private class FireAndForgetWorkItem
        {
            private Delegate eventToFire;
            private object[] args;

            public FireAndForgetWorkItem(Delegate eventToFire, object[] args) {
                this.eventToFire = eventToFire;
                this.args        = args;
            }   // end of constructor

            public void DoWork() {
                try {   // necessary to avoid application exit if the handler raises an async exception
                    object target = eventToFire.Target;
                    if (target == null)     // static method -- target is null
                        eventToFire.DynamicInvoke(args);
                    else {                  // instance method
                        Type type = eventToFire.Method.DeclaringType;
                        if (typeof(ICustomEventDispatch).IsAssignableFrom(type))
                            ((ICustomEventDispatch) target).Invoke(eventToFire, args);
                        else                // normal event dispatch
                            eventToFire.DynamicInvoke(args);
                    }   // end else instance method -- target exists
                } catch (ObjectDisposedException) {
                } catch (ThreadAbortException) {
                } catch (Exception)
                {
                }
            }   // end of FireAndForgetWorkItem.DoWork
        }   // end of FireAndForgetWorkItem

        #region temporary diagnostic tracing

        [Conditional("DEBUG")]
        internal static void DbgTrace (string msg) {
        }   // end of DbgTrace

        [Conditional("DEBUG")]
        internal static void DbgTrace (string format, object param1) {
        }   // end of DbgTrace

        [Conditional("DEBUG")]
        internal static void DbgTrace (string format, object param1, object param2) {
        }   // end of DbgTrace

        [Conditional("DEBUG")]
        internal static void DbgTrace (string format, object param1, object param2, object param3) {
        }   // end of DbgTrace

        #endregion temporary diagnostic tracing

        // files with a using Sydavan.ClientObject will assume Utility is
        // StringObject.Utility, so these are in this top-level class...

        internal static IPAddress IPAddressFromUInt (UInt32 ipAddr) {
            return new IPAddress (IPAddress.HostToNetworkOrder((int)ipAddr) & 0xFFFFFFFF);
        }   // end of IPAddressFromUInt

        internal static UInt32 IPAddressToUInt(IPAddress ipAddress) {
            if (ipAddress == null)
                throw new ArgumentNullException ("ipAddress");
            
            int ip = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(ipAddress.GetAddressBytes(), 0));
            if (ip == 0)
               throw new ArgumentException ("all-zero IP Address not allowed", "ipAddress");
            return (UInt32) ip;
        }   // end of IPAddressToUInt

    }   // end of Utility class
}       // end of namespace
