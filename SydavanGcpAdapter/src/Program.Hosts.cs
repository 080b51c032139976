/*
 * Marks a Compute Engine instance as a host of a store, or unmarks it, by editing two entries in
 * the instance's metadata. UpdateHostInfo checks its arguments and its five ports, then writes the
 * store name and a versioned port list. RemoveHost deletes both entries, but only from an instance
 * whose store-name entry matches the store given. Both pass a change delegate to ChangeMetadata.
 * ChangeMetadata signs in with base64-encoded service-account JSON, reads the instance, applies
 * the delegate, writes the whole metadata back and turns API errors into return codes.
 */
using Google.Cloud.Compute.V1;
using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SydavanGcpAdapter
{
    internal partial class Program
    {
        private const string StoreNameKey = "__sydavan_store_name";
        private const string MetadataKey = "__sydavan_metadata";
        /// <summary>
        /// Written as the first field of the MetadataKey value, ahead of the ports.
        /// </summary>
        private const int MetadataVersion = 1;

        /// <summary>
        /// Advertises a host's gateway ports for the store in its instance metadata:
        /// update_hostinfo &lt;credentials&gt; &lt;zone&gt; &lt;storeName&gt; &lt;instanceName&gt;
        /// &lt;secureMgtPort&gt; &lt;secureSvrPort&gt; &lt;mgtPort&gt; &lt;svrPort&gt; &lt;interconnectPort&gt;
        /// </summary>
        private static int UpdateHostInfo(string[] args)
        {
            // args[0] holds the command itself, so ten entries are the command, credentials, zone,
            // store name, instance name and the five ports.
            if (args.Length != 10)
            {
                Console.WriteLine($"An incorrect number of parameters ({args.Length} vs. expected 10) was provided for update_hostinfo.");
                return ReturnCodes.ArgumentError;
            }

            var ports = args.Skip(5).ToArray();
            foreach (var port in ports)
            {
                // NumberStyles.None accepts digits only, so "+80", " 80" or "8,080" fail; "0" and
                // "65536" parse but fail the range check.
                if (!int.TryParse(port, NumberStyles.None, CultureInfo.InvariantCulture, out int value) || value < 1 || value > 65535)
                {
                    Console.WriteLine($"Invalid port value: {port}.");
                    return ReturnCodes.ArgumentError;
                }
            }

            return ChangeMetadata(args, instance =>
            {
                // Dropping both keys before adding them again keeps one entry each when a host is
                // updated twice or moves to another store.
                instance.Metadata.Items.RemoveAll(i => i.Key == StoreNameKey || i.Key == MetadataKey);
                instance.Metadata.Items.Add(new Items { Key = StoreNameKey, Value = args[3] });
                // With the ports 701 702 703 704 705 the value is "1,701,702,703,704,705", with
                // the ports in argument order.
                instance.Metadata.Items.Add(new Items { Key = MetadataKey, Value = MetadataVersion + "," + string.Join(",", ports) });
                return true;
            });
        }

        /// <summary>
        /// Withdraws a host of the store: removes its store and gateway metadata:
        /// remove_host &lt;credentials&gt; &lt;zone&gt; &lt;storeName&gt; &lt;instanceName&gt;
        /// </summary>
        private static int RemoveHost(string[] args)
        {
            if (args.Length != 5)
            {
                Console.WriteLine($"An incorrect number of parameters ({args.Length} vs. expected 5) was provided for remove_host.");
                return ReturnCodes.ArgumentError;
            }

            return ChangeMetadata(args, instance =>
            {
                // Returning false makes ChangeMetadata skip the write and report
                // StoreDoesNotExistError, so an instance holding another store's name is left
                // alone.
                if (!instance.Metadata.Items.Any(i => i.Key == StoreNameKey && i.Value == args[3]))
                {
                    Console.WriteLine($"The instance {args[4]} is not a host of the store {args[3]}.");
                    return false;
                }
                instance.Metadata.Items.RemoveAll(i => i.Key == StoreNameKey || i.Key == MetadataKey);
                return true;
            });
        }

        private static int ChangeMetadata(string[] args, Func<Instance, bool> change)
        {
            try
            {
                // args[1] is base64 text of service-account JSON. Its project_id picks the project
                // for both the read and the write, and its email and private key sign the client.
                var credentials = GcpManager.GetServiceAccountCredentialsFromString(Encoding.UTF8.GetString(Convert.FromBase64String(args[1])));
                var client = new InstancesClientBuilder
                {
                    Credential = new Google.Apis.Auth.OAuth2.ServiceAccountCredential(
                                    new Google.Apis.Auth.OAuth2.ServiceAccountCredential.Initializer(credentials.client_email)
                                    {
                                        Scopes = InstancesClient.DefaultScopes
                                    }.FromPrivateKey(credentials.private_key))
                }.Build();

                // The metadata read here carries Compute Engine's fingerprint. Passing the same
                // object to SetMetadata sends it back, so a change made elsewhere in between makes
                // the write fail instead of being overwritten.
                var instance = client.Get(new GetInstanceRequest { Project = credentials.project_id, Zone = args[2], Instance = args[4] });
                if (!change(instance))
                {
                    return ReturnCodes.StoreDoesNotExistError;
                }
                // SetMetadata replaces the instance's whole item list, which is why the delegates
                // edit the full list read above instead of sending only their own keys.
                client.SetMetadata(new SetMetadataInstanceRequest
                {
                    Project = credentials.project_id,
                    Zone = args[2],
                    Instance = args[4],
                    MetadataResource = instance.Metadata,
                });
                return ReturnCodes.Success;
            }
            catch (Grpc.Core.RpcException ex) when (ex.StatusCode == Grpc.Core.StatusCode.NotFound)
            {
                // A zone or instance that does not exist is reported with the same code as a host
                // that is not in the store.
                Console.WriteLine(ex.Status.Detail);
                return ReturnCodes.StoreDoesNotExistError;
            }
            catch (Grpc.Core.RpcException ex) when (ex.StatusCode == Grpc.Core.StatusCode.PermissionDenied || ex.StatusCode == Grpc.Core.StatusCode.Unauthenticated)
            {
                Console.WriteLine(ex.Status.Detail);
                return ReturnCodes.AuthorizationError;
            }
            catch (Exception ex)
            {
                // Any other failure lands here, including bad base64 or credential text and other
                // RPC status codes.
                Console.WriteLine(ex.Message);
                return ReturnCodes.ServiceError;
            }
        }
    }
}
