// Stand-in for the grid's older managed client (Sydavan.Client): the exceptions that carry the
// store's status codes.
using System;
using System.Runtime.Serialization;

namespace Sydavan.Client
{
    [Serializable]
    public class StateServerException : Exception
    {
        private readonly StateServerResult _status;

        public StateServerException(string source, int statusCode, Exception innerException, string message)
            : base(message ?? ("The store returned status " + statusCode + "."), innerException)
        {
            _status = (StateServerResult)statusCode;
            if (source != null) Source = source;
        }

        protected StateServerException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            _status = (StateServerResult)info.GetInt32("StatusCode");
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("StatusCode", (int)_status);
        }

        public StateServerResult StatusCode { get { return _status; } }

        /// <summary>Turns a store status into the matching exception type.</summary>
        internal static StateServerException For(StateServerResult status, string message)
        {
            switch (status)
            {
                case StateServerResult.ObjectNotFound: return new ObjectNotFoundException(message);
                case StateServerResult.ObjectLocked: return new ObjectLockedException(message);
                case StateServerResult.NotLicensed: return new NotLicensedException(message);
                case StateServerResult.VersionMismatch: return new OptimisticLockException(message);
                case StateServerResult.TemporaryFailure: return new TimeoutException(message);
                case StateServerResult.CantConnect: return new LocalServiceUnavailableException(message, null);
                default: return new StateServerException(null, (int)status, null, message);
            }
        }
    }

    [Serializable]
    public class ObjectNotFoundException : StateServerException
    {
        public ObjectNotFoundException(string message) : base(null, (int)StateServerResult.ObjectNotFound, null, message) { }
        protected ObjectNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class ObjectLockedException : StateServerException
    {
        public ObjectLockedException(string message) : base(null, (int)StateServerResult.ObjectLocked, null, message) { }
        protected ObjectLockedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class NotLicensedException : StateServerException
    {
        public NotLicensedException(string message) : base(null, (int)StateServerResult.NotLicensed, null, message) { }
        protected NotLicensedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class OptimisticLockException : StateServerException
    {
        public OptimisticLockException(string message) : base(null, (int)StateServerResult.VersionMismatch, null, message) { }
        protected OptimisticLockException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class TimeoutException : StateServerException
    {
        public TimeoutException(string message) : base(null, (int)StateServerResult.TemporaryFailure, null, message) { }
        protected TimeoutException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class LocalServiceUnavailableException : StateServerException
    {
        public LocalServiceUnavailableException(string message, Exception inner) : base(null, (int)StateServerResult.CantConnect, inner, message) { }
        protected LocalServiceUnavailableException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
