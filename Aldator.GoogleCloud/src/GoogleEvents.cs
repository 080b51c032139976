using System;

namespace Aldator.GoogleCloud
{
    public class GooglePermissionException : Exception
    {
        public GooglePermissionException(string message) : base(message)
        {
        }
    }

    public class GoogleStoreCreatedEventArgs : EventArgs
    {
        public GoogleStoreCreatedEventArgs(string storeName, string encodedCredsString, string zone)
        {
            StoreName = storeName;
            EncodedCredsString = encodedCredsString;
            Zone = zone;
        }

        public string StoreName { get; }

        /// <summary>Base64 JSON of the service-account credentials, as the GCP host adapter takes them.</summary>
        public string EncodedCredsString { get; }

        public string Zone { get; }
    }

    public class GoogleStoreUpdatedEventArgs : EventArgs
    {
        public GoogleStoreUpdatedEventArgs(string storeName)
        {
            StoreName = storeName;
        }

        public string StoreName { get; }
    }

    public class GoogleStoreTerminatedEventArgs : EventArgs
    {
        public GoogleStoreTerminatedEventArgs(string storeName)
        {
            StoreName = storeName;
        }

        public string StoreName { get; }
    }

    /// <summary>The kind of a deployment property's value; read by name from the configuration properties file.</summary>
    public enum PropertyType
    {
        String,
        Number,
        Boolean,
        MultipleChoiceString,
    }

    /// <summary>The kind of deployment; names the configuration properties file (ConfigProperties-{type}.json).</summary>
    public enum ConfigurationType
    {
        AldatorGroup,
    }
}
