using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;

namespace GalroLio.CommonHelpers
{
    public static class CommonWeb
    {
        private static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        /// <summary>
        /// Sends a request that accepts JSON. True for a success status; the body comes back either
        /// way. httpStatus stays null when no answer came, and response then holds the error.
        /// </summary>
        public static bool RequestJson(string url, HttpMethod method, out HttpStatusCode? httpStatus, out string response)
        {
            httpStatus = null;
            try
            {
                using var request = new HttpRequestMessage(method, url);
                request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                using var answer = _client.Send(request);
                httpStatus = answer.StatusCode;
                response = answer.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                return answer.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                response = ex.Message;
                return false;
            }
        }
    }
}
