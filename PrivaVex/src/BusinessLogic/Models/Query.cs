/*
 * Describes one queued request: the host and VM to ask, the query name, a timeout, and an
 * identifier keying its result.
 */
namespace PrivaVex.BusinessLogic.Models
{
    internal class Query
    {
        public string Host { get; set; }
        public string VmName { get; set; }
        public string QueryString { get; set; }
        public string QueryId { get; set; }
        public int Timeout { get; set; }
    }
}
