/*
 * Turns one EC2 instance's metadata tag into a checked gateway description for ReadGateways. The
 * constructor finds the tag and splits its value on commas, then validates the version and item
 * count through CheckVersion. It then parses four ports and reads the instance's public and
 * private addresses, throwing AdapterException with ServiceError on any bad value. ToString writes
 * the result back as one comma-separated line whose field order differs from the tag's.
 */
#region Using Directives

using Amazon.EC2.Model;
using sydavan_aws_adapter.Properties;
using System;
using System.Globalization;
using System.Net;

#endregion Using Directives

namespace sydavan_aws_adapter
{
    internal class GatewaySpec
    {
        #region Private Data

        /// <summary>
        /// Ports must fall in 1..65535 inclusive, so 0 is rejected.
        /// </summary>
        private const int MAX_PORT = 65535;
        private const int MIN_PORT = 1;
        /// <summary>
        /// Only tag versions greater than this are refused, so 0 and 1 both pass.
        /// </summary>
        public const int SUPPORTED_METADATA_VERSION = 1;
        /// <summary>
        /// The count includes the version item, so a valid tag value has exactly six
        /// comma-separated items.
        /// </summary>
        public const int METADATA_ITEM_COUNT = 6;

        private int _secureMgtPort;
        private int _secureSvrPort;
        private int _mgtPort;
        private int _svrPort;
        private IPAddress _pubIp;
        private IPAddress _pvtIp;
        #endregion Private Data

        #region Public Data

        public GatewaySpec(Instance instance)
        {
            #region Validate Configuration

            string storedData = null;

            // Key matching ignores case, and if several tags match, the last one wins.
            foreach (Amazon.EC2.Model.Tag tag in instance.Tags)
            {
                if (tag.Key.Equals(EC2Adapter.METADATA_TAG_NAME, StringComparison.OrdinalIgnoreCase))
                {
                    storedData = tag.Value;
                }
            }

            if (storedData == null)
            {
                // ReadGateways treats this exception as meaning the instance is not a gateway and
                // skips it silently.
                throw new TagMissingException();
            }

            // For example, "1,8443,9443,8080,9080,x" splits into six items with the version at
            // index 0.
            string[] gatewayData = storedData.Split(',');

            // Runs before parsing so that indexes 1 through 4 are known to exist.
            CheckVersion(gatewayData, instance.InstanceId);

            try
            {
                // Parsing uses the invariant culture, and non-numeric, empty or overflowing items
                // all become the same invalid-metadata error.
                _secureMgtPort = int.Parse(gatewayData[1], CultureInfo.InvariantCulture);
                _secureSvrPort = int.Parse(gatewayData[2], CultureInfo.InvariantCulture);
                _mgtPort = int.Parse(gatewayData[3], CultureInfo.InvariantCulture);
                _svrPort = int.Parse(gatewayData[4], CultureInfo.InvariantCulture);
            }
            catch
            {
                throw new AdapterException(
                    string.Format(CultureInfo.InvariantCulture, Resources.ERR_INVALID_METADATA,
                    EC2Adapter.METADATA_TAG_NAME, instance.InstanceId),
                    ReturnCodes.ServiceError);
            }

            if (_secureMgtPort < MIN_PORT || _secureMgtPort > MAX_PORT ||
                _secureSvrPort < MIN_PORT || _secureSvrPort > MAX_PORT ||
                _mgtPort < MIN_PORT || _mgtPort > MAX_PORT ||
                _svrPort < MIN_PORT || _svrPort > MAX_PORT
                )
            {
                throw new AdapterException(
                    string.Format(CultureInfo.InvariantCulture, Resources.ERR_INVALID_METADATA,
                    EC2Adapter.METADATA_TAG_NAME, instance.InstanceId),
                    ReturnCodes.ServiceError);
            }

            try
            {
                // A missing address becomes IPAddress.Any, which ToString prints as 0.0.0.0.
                if (string.IsNullOrEmpty(instance.PublicIpAddress))
                {
                    _pubIp = IPAddress.Any;
                }
                else
                {
                    _pubIp = IPAddress.Parse(instance.PublicIpAddress);
                }
            }
            catch
            {
                throw new AdapterException(
                    string.Format(CultureInfo.InvariantCulture, Resources.ERR_INVALID_IP,
                        instance.InstanceId, "public", instance.PublicIpAddress),
                        ReturnCodes.ServiceError);
            }

            try
            {
                if (string.IsNullOrEmpty(instance.PrivateIpAddress))
                {
                    _pvtIp = IPAddress.Any;
                }
                else
                {
                    _pvtIp = IPAddress.Parse(instance.PrivateIpAddress);
                }
            }
            catch
            {
                throw new AdapterException(
                    string.Format(CultureInfo.InvariantCulture, Resources.ERR_INVALID_IP,
                    instance.InstanceId, "private", instance.PrivateIpAddress),
                    ReturnCodes.ServiceError);
            }

            #endregion Validate Configuration
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3},{4},{5}",
                _secureMgtPort, _pubIp, _secureSvrPort, _mgtPort, _pvtIp, _svrPort);
        }

        #endregion Public Data

        #region Private Methods

        private static void CheckVersion(string[] metadataItems, string instanceId)
        {
            if (metadataItems == null || instanceId == null)
            {
                throw new ArgumentNullException(metadataItems == null ? "metadataItems" : "instanceId");
            }

            // Validate the version
            if (metadataItems.Length == 0)
            {
                throw new AdapterException(
                    string.Format(CultureInfo.InvariantCulture,
                        Resources.ERR_INVALID_METADATA,
                        EC2Adapter.METADATA_TAG_NAME,
                        instanceId),
                    ReturnCodes.ServiceError);
            }

            int version;
            // A version that cannot be parsed as an integer is reported as invalid metadata rather
            // than unsupported.
            if (int.TryParse(metadataItems[0], out version))
            {
                // Make sure the agent supports the version of data the host is 
                // posting.
                if (version > SUPPORTED_METADATA_VERSION)
                {
                    throw new AdapterException(
                        string.Format(CultureInfo.InvariantCulture,
                            Resources.ERR_UNSUPPORTED_METADATA_VERSION,
                            EC2Adapter.METADATA_TAG_NAME,
                            instanceId),
                        ReturnCodes.ServiceError);
                }
            }
            else
            {
                throw new AdapterException(
                    string.Format(CultureInfo.InvariantCulture,
                        Resources.ERR_INVALID_METADATA,
                        EC2Adapter.METADATA_TAG_NAME,
                        instanceId),
                    ReturnCodes.ServiceError);
            }

            // Validate the data count
            if (metadataItems.Length != METADATA_ITEM_COUNT)
            {
                // The count is checked after the version, so a newer version with a different
                // layout gets the unsupported-version message instead.
                throw new AdapterException(
                    string.Format(CultureInfo.InvariantCulture,
                        Resources.ERR_INVALID_METADATA,
                        EC2Adapter.METADATA_TAG_NAME,
                        instanceId),
                    ReturnCodes.ServiceError);
            }
        }

        #endregion Private Methods
    }
}
