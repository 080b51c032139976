using System;
using System.Threading;

namespace Sydavan.ClientMgt
{
    /// <summary>
    /// An implementation of IAsyncResult
    /// </summary>
    internal class MgtiAsyncResult : IAsyncResult
    {
        /// <summary>
        /// Constructs a MgtiAsyncResult
        /// </summary>
        /// <param name="asyncState">Object defining state to be associated with the async result</param>
        public MgtiAsyncResult(object asyncState)
        {
            _asyncState = asyncState;
            _completedSynchronously = false;
            _isCompleted = false;
            _waitHandle = null;
            _exception = null;
            _result = null;
        }

        /// <summary>
        /// An object that was provided in a call to BeginXXX
        /// </summary>
        public object AsyncState { get { return _asyncState; } }

        /// <summary>
        /// A WaitHandle that can be used to wait for an asynchronous operation to complete.
        /// </summary>
        public WaitHandle AsyncWaitHandle 
        {
            get 
            {
                if (_waitHandle == null)
                {
                    lock (this) 
                    {
                        if (_waitHandle == null)
                            _waitHandle = new OneShotManualResetEvent(_isCompleted);
                    }
                }
                return _waitHandle;
            }
        }

        /// <summary>
        /// Indicates whether the asynchronous operation completed synchronously.
        /// </summary>
        public bool CompletedSynchronously { get { return _completedSynchronously; } }

        /// <summary>
        /// Indicates whether the asynchronous operation has completed with or 
        /// without an exception.
        /// </summary>
        public bool IsCompleted { get { return _isCompleted; } }

        /// <summary>
        /// An exception that occurred during an BeginXXX operation (including any faults) 
        /// or null if there was no exception.
        /// </summary>
        public Exception Exception 
        { 
            get { return _exception; } 
            set { _exception = value; }
        }

        /// <summary>
        /// A return value from an asynchronous operation.
        /// </summary>
        public object Result 
        { 
            get { return _result; } 
            set { _result = value; }
        }

        /// <summary>
        /// Mark the operation as complete and signal waiting threads (if necessary)
        /// </summary>
        public void SetComplete()
        {
            lock (this) 
            {
                _isCompleted = true;
                if (_waitHandle != null) 
                    _waitHandle.Set();
            }
        }

        /// <summary>User-provided state object</summary>
        private object _asyncState;

        /// <summary>Wait handle, created on demand</summary>
        private OneShotManualResetEvent _waitHandle;

        /// <summary>True if the operation completed synchronously</summary>
        private bool _completedSynchronously;

        /// <summary>True if the operation has completed</summary>
        private bool _isCompleted;

        /// <summary>Exception raised by the operation, if any</summary>
        private Exception _exception;

        /// <summary>Result of the operation</summary>
        private object _result;
    }
}
