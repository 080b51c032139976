using System;
using Aldator.Client;

namespace Aldator.Modules.Hosting
{
    /// <summary>
    /// Enum describing message type.
    /// </summary>
    internal enum MessageType : Int16
    {
        /// <summary>
        /// Unknown message type.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// X message type.
        /// </summary>
        Message
    }
}
