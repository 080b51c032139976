/*
 * Posts a JSON payload to a URL using a client from the given factory, and turns a non-success
 * HTTP status into an exception whose message is the status code name. Each alert provider builds
 * its own payload and URL, then calls this inside a try block that logs the failure.
 */
using System;
using System.Text;
using System.Net.Http;
using System.Threading.Tasks;

namespace Aldator.Modules.AlertProviders
{
    public class AlertSender
    {
        public static async Task SendAlertAsync(IHttpClientFactory httpClientFactory, string url, string jsonPayload)
        {
            if (httpClientFactory == null)
            {
                throw new ArgumentNullException(nameof(httpClientFactory));
            }
            HttpClient httpClient = httpClientFactory.CreateClient();
            // If the factory returns null, the method completes without sending anything and
            // without raising an error.
            if (httpClient != null)
            {
                HttpRequestMessage requestMessage = new HttpRequestMessage(HttpMethod.Post, url);
                requestMessage.Headers.Add("ContentType", "application/json");
                requestMessage.Content = new StringContent(jsonPayload, Encoding.UTF8, "application/json");
                HttpResponseMessage responseMessage = await httpClient.SendAsync(requestMessage);
                if (!responseMessage.IsSuccessStatusCode)
                {
                    throw new Exception(responseMessage.StatusCode.ToString());
                }
            }
        }
    }
}
