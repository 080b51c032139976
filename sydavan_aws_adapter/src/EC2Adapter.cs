/*
 * Runs as a command-line program that chooses an operation from its first argument and reports
 * through text on standard output plus an integer exit code taken from ReturnCodes. For
 * read_gateways it builds an EC2 client from the given credentials and region, then lists the
 * running instances whose store-name tag equals the requested store. Each instance's metadata tag
 * becomes one line of gateway configuration through GatewaySpec. Network, service, authorization
 * and metadata failures each map to their own exit code, and every run ends with a blank output
 * line.
 */
#region Using Directives

using Amazon.EC2;
using Amazon.EC2.Model;
using sydavan_aws_adapter.Properties;
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

#endregion Using Directives

namespace sydavan_aws_adapter
{
    #region Return Codes

    // So not to conflict with the SYDAVAN lib.
    public static class ReturnCodes
    {
        /// <summary>
        /// These values are the process exit codes returned by Main, and
        /// AdapterException.ReturnCode carries one of them; ReadGateways can produce each of the
        /// six.
        /// </summary>
        public const int Success = 0;
        public const int ServiceError = 1;
        public const int ArgumentError = 2;
        public const int AuthorizationError = 3;
        public const int ServiceTimeoutError = 4;
        public const int StoreDoesNotExistError = 5;
    }

    #endregion Return Codes

    partial class EC2Adapter
    {
        #region Public Data

        /// <summary>
        /// EC2 tag key whose value names the store a gateway instance belongs to; ReadGateways
        /// filters instances on it.
        /// </summary>
        public const string STORENAME_TAG_NAME = "__sydavan_store_name";
        /// <summary>
        /// EC2 tag key whose comma-separated value GatewaySpec parses into the gateway's version
        /// and ports.
        /// </summary>
        public const string METADATA_TAG_NAME = "__sydavan_metadata";

        #endregion Public Data

        #region Program Execution

        /// <summary>
        /// EC2 Cloud Geo Distributor (GD) Adapter.
        /// </summary>
        /// <param name="args">Arguments for the operation.</param>
        /// <returns>Returns 0 for success, 1 for service failure, 2 for argument error.</returns>
        private static int Main(string[] args)
        {
            int retCode;
            // An empty argument list is rejected before args[0] is read, and command names are
            // matched case-insensitively, so READ_GATEWAYS also works.
            if (args.Length == 0)
            {
                Console.Out.WriteLine(Resources.ERR_ARG_COUNT);
                retCode = ReturnCodes.ArgumentError;
            }
            else if (args[0].Equals("read_gateways", StringComparison.OrdinalIgnoreCase))
            {
                retCode = ReadGateways(args);
            }
            else if (args[0].Equals("update_hostinfo", StringComparison.OrdinalIgnoreCase))
            {
                retCode = UpdateHostInfo(args);
            }
            else if (args[0].Equals("remove_host", StringComparison.OrdinalIgnoreCase))
            {
                retCode = RemoveHost(args);
            }
            else
            {
                // Echoes the unrecognised command name back in the error text.
                Console.Out.WriteLine(Resources.ERR_BAD_COMMAND, args[0]);
                retCode = ReturnCodes.ArgumentError;
            }

            // An extra new line for the convenience of PowerShell.
            Console.Out.WriteLine();
            // Main's return value becomes the process exit code that calling scripts inspect.
            return retCode;
        }

