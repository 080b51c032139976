namespace Sydavan.Compat.WSAF
{
    /// <summary>
    ///  Class that represent a server host whose hostname and destination port can be specified.
    /// </summary>
    public class DataCacheServerEndpoint
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="hostName">Host name.</param>
        /// <param name="cachePort">Cache port.</param>
        public DataCacheServerEndpoint(string hostName, int cachePort)
        {
        }

        /// <summary>
        /// Cache port.
        /// </summary>
        public int CachePort
        {
            get; private set;
        }

        /// <summary>
        /// HostName.
        /// </summary>
        public string HostName
        {
             get; private set;
        }
    }
}
