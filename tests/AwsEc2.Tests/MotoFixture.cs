using System;
using System.IO;
using System.Net.Http;

namespace AwsEc2.Tests
{
    // Starts moto_server, points the AWS SDK (and the CloudFormation stand-in) at it through
    // AWS_ENDPOINT_URL, and puts the store template into its S3.
    public sealed class MotoFixture : IDisposable
    {
        private readonly MotoServer moto = new MotoServer();

        public MotoFixture()
        {
            Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL", moto.Endpoint);
            using var http = new HttpClient();
            http.PutAsync($"{moto.Endpoint}/templates", new StringContent("")).Result.EnsureSuccessStatusCode();
            var template = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "store.yaml"));
            http.PutAsync($"{moto.Endpoint}/templates/store.yaml", new StringContent(template)).Result.EnsureSuccessStatusCode();
            TemplateUrl = $"http://localhost:{moto.Port}/templates/store.yaml";
        }

        public string TemplateUrl { get; }

        public void Dispose() => moto.Dispose();
    }
}
