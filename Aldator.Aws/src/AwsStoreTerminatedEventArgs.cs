namespace Aldator.Aws
{
    using System;

    /// <summary>
    /// Provides a way to send AccessKey/SecretKey and RegionEndpoint details of an account which hosts one or multiple stores.
    /// </summary>
    public class AwsStoreTerminatedEventArgs : EventArgs
    {
        private readonly string accessKey;
        private readonly string secretKey;
        private readonly Amazon.RegionEndpoint regionEndpoint;
        private readonly string storeName;

        /// <summary>
        /// Initializes a new instance of the <see cref="AwsStoreTerminatedEventArgs"/> class.
        /// </summary>
        /// <param name="storeName">Removed store.</param>
        /// <param name="accessKey">A valid AccessKey.</param>
        /// <param name="secretKey">A valid SecretKey.</param>
        /// <param name="regionEndpoint">A valid RegionEndpoint.</param>
        public AwsStoreTerminatedEventArgs(string storeName, string accessKey, string secretKey, Amazon.RegionEndpoint regionEndpoint)
        {
            this.storeName = storeName;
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
        /// Gets the name of the terminated store.
        /// </summary>
        public string StoreName { get { return storeName; } }
    }
}
