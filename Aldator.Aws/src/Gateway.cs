namespace Aldator.Aws
{
    /// <summary>
    /// Represents a gateway that host the Management REST API and associated ports.
    /// </summary>
    public class Gateway
    {
        /// <summary>
        /// Gets or sets the public IP address for the gateway.
        /// </summary>
        public string PublicIp { get; set; }

        /// <summary>
        /// Gets or sets the private IP address for the gateway.
        /// </summary>
        public string PrivateIp { get; set; }

        /// <summary>
        /// Gets or sets the HTTP management port for the REST gateway.
        /// </summary>
        public int ManagementPort { get; set; }
        
        /// <summary>
        /// Gets or sets the server (WebSocket) port for the REST gateway.
        /// </summary>
        public int ServerPort { get; set; }

        /// <summary>
        /// Gets or sets the interconnect port for the REST gateway.
        /// </summary>
        public int InterconnectPort { get; set; }

        /// <summary>
        /// Gets or sets the secure HTTPS management port for the REST gateway.
        /// </summary>
        public int SecureManagementPort { get; set; }

        /// <summary>
        /// Gets or sets the secure WebSocket server port for the REST gateway.
        /// </summary>
        public int SecureServerPort { get; set; }
    }
}
