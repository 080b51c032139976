using System;
using System.Runtime.Serialization;

namespace sydavan_aws_adapter
{
    /// <summary>
    /// An error of the adapter, with the return code the adapter exits with.
    /// </summary>
    [Serializable()]
    public class AdapterException : Exception
    {
        public int ReturnCode { get; set; }

        public AdapterException()
        {
            ReturnCode = ReturnCodes.ServiceError;
        }

        public AdapterException(string message, int returnCode)
            : base(message)
        {
            ReturnCode = returnCode;
        }

        protected AdapterException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            ReturnCode = info.GetInt32("ReturnCode");
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("ReturnCode", ReturnCode);
            base.GetObjectData(info, context);
        }
    }

    /// <summary>
    /// The instance carries no geo distribution metadata tag.
    /// </summary>
    [Serializable()]
    public class TagMissingException : AdapterException
    {
        public TagMissingException()
        {
        }

        protected TagMissingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
