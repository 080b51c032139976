/*
 * Pairs a connection with the local time it last served a query; its hash code follows the
 * connection's.
 */
using System;

namespace PrivaVex.BusinessLogic.Models
{
    internal class ConnectionRecord
    {
        public GcpConnection Connection { get; set; }
        public DateTime? LastQueryTime { get; set; }

        public override int GetHashCode()
        {
            return Connection.GetHashCode();
        }
    }
}
