using System;
using System.Net;

namespace Sydavan.Console
{
    public static class Extensions
    {
        /// <summary>
        ///     method to test whether the specified character is the head of the current string.
        ///     Returns false, if the current is null or empty.
        /// </summary>
        public static bool StartsWith(this string text, char character) => text != null && text.Length > 0 && text[0] == character;

        /// <summary>
        /// Gets the response regardless of errors being thrown
        /// </summary>
        /// <param name="request">
        /// The request.
        /// </param>
        /// <returns>
        /// The <see cref="HttpWebResponse"/>.
        /// </returns>
        public static HttpWebResponse GetAllResponses(this HttpWebRequest request)
        {
            try {
                return (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex) {
                //this seems to be the only way to get the error content returned by the server
                var response = ex.Response as HttpWebResponse;
                if (response != null) {
                    return response;
                }

                if (ex.Response != null) {
                    ex.Response.Dispose();
                }

                throw;
            }
        }
    }
}
