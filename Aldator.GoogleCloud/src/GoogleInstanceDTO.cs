/*
 * Carries one host's names, ID, addresses, machine type, status, zone, network and version as
 * settable strings, with no checks or parsing.
 */
namespace Aldator.GoogleCloud
{
    /// <summary>
    /// A store host as the console shows it.
    /// </summary>
    public class GoogleInstanceDTO
    {
        public string StoreName { get; set; }
        public string Name { get; set; }
        public string Id { get; set; }
        public string PrivateIp { get; set; }
        public string PublicIp { get; set; }
        public string MachineType { get; set; }
        /// <summary>
        /// Status is plain text rather than an enum, so its values are compared as strings.
        /// </summary>
        public string Status { get; set; }
        public string Zone { get; set; }
        public string VpcName { get; set; }
        public string SydavanVersion { get; set; }
    }
}
