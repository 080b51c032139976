namespace Aldator.Aws
{
    using System;


    /// <summary>
    /// Provides a way to send AccessKey/SecretKey and RegionEndpoint details of an account which hosts one or multiple stores.
    /// </summary>
    public class AwsStoreUpdatedEventArgs : EventArgs
    {
        private readonly string accessKey;
        private readonly string secretKey;
        private readonly Amazon.RegionEndpoint regionEndpoint;
        private readonly StoreConfiguration storeConfiguration;

        /// <summary>
        /// Initializes a new instance of the <see cref="AwsStoreUpdatedEventArgs"/> class.
        /// </summary>
        /// <param name="config">Store configuration.</param>
        /// <param name="accessKey">A valid AccessKey.</param>
        /// <param name="secretKey">A valid SecretKey.</param>
        /// <param name="regionEndpoint">A valid RegionEndpoint.</param>
        public AwsStoreUpdatedEventArgs(StoreConfiguration config, string accessKey, string secretKey, Amazon.RegionEndpoint regionEndpoint)
        {
            storeConfiguration = config;
            this.accessKey = accessKey;
            this.secretKey = secretKey;
            this.regionEndpoint = regionEndpoint;
        }

        /// <summary>
        /// Gets an account with permissions to access the store.
        /// </summary>
        public string AccessKey { get { return accessKey; } }

        /// <summary>
        /// Gets a secret key for the access key.
        /// </summary>
        public string SecretKey { get { return secretKey; } }

        /// <summary>
        /// Gets a region where the store was deployed.
        /// </summary>
        public Amazon.RegionEndpoint RegionEndpoint { get { return regionEndpoint; } }

        /// <summary>
        /// Gets the store configuration for the store being updated.
        /// </summary>
        public StoreConfiguration StoreConfiguration { get { return storeConfiguration; } }
    }
}
