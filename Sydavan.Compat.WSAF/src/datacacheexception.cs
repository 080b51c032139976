using System;
using System.Security.Permissions;
using System.Text;
using System.Runtime.Serialization;
using System.Globalization;

namespace Sydavan.Compat.WSAF
{
    /// <summary>
    /// Distributed cache client exception type.
    /// </summary>
    [Serializable]
    public class DataCacheException : Exception, ISerializable
    {
        #region Variables

        private readonly int _errorCode = -1;

        #endregion Variables

        #region Interface

        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public DataCacheException() : base() { }

        /// <summary>
        /// Constructor which takes a message for the exception.
        /// </summary>
        /// <param name="message">Error message</param>
        public DataCacheException(string message) : base(message) { }
        /// <summary>
        ///  Constructor which takes a message and an inner exception.
        /// </summary>
        /// <param name="message">Error message</param>
        /// <param name="innerException">Inner exception.</param>
        public DataCacheException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        ///  Sets the source, error code and message of the exception.
        /// </summary>
        /// <param name="source">String that specified the source of the exception.</param>
        /// <param name="errorCode">NameCache error code indicating the type of error that occured.</param>
        /// <param name="message">A message describing exception condition.</param>
        internal DataCacheException(String source, int errorCode, String message) : this(source, errorCode, message, false) { }

        /// <summary>
        /// Sets the source, error code and message of the exception.
        /// Will also log the error with the client logger.
        /// </summary>
        /// <param name="source">String that specified the source of the exception.</param>
        /// <param name="errorCode">NameCache error code indicating the type of error that occured.</param>
        /// <param name="message">A message describing exception condition.</param>
        /// <param name="logFlag">Boolean value indicating whether the exception should be logged.</param>
        internal DataCacheException(String source, int errorCode, String message, bool logFlag) : this(source, errorCode, message, null, logFlag) { }
        /// <summary>
        /// Sets the source, error code, message and internal exception of the exception.
        /// </summary>
        /// <param name="source">String that specified the source of the exception.</param>
        /// <param name="errorCode">NameCache error code indicating the type of error that occured.</param>
        /// <param name="message">A message describing exception condition.</param>
        /// <param name="innerException">Inner exception.</param>
        internal DataCacheException(String source, int errorCode, String message, Exception innerException) : this(source, errorCode, message, innerException, false) { }

        /// <summary>
        /// Sets the source, error code, message and internal exception of the exception.
        /// Will also log the error with the client logger.
        /// </summary>
        /// <param name="source">String that specified the source of the exception.</param>
        /// <param name="errorCode">NameCache error code indicating the type of error that occured.</param>
        /// <param name="message">A message describing exception condition.</param>
        /// <param name="innerException">Inner exception.</param>
        /// <param name="logFlag">Boolean value indicating whether the exception should be logged.</param>
        internal DataCacheException(String source, int errorCode, String message, Exception innerException, bool logFlag)
            : base(message, innerException)
        {
            _errorCode = errorCode;
            if (logFlag)
                LogException(FormatLogMsg(source, errorCode, message, innerException));
        }

        #endregion Constructors

        /// <summary>
        /// Serialization 
        /// </summary>
        /// <param name="info">Serialize using this.</param>
        /// <param name="context">Serialization context.</param>
        protected DataCacheException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            _errorCode = info.GetInt32("ErrorCode");
        }

        /// <summary>
        /// Error code indicating the type of error that occured.
        /// </summary>
        public int ErrorCode
        {
            get { return _errorCode; }
        }

        /// <summary>
        /// String message describing exception condition.
        /// </summary>
        public override string Message
        {
            get
            {
                StringBuilder sb = new StringBuilder();

                sb.Append(String.Format("Error code: {0}, ", _errorCode));
                sb.Append(String.Format("Message: {0}. Please look at the inner exception for more details.", base.Message));

                return sb.ToString();
            }
        }

        /// <summary>
        /// GetObjectData
        /// </summary>
        /// <param name="info">Serialize using this.</param>
        /// <param name="context">Serialization context.</param>
        [SecurityPermissionAttribute(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        void System.Runtime.Serialization.ISerializable.GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            if (info == null) { throw new System.ArgumentNullException("info"); }
            GetObjectData(info, context);
        }

        /// <summary>
        /// GetObjectData
        /// </summary>
        /// <param name="info">Serialize using this.</param>
        /// <param name="context">Serialization context.</param>
        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        protected virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("ErrorCode", _errorCode);
        }

        #endregion Interface

        #region Internal

        #region log

        private static String FormatLogMsg(String source, int errorCode, String message, Exception innerException)
        {
            StringBuilder logExceptionMsg = new StringBuilder();
            String errorStack = null;

            if (innerException != null)
            {
                errorStack = GetErrorStack(innerException);
            }

            logExceptionMsg.Append("ErrorCode: ");
            logExceptionMsg.Append(errorCode);
            logExceptionMsg.Append(", Message: ");
            logExceptionMsg.Append(message);

            logExceptionMsg.Append(", Timestamp: ");
            logExceptionMsg.Append(DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture)).Append("\n");
            logExceptionMsg.Append(errorStack).Append("\n");

            return logExceptionMsg.ToString();
        }

        private String GetAdditionalInformationString()
        {
            StringBuilder str = new StringBuilder();
            foreach (object key in Data.Keys)
            {
                if (Data[key] == null)
                    str.Append(key);
                else
                    str.AppendFormat(CultureInfo.CurrentUICulture, "{0}, {1}", key, Data[key]);
            }
            return str.ToString();
        }

        private static string GetErrorStack(Exception innerException)
        {
            StringBuilder errorStack = new StringBuilder();
            Exception tempException = innerException;

            int innerExceptionCount = 1;
            errorStack.Append("Error Stack: \n");
            while (tempException != null)
            {
                errorStack.Append("\t(");
                errorStack.Append(innerExceptionCount);
                errorStack.Append(")");
                errorStack.Append(tempException.Message);
                errorStack.Append("\n");

                tempException = tempException.InnerException;
                innerExceptionCount++;
            }

            errorStack.Append("Stack Trace: \n");
            errorStack.Append(innerException.StackTrace);

            return errorStack.ToString();
        }

        internal void Log(String source)
        {
            if (StackTrace != null)
            {
                StringBuilder logExceptionMsg = new StringBuilder();
                logExceptionMsg.Append(FormatLogMsg(source, _errorCode, Message, InnerException));
                logExceptionMsg.Append("DataCacheException\n");
                logExceptionMsg.Append(StackTrace);
                logExceptionMsg.Append("\n");
                LogException(logExceptionMsg.ToString());
            }
        }

        private static void LogException(String errorLogMsg)
        {
            Logger.LogError(errorLogMsg);
        }

        #endregion

        #endregion Internal
    }
}
