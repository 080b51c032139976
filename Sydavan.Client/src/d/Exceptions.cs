/*
 * Defines the internal exception types of namespace d. They are a message exception, a module-load
 * exception, a subclass that carries a second nested exception beside its inner one, and an
 * OpenMP/appdomain exception with only a parameterless public constructor. All four are marked
 * serializable and keep a protected constructor that rebuilds them from SerializationInfo.
 */
using System;
using System.Runtime.Serialization;
using System.Security;

namespace d
{
    [Serializable]
    internal class OpenMPWithMultipleAppdomainsException : System.Exception
    {
        protected OpenMPWithMultipleAppdomainsException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
        public OpenMPWithMultipleAppdomainsException()
        {
        }
    }
    [Serializable]
    internal class ModuleLoadExceptionHandlerException : ModuleLoadException
    {
        /// <summary>
        /// ToString fills placeholders 0 to 3 with, in order, the runtime type, the message, the
        /// inner (primary) exception and the nested exception.
        /// </summary>
        private const string formatString = "\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n";

        private System.Exception private_NestedException;

        protected ModuleLoadExceptionHandlerException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // Reads the entry that GetObjectData writes. Both sides must use the same name and
            // type, or GetValue throws a SerializationException.
            NestedException = (System.Exception)info.GetValue("NestedException", typeof(System.Exception));
        }
        /// <summary>
        /// The nested exception is kept apart from innerException, so both the primary failure and
        /// a later one survive.
        /// </summary>
        public ModuleLoadExceptionHandlerException(string message, System.Exception innerException, System.Exception nestedException) : base(message, innerException)
        {
            NestedException = nestedException;
        }

        public System.Exception NestedException
        {
            get
            {
                return private_NestedException;
            }
            set
            {
                private_NestedException = value;
            }
        }

        public override string ToString()
        {
            // A null message, inner or nested exception becomes an empty string, so the framed
            // layout stays the same when parts are missing. GetType gives the runtime type, so a
            // subclass prints its own name.
            return string.Format(formatString, new object[] { base.GetType(), ((Message != null) ? Message : string.Empty), ((InnerException != null) ? InnerException.ToString() : string.Empty), ((NestedException != null) ? NestedException.ToString() : string.Empty) });
        }

        [SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The base call stores the standard fields, such as message and inner exception,
            // before the extra entry is added.
            base.GetObjectData(info, context);
            info.AddValue("NestedException", NestedException, typeof(System.Exception));
        }
    }
    /// <summary>
    /// This class is named Exception inside namespace d, so within d it hides System.Exception.
    /// That is why the other types here spell out System.Exception.
    /// </summary>
    [Serializable]
    internal class Exception : System.Exception
    {
        protected Exception(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public Exception(string message, System.Exception innerException) : base(message, innerException)
        {
        }
        public Exception(string message) : base(message)
        {
        }
    }
    [Serializable]
    internal class ModuleLoadException : System.Exception
    {
        public const string Nested = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";

        protected ModuleLoadException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public ModuleLoadException(string message, System.Exception innerException) : base(message, innerException)
        {
        }
        public ModuleLoadException(string message) : base(message)
        {
        }
    }
}
