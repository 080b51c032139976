/*
 * Sends JSON requests with a bearer token in the Authorization header to a REST endpoint and
 * returns the raw response body as a string. GET sends no body, while PUT writes the given body
 * before it waits for the response.
 */
using System;
using System.IO;
using System.Net;

namespace Aldator.Azure
{
    public class RESTHelper
    {
        public static string GETRequestHandler(string endpointURI, string accessToken)
        {
            // The URI passes through string.Format with no arguments, so any literal braces in it
            // must be doubled.
            var httpWebRequest = (HttpWebRequest)WebRequest.Create(new Uri(string.Format(endpointURI)));
            httpWebRequest.Headers.Add(HttpRequestHeader.Authorization, "Bearer " + accessToken);
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "GET";

            HttpWebResponse httpWebResponse = null;
            // GetResponse throws a WebException for error status codes, so callers get an
            // exception rather than an error body. Only a successful response reaches the read
            // below.
            httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
            string result = null;
            try
            {
                using (var streamReader = new StreamReader(httpWebResponse.GetResponseStream()))
                {
                    result = streamReader.ReadToEnd();
                }
            }
            finally
            {
                if (httpWebResponse != null)
                {
                    httpWebResponse.Close();
                }
            }
            return result;
        }

        public static string PUTRequestHandler(string endpointURI, string body, string accessToken)
        {
            var httpWebRequest = (HttpWebRequest)WebRequest.Create(new Uri(endpointURI));
            httpWebRequest.Headers.Add(HttpRequestHeader.Authorization, "Bearer " + accessToken);
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "PUT";

            // The body must be written and the request stream closed before GetResponse is called,
            // because that call sends the request.
            using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
            {
                streamWriter.Write(body);
                streamWriter.Flush();
                streamWriter.Close();
            }

            HttpWebResponse httpResponse = null;
            httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
            string result = null;
            try
            {
                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    // The whole body is read before the finally block closes the response.
                    result = streamReader.ReadToEnd();
                }
            }
            finally
            {
                if (httpResponse != null)
                {
                    httpResponse.Close();
                }
            }

            return result;
        }
    }
}
