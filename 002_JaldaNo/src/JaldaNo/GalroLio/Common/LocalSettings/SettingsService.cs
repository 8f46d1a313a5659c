using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using GalroLio.Common.ManagedSystem;
using Newtonsoft.Json.Linq;

namespace GalroLio.Common.LocalSettings
{
    /// <summary>
    /// The settings that the managed-system account prescribes, downloaded from the MBS host
    /// (api/settings) and imported into the local settings.
    /// </summary>
    public static class SettingsService
    {
        private static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

        public class MsSettingsMetadataResponse
        {
            public string Name;
            public string LastModified;
        }

        public class MsSettingsResponse : MsSettingsMetadataResponse
        {
            public string Body;
        }

        public class MsSettingsException : Exception
        {
            public HttpStatusCode? HttpStatusCode { get; }

            public MsSettingsException(string message, HttpStatusCode? httpStatusCode) : base(message)
            {
                HttpStatusCode = httpStatusCode;
            }

            public string ToLogString() => $"settings request failed ({(HttpStatusCode == null ? "no answer" : ((int)HttpStatusCode).ToString())}): {Message}";
        }

        public class MsSettings
        {
            /// <summary>
            /// Downloads the settings only when their metadata says that they changed since the last
            /// import (ManagedSystemConfig's SettingsServiceData); null when unchanged.
            /// </summary>
            public async Task<MsSettingsResponse> GetDataWithCheckAsync(string accessToken, CancellationToken cancellationToken)
            {
                var metadata = JObject.Parse(await GetAsync("api/settings/metadata", accessToken, cancellationToken));
                var lastModified = (string)metadata[nameof(MsSettingsMetadataResponse.LastModified)];
                if (!string.IsNullOrEmpty(lastModified) && lastModified == RaConfig.Instance.ManagedSystemConfig.SettingsServiceData?.LastModified)
                    return null;
                return new MsSettingsResponse
                {
                    Name = (string)metadata[nameof(MsSettingsMetadataResponse.Name)],
                    LastModified = lastModified,
                    Body = await GetAsync("api/settings", accessToken, cancellationToken)
                };
            }

            private static async Task<string> GetAsync(string path, string accessToken, CancellationToken cancellationToken)
            {
                using var request = new HttpRequestMessage(HttpMethod.Get, new Uri(MsRest.BaseUri(), path));
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
                HttpResponseMessage response;
                try
                {
                    response = await Http.SendAsync(request, cancellationToken);
                }
                catch (HttpRequestException e)
                {
                    throw new MsSettingsException(e.Message, null);
                }
                using (response)
                {
                    var text = await response.Content.ReadAsStringAsync(cancellationToken);
                    if (!response.IsSuccessStatusCode) throw new MsSettingsException(text, response.StatusCode);
                    return text;
                }
            }
        }
    }
}
