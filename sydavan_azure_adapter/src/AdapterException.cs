using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace sydavan_azure_adapter
{
    /// <summary>
    /// This exception exists for just one reason -- to allow us to catch expected (or
    /// perhaps unexpected) errors in our code without obfuscating the return codes from
    /// our program. We sometimes need to rethrow lower-level Exceptions and reflect
    /// a peculiar combination of low-level exception and intended description to our users.
    /// </summary>
    [Serializable()]
    public class AdapterException : Exception
    {
        /// <summary>
        /// Record the return code we'll produce for this error.
        /// </summary>
        public int ReturnCode
        {
            get;
            set;
        }

        #region Constructors
        /// <summary>
        /// Default constructor initializes the return code to ServiceError
        /// because virtually every error will have that value.
        /// </summary>
        public AdapterException()
        {
            ReturnCode = ReturnCodes.ServiceError;
        }

        /// <summary>
        /// Initializes the exception with a message.
        /// </summary>
        /// <param name="message">The string that will be used as the exception message</param>
        public AdapterException(string message)
            : base(message)
        {
            ReturnCode = ReturnCodes.ServiceError;
        }

        /// <summary>
        /// Initializes the exception with the inner exception that triggered this exception to be generated.
        /// </summary>
        /// <param name="message">The string that will be used as the exception message</param>
        /// <param name="inner">The inner exception.</param>
        public AdapterException(string message, Exception inner)
            : base(message, inner)
        {
            ReturnCode = ReturnCodes.ServiceError;
        }

        /// <summary>
        /// Initializes the exception with a message. Also allows
        /// setting the Adapter return code that is appropriate.
        /// </summary>
        /// <param name="message">The string that will be used as the exception message</param>
        /// <param name="returnCode">One of the values in the ReturnCodes enum class indicating the Adapter return code</param>
        public AdapterException(string message, int returnCode)
            : base(message)
        {
            ReturnCode = returnCode;
        }

        /// <summary>
        /// Initializes the exception with a message, the Adapter return code and the inner exception.
        /// </summary>
        /// <param name="message">The string that will be used as the exception message</param>
        /// <param name="returnCode">One of the values in the ReturnCodes enum class indicating the Adapter return code</param>
        /// <param name="inner">The inner exception.</param>
        public AdapterException(string message, int returnCode, Exception inner)
            : base(message, inner)
        {
            ReturnCode = returnCode;
        }

        /// <summary>
        /// Initializes the exception with the serialization information and the streaming context.
        /// </summary>
        /// <param name="info">The serialization information</param>
        /// <param name="context">The streaming context.</param>
        protected AdapterException(SerializationInfo info, StreamingContext context) :
            base(info, context)
        {
            if (info != null)
            {
                ReturnCode = info.GetInt32("ReturnCode");
            }
        }
        #endregion

        /// <summary>
        /// Serializes the exception
        /// </summary>
        /// <param name="info">The information used for serializing</param>
        /// <param name="context">The streaming context.</param>
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info != null)
            {
                info.AddValue("ReturnCode", ReturnCode);
            }
            base.GetObjectData(info, context);
        }
    }
}
