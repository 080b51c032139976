using System.Collections.Generic;
using System.ComponentModel;
using Amazon.EC2;
using Amazon.EC2.Model;
using Aldator.Azure;
using Aldator.Console.Aws;
using Aldator.GoogleCloud;
using Aldator.Console.UserControls;

namespace Aldator.Console
{
    public static class CloudStores
    {
        public const string WIN_AWS_ADAPTER_PATH = @"AwsAdapter\sydavan_aws_adapter.exe";
        public const string LINUX_AWS_ADAPTER_PATH = @"sydavan_aws_adapter.py";
        public const string WIN_AZURE_ADAPTER_PATH = @"AzAdapter\sydavan_azure_adapter.exe";
        public const string WIN_GCP_ADAPTER_PATH = @"GcpAdapter\sydavan_gcp_adapter.exe";
        public const string LINUX_GCP_ADAPTER_PATH = @"sydavan_gcp_adapter.py";

        /// <summary>
        /// Async call to remotely retrieve existing stores on an AWS domain.
        /// </summary>
        /// <remarks>This method can be run in background to avoid freezing the UI.</remarks>
        /// <param name="sender">Object containing methods to be run asynchronously.</param>
        /// <param name="e">Event arguments (AwsConnection).</param>
        public static void RetrieveAwsStores(object sender, DoWorkEventArgs e)
        {
            var conn = e.Argument as AwsConnection;
            var storesList = new List<string>();

            var amazonConfig = new AmazonEC2Config { ServiceURL = "https://" + conn.Endpoint.EndpointUrl };
            var awsClient = new AmazonEC2Client(conn.AccessKey, conn.SecretKey, amazonConfig);

            var describeInstancesRequest = new DescribeInstancesRequest
            {
                Filters = new List<Filter>
                {
                    new Filter
                    {
                        Name = "instance-state-name",
                        Values = new List<string> {"running"}
                    },
                    new Filter
                    {
                        Name = "tag-key",
                        Values = new List<string> {"__sydavan_store_name"}
                    }
                }
            };

            var response = awsClient.DescribeInstances(describeInstancesRequest);

            foreach (var reservation in response.Reservations)
                foreach (var i in reservation.Instances)
                    foreach (var tag in i.Tags)
                        if (tag.Key == "__sydavan_store_name")
                        {
                           if(!string.IsNullOrEmpty(tag.Value) && !storesList.Contains(tag.Value))
                                storesList.Add(tag.Value);
                            break;
                        }

            e.Result = storesList;
        }

        /// <summary>
        /// Async call to remotely retrieve existing stores on an Azure domain.
        /// </summary>
        /// <remarks>This method can be run in background to avoid freezing the UI.</remarks>
        /// <param name="sender">Object containing methods to be run asynchronously.</param>
        /// <param name="e">Event arguments (AzureConnection).</param>
        public static void RetrieveAzureStores(object sender, DoWorkEventArgs e)
        {
            var conn = e.Argument as AzureConnection;
            var storesList = new List<string>();

            AzureController azureController = new AzureController();
            string errMsg;
            azureController.Initialize(conn, out errMsg);

            string errmsg = string.Empty;
            var ctrl = (RemoteClientDetail.DetailTabControl != null)
                ? RemoteClientDetail.DetailTabControl
                : RemoteListDetail.DetailTabControl;
            azureController.AuthenticateAsync(true, ctrl).GetAwaiter().GetResult();

            if (!azureController.Initialize(conn, out errmsg))
                throw new System.Exception("Failed to initialize SYDAVAN Azure controller. Error details: " + errmsg);

            if (azureController.RetrieveSYDAVANStoresDetails(ref errmsg))
            {
                foreach (AldaTorStoreInfo s in azureController.RunningSYDAVANStores)
                    storesList.Add(s.StoreName);
                e.Result = storesList;
            }
            else
                e.Result = errmsg;
        }

        /// <summary>
        /// Async call to remotely retrieve existing stores on a Google Cloud connection.
        /// </summary>
        /// <remarks>This method can be run in background to avoid freezing the UI.</remarks>
        /// <param name="sender">Object containing methods to be run asynchronously.</param>
        /// <param name="e">Event arguments (GoogleConnection).</param>
        public static void RetrieveGoogleStores(object sender, DoWorkEventArgs e)
        {
            var conn = e.Argument as GoogleConnection;

            var gcpenv = new GoogleEnvironment(conn.GetServiceAccountCredentials(), conn.Zone, conn.Region);
            var storesList = gcpenv.GetStoreNames();

            e.Result = storesList;
        }
    }
}
