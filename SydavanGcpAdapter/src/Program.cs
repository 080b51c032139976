/*
 * Command-line entry point whose first argument picks an operation, with process exit codes taken
 * from ReturnCodes. For read_gateways, it decodes base64 service-account JSON, lists the zone's
 * instances tagged with the store name, and takes each instance's IPs from its first network
 * interface. Each instance's four ports come from a comma-separated metadata value, and one line
 * is printed per valid gateway. Gateway lines are printed only after every instance has been
 * processed, so any exception prints the error text, no gateway lines, and returns ServiceError.
 */
using Google.Cloud.Compute.V1;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace SydavanGcpAdapter
{
    public static class ReturnCodes
    {
        public const int Success = 0;
        public const int ServiceError = 1;
        public const int ArgumentError = 2;
        public const int AuthorizationError = 3;
        public const int ServiceTimeoutError = 4;
        public const int StoreDoesNotExistError = 5;
    }

    internal partial class Program
    {
        /// <summary>
        /// True as initialised, which makes args[1] base64-encoded JSON text; false would treat
        /// args[1] as a path to a credentials file.
        /// </summary>
        private static bool CredentialsAsString = true;

        private static int ReadGateways(string[] args)
        {
            // The second parameter for 'read_gateways' is the Service Account credentials for GCP
            //  (base64-encoded content or a file path). The third and fourth parameters are the zone
            //  and store name string respectively.
            if (args.Length != 4)
            {
                Console.WriteLine($"An incorrect number of parameters ({args.Length} vs. expected 4) was provided for read_gateways.");
                return ReturnCodes.ArgumentError;
            }

            string credsPath = string.Empty;
            string credsContent = string.Empty;

            if (CredentialsAsString)
            {
                credsContent = args[1];
            }
            else
            {
                credsPath = args[1];
            }
            string zone = args[2];
            string storeName = args[3];

            try
            {
                GoogleCloudServiceAccountCredentials serviceAccountCredentials;
                List<GatewaySpec> gateways;
                if (CredentialsAsString)
                {
                    // Invalid base64 throws FormatException, which the catch below turns into
                    // ServiceError.
                    var contentBytes = Convert.FromBase64String(credsContent);
                    serviceAccountCredentials = GcpManager.GetServiceAccountCredentialsFromString(Encoding.UTF8.GetString(contentBytes));
                }
                else
                {
                    if (!File.Exists(credsPath))
                    {
                        throw new System.Exception("The provided path to a Service Account credentials file is invalid.");
                    }
                    serviceAccountCredentials = GcpManager.GetServiceAccountCredentialsFromPath(credsPath);
                }

                var instances = GcpManager.GetStoreInstances(serviceAccountCredentials, zone, storeName);
                gateways = new List<GatewaySpec>();

                foreach (var instance in instances)
                {
                    var gateway = new GatewaySpec();
                    // An instance with no interface aborts the whole command rather than being
                    // skipped.
                    if (instance.NetworkInterfaces == null || instance.NetworkInterfaces.Count == 0)
                    {
                        throw new Exception($"Network interfaces for instance {instance.Name} are not defined.");
                    }

                    gateway.PrivateIP = instance.NetworkInterfaces[0].NetworkIP;
                    // If the first interface has no access config, the public address becomes
                    // 0.0.0.0.
                    gateway.PublicIP = instance.NetworkInterfaces[0]?.AccessConfigs.FirstOrDefault()?.NatIP ?? "0.0.0.0";

                    // Instances without this key are skipped silently. Its value is split on
                    // commas, and fields 1 to 4 are the secure management, secure server,
                    // management and server ports. For example, "x,443,8443,80,8080" gives those
                    // four ports in that order.
                    var mdItem = instance.Metadata.Items.FirstOrDefault(i => i.Key == "__sydavan_metadata");
                    if (mdItem != null)
                    {
                        var mdValue = mdItem.Value;
                        var mdInfo = mdValue.Split(',');
                        if (mdInfo.Length < 5)
                        {
                            throw new Exception($"The retrieved metadata for instance {instance.Name} does not contain all info: {mdValue}.");
                        }

                        // A non-numeric field throws and ends the command with ServiceError,
                        // whereas a number outside the port range only drops this gateway through
                        // Validate.
                        gateway.SecureMgtPort = int.Parse(mdInfo[1]);
                        gateway.SecureSvrPort = int.Parse(mdInfo[2]);
                        gateway.MgtPort = int.Parse(mdInfo[3]);
                        gateway.SvrPort = int.Parse(mdInfo[4]);
                        if (gateway.Validate())
                        {
                            gateways.Add(gateway);
                        }
                    }
                }

                foreach (var gateway in gateways)
                {
                    // Fields on each line, in order: secure management port, public IP, secure
                    // server port, management port, private IP, server port.
                    Console.WriteLine($"{gateway.SecureMgtPort},{gateway.PublicIP},{gateway.SecureSvrPort},{gateway.MgtPort},{gateway.PrivateIP},{gateway.SvrPort}");
                }

                return ReturnCodes.Success;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                return ReturnCodes.ServiceError;
            }
        }

        /// <summary>
        /// Dispatches on args[0], compared case-insensitively; no arguments or an unknown command
        /// gives ArgumentError.
        /// </summary>
        private static int Main(string[] args)
        {
            int ret;
            if (args.Length == 0)
            {
                Console.WriteLine("An incorrect number of parameters was provided.");
                ret = ReturnCodes.ArgumentError;
            }
            else if (args[0].Equals("read_gateways", StringComparison.OrdinalIgnoreCase))
            {
                ret = ReadGateways(args);
            }
            else if (args[0].Equals("update_hostinfo", StringComparison.OrdinalIgnoreCase))
            {
                ret = UpdateHostInfo(args);
            }
            else if (args[0].Equals("remove_host", StringComparison.OrdinalIgnoreCase))
            {
                ret = RemoveHost(args);
            }
            else
            {
                Console.WriteLine($"Unknown command: {args[0]}");
                ret = ReturnCodes.ArgumentError;
            }

            // A blank line follows every command's output, whatever its result.
            Console.WriteLine();
            return ret;
        }
    }
}
