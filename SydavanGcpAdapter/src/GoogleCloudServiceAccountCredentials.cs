/*
 * Mirrors the fields of a Google service-account key JSON file; the property names are the JSON
 * key names, so Json.NET fills them directly.
 */
namespace SydavanGcpAdapter
{
    internal class GoogleCloudServiceAccountCredentials
    {
        public string type { get; set; }
        public string project_id { get; set; }
        public string private_key_id { get; set; }
        public string private_key { get; set; }
        public string client_email { get; set; }
        public string client_id { get; set; }
        public string auth_uri { get; set; }
        public string token_uri { get; set; }
        public string auth_provider_x509_cert_url { get; set; }
        public string client_x509_cert_url { get; set; }
    }
}
