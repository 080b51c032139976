/*
 * Tags an EC2 instance so it advertises a store's gateway ports, and removes those tags again.
 * UpdateHostInfo writes a store-name tag and a metadata tag. The metadata tag holds the supported
 * metadata version followed by the five ports. RemoveHost first reads the instance and confirms it
 * carries the store-name tag for the named store, then deletes both tags. Both handlers check the
 * argument count, build a client from credentials and region with InitializeClient, and pass any
 * exception to ReportError, which prints it and picks the exit code.
 */
using Amazon;
using Amazon.EC2;
using Amazon.EC2.Model;
using sydavan_aws_adapter.Properties;
using System;
using System.Globalization;
using System.Linq;
using System.Net;

namespace sydavan_aws_adapter
{
    partial class EC2Adapter
    {
        /// <summary>
        /// A static constructor runs before any member of EC2Adapter is first used. The setting is
        /// therefore in place before the requests below are built, and their Resources.Add and
        /// Tags.Add calls rely on those lists existing.
        /// </summary>
        static EC2Adapter()
        {
            // The served AWSSDK 4 leaves request and response lists null unless asked; this code expects v3's lists.
            AWSConfigs.InitializeCollections = true;
        }

        /// <summary>
        /// Advertises a host's gateway ports for the store on its EC2 instance:
        /// update_hostinfo &lt;accessKey&gt; &lt;secretKey&gt; &lt;region|URL&gt; &lt;storeName&gt; &lt;instanceId&gt;
        /// &lt;secureMgtPort&gt; &lt;secureSvrPort&gt; &lt;mgtPort&gt; &lt;svrPort&gt; &lt;interconnectPort&gt;
        /// </summary>
        private static int UpdateHostInfo(string[] args)
        {
            // Eleven tokens: the command name at index 0 and the ten parameters from the summary.
            // args[1..3] are the credentials and region, args[4] the store, args[5] the instance
            // and args[6..10] the ports.
            if (args.Length != 11)
            {
                Console.Out.WriteLine(Resources.ERR_ARG_COUNT);
                return ReturnCodes.ArgumentError;
            }

            // The ports are kept in argument order: secure management, secure server, management,
            // server, interconnect.
            var ports = args.Skip(6).ToArray();
            foreach (var port in ports)
            {
                // NumberStyles.None accepts digits only, so "+80", " 80" and "8,080" fail, while
                // "0" and "70000" fail the range check.
                if (!int.TryParse(port, NumberStyles.None, CultureInfo.InvariantCulture, out int value) || value < 1 || value > 65535)
                {
                    Console.Out.WriteLine(Resources.ERR_INVALID_PORT, port);
                    return ReturnCodes.ArgumentError;
                }
            }

            try
            {
                var client = InitializeClient(args[1], args[2], args[3]);
                var request = new CreateTagsRequest();
                request.Resources.Add(args[5]);
                request.Tags.Add(new Tag(STORENAME_TAG_NAME, args[4]));
                // The tag value is the version followed by the port texts exactly as typed, not
                // the parsed numbers. For ports 723 724 720 721 722 it reads
                // "<version>,723,724,720,721,722", and "080" would stay "080".
                request.Tags.Add(new Tag(METADATA_TAG_NAME,
                    string.Join(",", new[] { GatewaySpec.SUPPORTED_METADATA_VERSION.ToString(CultureInfo.InvariantCulture) }.Concat(ports))));
                // In EC2, CreateTags overwrites the value of a tag key the instance already has,
                // so running this again replaces the old ports.
                client.CreateTags(request);
            }
            catch (Exception ex)
            {
                return ReportError(ex);
            }
            return ReturnCodes.Success;
        }

        /// <summary>
        /// Withdraws a host of the store: removes its store and gateway tags:
        /// remove_host &lt;accessKey&gt; &lt;secretKey&gt; &lt;region|URL&gt; &lt;storeName&gt; &lt;instanceId&gt;
        /// </summary>
        private static int RemoveHost(string[] args)
        {
            // Six tokens: the command, three credential and region values, the store name and the
            // instance ID.
            if (args.Length != 6)
            {
                Console.Out.WriteLine(Resources.ERR_ARG_COUNT);
                return ReturnCodes.ArgumentError;
            }

            string storeName = args[4];
            string instanceId = args[5];
            try
            {
                var client = InitializeClient(args[1], args[2], args[3]);
                var describe = new DescribeInstancesRequest();
                describe.InstanceIds.Add(instanceId);
                // An unknown instance ID makes EC2 raise an InvalidInstanceID error. ReportError
                // turns that into StoreDoesNotExistError, as this check does for a host of another
                // store.
                var instance = client.DescribeInstances(describe).Reservations.SelectMany(r => r.Instances).FirstOrDefault();
                if (instance == null || !instance.Tags.Any(t => t.Key == STORENAME_TAG_NAME && t.Value == storeName))
                {
                    Console.Out.WriteLine(Resources.ERR_HOST_NOT_IN_STORE, instanceId, storeName);
                    return ReturnCodes.StoreDoesNotExistError;
                }

                var request = new DeleteTagsRequest();
                request.Resources.Add(instanceId);
                // A tag given with its key alone deletes that key whatever its value.
                request.Tags.Add(new Tag { Key = STORENAME_TAG_NAME });
                request.Tags.Add(new Tag { Key = METADATA_TAG_NAME });
                client.DeleteTags(request);
            }
            catch (Exception ex)
            {
                return ReportError(ex);
            }
            return ReturnCodes.Success;
        }

        /// <summary>
        /// The message is printed for every error. The switch takes the first matching case, so the
        /// AWS auth codes are tested before the instance-ID prefix.
        /// </summary>
        private static int ReportError(Exception ex)
        {
            Console.Out.WriteLine(ex.Message);
            switch (ex)
            {
                case AmazonEC2Exception awsEx when awsEx.ErrorCode == "AuthFailure" || awsEx.ErrorCode == "SignatureDoesNotMatch":
                    return ReturnCodes.AuthorizationError;
                // The prefix covers EC2 codes such as InvalidInstanceID.NotFound and
                // InvalidInstanceID.Malformed.
                case AmazonEC2Exception awsEx when awsEx.ErrorCode != null && awsEx.ErrorCode.StartsWith("InvalidInstanceID", StringComparison.Ordinal):
                    return ReturnCodes.StoreDoesNotExistError;
                case WebException webEx when webEx.Status == WebExceptionStatus.Timeout:
                    return ReturnCodes.ServiceTimeoutError;
                case ArgumentNullException _:
                    return ReturnCodes.ArgumentError;
                default:
                    return ReturnCodes.ServiceError;
            }
        }
    }
}