        /// <summary>
        /// Gets the configuration of all gateways that are advertising their geo distribution data
        /// for the given store via EC2.
        /// </summary>
        /// <param name="args">The arguments for the operation.</param>
        /// <returns>
        /// Returns 0 for success, 1 for service failure, 2 for argument error,
        /// 3 if unauthorized, 4 if the service timed out, or 5 if the store does not exist.
        /// </returns>
        private static int ReadGateways(string[] args)
        {
            // The argument order is command, access key, secret key, region and store name; any
            // other count fails before a client is created or the network is used.
            if (args.Length != 5)
            {
                Console.Out.WriteLine(Resources.ERR_ARG_COUNT);
                return ReturnCodes.ArgumentError;
            }

            string accessKey = args[1];
            string secretKey = args[2];
            string region = args[3];
            string storeName = args[4];

            // The region may be a bare name or a full endpoint URL; InitializeClient turns it into
            // the service URL.
            AmazonEC2Client client = InitializeClient(accessKey, secretKey, region);

            DescribeInstancesRequest request = new DescribeInstancesRequest();
            Filter instanceFilter = new Filter();
            // EC2 applies both filters together, so only running instances that carry this exact
            // store-name tag value come back.
            instanceFilter.Name = "instance-state-name";
            instanceFilter.Values.Add("running");
            request.Filters.Add(instanceFilter);

            Filter gwStoreFilter = new Filter();
            gwStoreFilter.Name = "tag:" + STORENAME_TAG_NAME;
            gwStoreFilter.Values.Add(storeName);
            request.Filters.Add(gwStoreFilter);

            DescribeInstancesResponse response = null;
            try
            {
                // The catch blocks below turn each kind of failure into its own exit code, with
                // the general Exception handler last so the specific ones are tried first.
                response = client.DescribeInstances(request);
            }
            catch (WebException webEx)
            {
                string msg = webEx.Message;
                // Only a TLS trust failure gets the extra region hint appended to the message.
                if (webEx.Status == WebExceptionStatus.TrustFailure)
                {
                    msg += " Verify that the specified EC2 region name is valid (i.e., \"us-east-1\").";
                }

                Console.Out.WriteLine(msg);
                // A timeout returns 4 and every other web failure returns 1.
                if (webEx.Status == WebExceptionStatus.Timeout)
                {
                    return ReturnCodes.ServiceTimeoutError;
                }

                return ReturnCodes.ServiceError;
            }
            catch (AmazonEC2Exception awsEx)
            {
                Console.Out.WriteLine(awsEx.Message);
                // These two EC2 error codes mean the credentials were rejected, so they map to 3;
                // any other EC2 error maps to 1.
                if (awsEx.ErrorCode == "AuthFailure" || awsEx.ErrorCode == "SignatureDoesNotMatch")
                {
                    return ReturnCodes.AuthorizationError;
                }

                return ReturnCodes.ServiceError;
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                msg += " Verify connectivity to the web and ensure that the specified " +
                    "EC2 region name is valid (i.e., \"us-east-1\").";
                Console.Out.WriteLine(msg);
                return ReturnCodes.ServiceError;
            }

            // Collects one line per valid gateway, each ended by a newline.
            StringBuilder gwData = new StringBuilder(1024);
            List<AdapterException> gwSpecErrors = new List<AdapterException>();
            foreach (var resv in response.Reservations)
            {
                foreach (var instance in resv.Instances)
                {
                    try
                    {
                        // Throws when the instance's metadata tag is absent or malformed, and the
                        // exception type decides how the instance is handled below.
                        GatewaySpec gwSpec = new GatewaySpec(instance);
                        gwData.AppendLine(gwSpec.ToString());
                    }
                    catch (TagMissingException)
                    {
                        // Not all instances have the geo distributor configuration
                        // metadata.
                    }
                    catch (AdapterException ex)
                    {
                        // A bad instance is recorded instead of ending the loop, so the valid
                        // gateways can still be reported.
                        gwSpecErrors.Add(ex);
                    }
                    catch (Exception ex)
                    {
                        // Any other exception stops the whole listing with a service error.
                        Console.Out.WriteLine(Resources.ERR_UNEXPECTED_ERR_READING_GW,
                            ex.ToString());
                        return ReturnCodes.ServiceError;
                    }
                }
            }

            // Report if no hosts have the given store name
            if (gwData.Length == 0)
            {
                // Reaching here with no collected errors means no matching instance carried the
                // metadata tag, which includes the case where no running instance has the store
                // name at all.
                if (gwSpecErrors.Count == 0)
                {
                    Console.Out.WriteLine(Resources.ERR_STORE_DOESNT_EXIST, storeName);
                    return ReturnCodes.StoreDoesNotExistError;
                }

                // Only the first collected error is printed and its code returned; when at least
                // one gateway parsed, the collected errors are dropped and the result is Success.
                Console.Out.WriteLine(gwSpecErrors[0].Message);
                return gwSpecErrors[0].ReturnCode;
            }

            Console.Out.WriteLine(gwData.ToString());
            return ReturnCodes.Success;
        }

        #region Utilities

        /// <summary>
        /// Initializes the client.
        /// </summary>
        /// <param name="accessKey">The access key.</param>
        /// <param name="secretKey">The secret key.</param>
        /// <param name="region">The region.</param>
        /// <returns>A initialized client</returns>
        private static AmazonEC2Client InitializeClient(
            string accessKey, string secretKey, string region)
        {
            if (string.IsNullOrEmpty(accessKey))
            {
                throw new ArgumentNullException("accessKey");
            }
            if (string.IsNullOrEmpty(secretKey))
            {
                throw new ArgumentNullException("secretKey");
            }
            if (string.IsNullOrEmpty(region))
            {
                throw new ArgumentNullException("region");
            }

            AmazonEC2Config clientConfig = new AmazonEC2Config();
            if (region.StartsWith("https://", StringComparison.OrdinalIgnoreCase) ||
            region.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
            {
                clientConfig.ServiceURL = region;
            }
            else
            {
                clientConfig.ServiceURL = string.Format("https://ec2.{0}.amazonaws.com", region);
            }

            return new AmazonEC2Client(accessKey, secretKey, clientConfig);
        }

        #endregion Utilities

        #endregion Program Execution
    }
}
