// Stand-in for AWSSDK.CloudFormation (not served): the client calls Aldator.Aws makes, sent as signed
// CloudFormation query-API requests to the endpoint named by AWS_ENDPOINT_URL_CLOUDFORMATION or
// AWS_ENDPOINT_URL (the same settings the served AWS SDK reads), else the region's public endpoint.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Amazon.CloudFormation.Model;
using Amazon.Runtime;

namespace Amazon.CloudFormation
{
    public class AmazonCloudFormationException : AmazonServiceException
    {
        public AmazonCloudFormationException(string message, string errorCode, HttpStatusCode statusCode)
            : base(message, null, ErrorType.Sender, errorCode, null, statusCode) { }
    }

    public class AmazonCloudFormationClient : IDisposable
    {
        private readonly string accessKey;
        private readonly string secretKey;
        private readonly string region;
        private readonly Uri endpoint;
        private readonly HttpClient http = new HttpClient();

        public AmazonCloudFormationClient(string awsAccessKeyId, string awsSecretAccessKey, RegionEndpoint region)
        {
            accessKey = awsAccessKeyId;
            secretKey = awsSecretAccessKey;
            this.region = region.SystemName;
            var url = Environment.GetEnvironmentVariable("AWS_ENDPOINT_URL_CLOUDFORMATION")
                      ?? Environment.GetEnvironmentVariable("AWS_ENDPOINT_URL")
                      ?? $"https://cloudformation.{this.region}.amazonaws.com/";
            endpoint = new Uri(url.TrimEnd('/') + "/");
        }

        public async Task<CreateStackResponse> CreateStackAsync(CreateStackRequest request, CancellationToken cancellationToken = default)
        {
            var form = Form("CreateStack", request.StackName);
            Add(form, "TemplateURL", request.TemplateURL);
            if (request.TimeoutInMinutes.HasValue) Add(form, "TimeoutInMinutes", request.TimeoutInMinutes.Value.ToString(CultureInfo.InvariantCulture));
            AddLists(form, request.Parameters, request.Capabilities, request.Tags);
            var xml = await SendAsync(form, cancellationToken).ConfigureAwait(false);
            // The stub always sets HttpStatusCode to OK without reading the reply's status,
            // whereas the AWS SDK takes it from the HTTP response.
            return new CreateStackResponse { StackId = Value(xml, "StackId"), HttpStatusCode = HttpStatusCode.OK };
        }

        public async Task<UpdateStackResponse> UpdateStackAsync(UpdateStackRequest request, CancellationToken cancellationToken = default)
        {
            var form = Form("UpdateStack", request.StackName);
            Add(form, "TemplateURL", request.TemplateURL);
            if (request.UsePreviousTemplate == true) Add(form, "UsePreviousTemplate", "true");
            AddLists(form, request.Parameters, request.Capabilities, request.Tags);
            var xml = await SendAsync(form, cancellationToken).ConfigureAwait(false);
            return new UpdateStackResponse { StackId = Value(xml, "StackId"), HttpStatusCode = HttpStatusCode.OK };
        }

        public async Task<DeleteStackResponse> DeleteStackAsync(DeleteStackRequest request, CancellationToken cancellationToken = default)
        {
            await SendAsync(Form("DeleteStack", request.StackName), cancellationToken).ConfigureAwait(false);
            return new DeleteStackResponse { HttpStatusCode = HttpStatusCode.OK };
        }

        public async Task<DescribeStacksResponse> DescribeStacksAsync(DescribeStacksRequest request, CancellationToken cancellationToken = default)
        {
            var xml = await SendAsync(Form("DescribeStacks", request.StackName), cancellationToken).ConfigureAwait(false);
            // Only StackId, StackName, StackStatus, Parameters and Tags are filled for each stack,
            // and no NextToken is read. The AWS SDK maps the whole reply, including Outputs and
            // CreationTime, and returns NextToken for paging.
            var stacks = Members(xml.Descendants().FirstOrDefault(e => e.Name.LocalName == "Stacks")).Select(s => new Stack
            {
                StackId = Value(s, "StackId"),
                StackName = Value(s, "StackName"),
                StackStatus = StackStatus.FindValue(Value(s, "StackStatus")),
                Parameters = Members(Child(s, "Parameters")).Select(p => new Parameter { ParameterKey = Value(p, "ParameterKey"), ParameterValue = Value(p, "ParameterValue") }).ToList(),
                Tags = Members(Child(s, "Tags")).Select(t => new Tag { Key = Value(t, "Key"), Value = Value(t, "Value") }).ToList(),
            }).ToList();
            return new DescribeStacksResponse { Stacks = stacks, HttpStatusCode = HttpStatusCode.OK };
        }

        public async Task<DescribeStackResourcesResponse> DescribeStackResourcesAsync(DescribeStackResourcesRequest request, CancellationToken cancellationToken = default)
        {
            var xml = await SendAsync(Form("DescribeStackResources", request.StackName), cancellationToken).ConfigureAwait(false);
            // Each resource gets only these three fields, whereas the AWS SDK also fills
            // ResourceStatus, Timestamp and the others.
            var resources = Members(xml.Descendants().FirstOrDefault(e => e.Name.LocalName == "StackResources")).Select(r => new StackResource
            {
                LogicalResourceId = Value(r, "LogicalResourceId"),
                PhysicalResourceId = Value(r, "PhysicalResourceId"),
                ResourceType = Value(r, "ResourceType"),
            }).ToList();
            return new DescribeStackResourcesResponse { StackResources = resources, HttpStatusCode = HttpStatusCode.OK };
        }

