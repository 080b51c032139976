/*
 * Turns service-account JSON, read from a file or passed as a string, into a credentials object.
 * It then uses that object's project, client email and private key to list the Compute Engine
 * instances in one zone, keeping only those tagged with a given store name. The credentials must
 * be deserialized first, because the listing reads those three fields from them.
 */
using Google.Cloud.Compute.V1;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace SydavanGcpAdapter
{
    internal class GcpManager
    {
        internal static GoogleCloudServiceAccountCredentials GetServiceAccountCredentialsFromPath(string pathToCredsFile)
        {
            GoogleCloudServiceAccountCredentials serviceAccountCredentials = null;
            // The reader is disposed once the whole file has been read; a missing or unreadable
            // file throws to the caller.
            using (var reader = new System.IO.StreamReader(pathToCredsFile))
            {
                serviceAccountCredentials = JsonConvert.DeserializeObject<GoogleCloudServiceAccountCredentials>(reader.ReadToEnd());
            }

            return serviceAccountCredentials;
        }

        internal static GoogleCloudServiceAccountCredentials GetServiceAccountCredentialsFromString(string credFileContents)
        {
            return JsonConvert.DeserializeObject<GoogleCloudServiceAccountCredentials>(credFileContents);
        }

        internal static List<Instance> GetStoreInstances(GoogleCloudServiceAccountCredentials serviceAccountCredentials, string zone, string storeName)
        {
            string projectName = serviceAccountCredentials.project_id;
            string clientEmail = serviceAccountCredentials.client_email;
            // The client signs its requests with the private key from the credentials, under the
            // default Compute scopes, rather than picking up credentials from the environment.
            var client = new InstancesClientBuilder
            {
                Credential = new Google.Apis.Auth.OAuth2.ServiceAccountCredential(
                                new Google.Apis.Auth.OAuth2.ServiceAccountCredential.Initializer(clientEmail) {
                                    Scopes = InstancesClient.DefaultScopes
                                }.FromPrivateKey(serviceAccountCredentials.private_key))
            }.Build();

            var request = new ListInstancesRequest()
            {
                Zone = zone,
                Project = projectName,
                ReturnPartialSuccess = false
            };

            // Enumerating the result fetches further pages as needed, so every instance in the
            // zone is examined. The store-name match is an exact, case-sensitive string
            // comparison, and instances that lack the key are left out.
            var results = client.List(request);
            List<Instance> instances = new List<Instance>();
            foreach (Instance instance in results)
            {
                var item = instance.Metadata.Items.FirstOrDefault(i => i.Key == "__sydavan_store_name");
                if (item != null && item.Value == storeName)
                {
                    instances.Add(instance);
                }
            }

            return instances;
        }
    }
}
