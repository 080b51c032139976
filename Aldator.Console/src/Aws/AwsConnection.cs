using System;
using System.Collections.Generic;
using System.Linq;
using Amazon.EC2;
using Amazon.EC2.Model;

namespace Aldator.Console.Aws
{
    /// <summary>An AWS region's EC2 endpoint.</summary>
    [Serializable]
    public class AwsEndpoint
    {
        public AwsEndpoint() { }

        public AwsEndpoint(string name)
        {
            EndpointName = name;
            EndpointUrl = "ec2." + name + ".amazonaws.com";
        }

        /// <summary>The region's system name (e.g. us-east-1).</summary>
        public string EndpointName { get; set; }

        /// <summary>Host (and port) of the region's EC2 service, without the scheme.</summary>
        public string EndpointUrl { get; set; }

        public override string ToString() { return EndpointName; }
    }

    /// <summary>Credentials of an AWS account and the region they are used in.</summary>
    [Serializable]
    public class AwsConnection
    {
        /// <summary>Tags of a store image (AMI): its template version, product version, SKU, display name and template URL.</summary>
        public const string TemplateVersionTag = "SydavanCftTemplateVersionTag";
        public const string VersionTag = "SydavanVersion";
        public const string SkuTag = "SydavanSKU";
        public const string DisplayNameTag = "SydavanDisplayName";
        public const string TemplateUrlTag = "SydavanTemplateUrl";

        /// <summary>The newest template version that this console can launch.</summary>
        public const int ConsoleTemplateVersion = 5;

        static AwsConnection()
        {
            // The served AWSSDK 4 leaves response lists null when empty; the console's EC2 calls (CloudStores, the AWS page) expect v3's lists.
            Amazon.AWSConfigs.InitializeCollections = true;
        }

        public string AccessKey { get; set; }
        public string SecretKey { get; set; }
        public AwsEndpoint Endpoint { get; set; }

        /// <summary>The store images available in the connection's region.</summary>
        public AwsEnvironment RetrieveEnvironmentInfo(AmazonEC2Client client)
        {
            var images = client.DescribeImages(new DescribeImagesRequest
            {
                Filters = new List<Filter> { new Filter { Name = "tag-key", Values = new List<string> { TemplateVersionTag } } }
            }).Images ?? new List<Image>();

            var env = new AwsEnvironment();
            foreach (var image in images)
            {
                string Tag(string key) => image.Tags?.FirstOrDefault(t => t.Key == key)?.Value ?? "";
                var ami = new SydavanAMI(new[] { Tag(TemplateVersionTag), Tag(VersionTag), Tag(SkuTag), Tag(DisplayNameTag), Tag(TemplateUrlTag) });
                if (ami.TemplateVersion > ConsoleTemplateVersion)
                    env.NeedsUpdateForConsole = true;
                else
                    env.AvailableAMIs.Add(ami);
            }
            env.AvailableAMIs.Sort();
            return env;
        }

        public override string ToString()
        {
            return (Endpoint?.EndpointName ?? "") + "/" + AccessKey;
        }
    }

    /// <summary>What a region offers for stores: the store images the console can launch.</summary>
    public class AwsEnvironment
    {
        public List<SydavanAMI> AvailableAMIs { get; } = new List<SydavanAMI>();

        /// <summary>Set when the region offers images newer than this console can launch.</summary>
        public bool NeedsUpdateForConsole { get; set; }
    }
}