        public void Dispose() => http.Dispose();

        private static List<KeyValuePair<string, string>> Form(string action, string stackName)
        {
            var form = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("Action", action),
                new KeyValuePair<string, string>("Version", "2010-05-15"),
            };
            Add(form, "StackName", stackName);
            return form;
        }

        private static void Add(List<KeyValuePair<string, string>> form, string key, string value)
        {
            if (value != null) form.Add(new KeyValuePair<string, string>(key, value));
        }

        private static void AddLists(List<KeyValuePair<string, string>> form, List<Parameter> parameters, List<string> capabilities, List<Tag> tags)
        {
            for (var i = 0; i < (parameters?.Count ?? 0); i++)
            {
                Add(form, $"Parameters.member.{i + 1}.ParameterKey", parameters[i].ParameterKey);
                Add(form, $"Parameters.member.{i + 1}.ParameterValue", parameters[i].ParameterValue);
                if (parameters[i].UsePreviousValue == true) Add(form, $"Parameters.member.{i + 1}.UsePreviousValue", "true");
            }
            for (var i = 0; i < (capabilities?.Count ?? 0); i++) Add(form, $"Capabilities.member.{i + 1}", capabilities[i]);
            for (var i = 0; i < (tags?.Count ?? 0); i++)
            {
                Add(form, $"Tags.member.{i + 1}.Key", tags[i].Key);
                Add(form, $"Tags.member.{i + 1}.Value", tags[i].Value);
            }
        }

        private async Task<XElement> SendAsync(List<KeyValuePair<string, string>> form, CancellationToken cancellationToken)
        {
            var body = string.Join("&", form.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value)));
            var message = new HttpRequestMessage(HttpMethod.Post, endpoint)
            {
                Content = new StringContent(body, Encoding.UTF8, "application/x-www-form-urlencoded")
            };
            Sign(message, body);
            // Each call makes a single attempt: this stub does not retry throttled or failed
            // requests, while the AWS SDK retries them by default.
            using (var response = await http.SendAsync(message, cancellationToken).ConfigureAwait(false))
            {
                var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                var xml = XElement.Parse(text);
                if (!response.IsSuccessStatusCode)
                {
                    // Every error becomes a plain AmazonCloudFormationException with
                    // ErrorType.Sender. The AWS SDK throws modelled subclasses such as
                    // AlreadyExistsException for known codes and takes the error type from the
                    // reply.
                    throw new AmazonCloudFormationException(Value(xml, "Message"), Value(xml, "Code"), response.StatusCode);
                }
                return xml;
            }
        }

        // AWS Signature Version 4 over the form body.
        private void Sign(HttpRequestMessage message, string body)
        {
            var now = DateTime.UtcNow;
            var amzDate = now.ToString("yyyyMMdd'T'HHmmss'Z'", CultureInfo.InvariantCulture);
            var date = now.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
            var host = endpoint.IsDefaultPort ? endpoint.Host : endpoint.Host + ":" + endpoint.Port;
            const string contentType = "application/x-www-form-urlencoded; charset=utf-8";
            message.Content.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse(contentType);
            message.Headers.Add("X-Amz-Date", amzDate);
            var canonical = $"POST\n{endpoint.AbsolutePath}\n\ncontent-type:{contentType}\nhost:{host}\nx-amz-date:{amzDate}\n\ncontent-type;host;x-amz-date\n{Hex(Sha256(body))}";
            var scope = $"{date}/{region}/cloudformation/aws4_request";
            var toSign = $"AWS4-HMAC-SHA256\n{amzDate}\n{scope}\n{Hex(Sha256(canonical))}";
            var key = Hmac(Encoding.UTF8.GetBytes("AWS4" + secretKey), date);
            key = Hmac(Hmac(Hmac(key, region), "cloudformation"), "aws4_request");
            var signature = Hex(Hmac(key, toSign));
            message.Headers.TryAddWithoutValidation("Authorization",
                $"AWS4-HMAC-SHA256 Credential={accessKey}/{scope}, SignedHeaders=content-type;host;x-amz-date, Signature={signature}");
        }

        private static byte[] Sha256(string text)
        {
            using (var sha = SHA256.Create()) return sha.ComputeHash(Encoding.UTF8.GetBytes(text));
        }

        private static byte[] Hmac(byte[] key, string text)
        {
            using (var hmac = new HMACSHA256(key)) return hmac.ComputeHash(Encoding.UTF8.GetBytes(text));
        }

        private static string Hex(byte[] bytes) => string.Concat(bytes.Select(b => b.ToString("x2")));

        private static XElement Child(XElement parent, string name) => parent?.Elements().FirstOrDefault(e => e.Name.LocalName == name);

        private static IEnumerable<XElement> Members(XElement list) => list?.Elements().Where(e => e.Name.LocalName == "member") ?? Enumerable.Empty<XElement>();

        private static string Value(XElement parent, string name) => parent.Descendants().FirstOrDefault(e => e.Name.LocalName == name)?.Value;
    }
}
