using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using GalroLio.CorpServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GalroLio.Common.ManagedSystem
{
    /// <summary>
    /// The managed system's REST API, on the MBS host that the settings name
    /// (AppConfig.ManagedConfig.ConnectConfig): client start and lost authorization reports.
    /// </summary>
    public class MsRest
    {
        private static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        public static Uri BaseUri() => new Uri(RaConfig.Instance.AppConfig.ManagedConfig.ConnectConfig.ToString());

        /// <summary>
        /// The owner (provider) that the installer left in the corp storage, if any.
        /// </summary>
        public static Guid? GetOwnerIdFromStorage() =>
            Guid.TryParse(CorpOsObjects.Storage.GetBackupProviderIdExt(), out var ownerId) ? ownerId : null;

        /// <summary>
        /// Reports that the client started; before the machine is signed in, without a token.
        /// </summary>
        public void SendClientStart(string accessToken)
        {
            SendAsync("api/client/start", accessToken, ClientInfo()).GetAwaiter().GetResult();
        }

        public Task SendClientAuthLostAsync(string refreshToken)
        {
            var body = ClientInfo();
            body["refreshToken"] = refreshToken ?? string.Empty;
            return SendAsync("api/client/auth-lost", null, body);
        }

        private static JObject ClientInfo() => new JObject
        {
            ["providerId"] = RaConfig.Instance.ManagedSystemConfig.ProviderId,
            ["hardwareId"] = HardwareId.GetValue(),
            ["computerName"] = RaConfig.Instance.GetComputerName(),
            ["version"] = RaConfigStatic.ProductVersion?.ToString()
        };

        internal static async Task<string> SendAsync(string path, string accessToken, JObject body, HttpMethod method = null)
        {
            using var request = new HttpRequestMessage(method ?? HttpMethod.Post, new Uri(BaseUri(), path));
            if (!string.IsNullOrEmpty(accessToken)) request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            if (body != null) request.Content = new StringContent(body.ToString(Formatting.None), Encoding.UTF8, "application/json");
            HttpResponseMessage response;
            try
            {
                response = await Http.SendAsync(request);
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
            {
                throw new MsRestException($"{path}: {e.Message}");
            }
            using (response)
            {
                var text = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode) throw new MsRestException($"{path}: {(int)response.StatusCode} {text}", response.StatusCode);
                return text;
            }
        }
    }

    public class MsRestException : Exception
    {
        public HttpStatusCode? HttpStatusCode { get; }

        public MsRestException(string message, HttpStatusCode? httpStatusCode = null) : base(message)
        {
            HttpStatusCode = httpStatusCode;
        }
    }

    public class MsCredentials
    {
        public string UserName { get; }
        public string Password { get; }

        public MsCredentials(string userName, string password)
        {
            UserName = userName;
            Password = password;
        }
    }

    public static class MsUtils
    {
        /// <summary>
        /// A process that takes part in the managed system starts with the provider that the
        /// installer left in the corp storage, when its settings name none.
        /// </summary>
        public static void OnManagedSystemAwareProcessStart()
        {
            var config = RaConfig.Instance.ManagedSystemConfig;
            var stored = CorpOsObjects.Storage.GetProviderId();
            if (string.IsNullOrEmpty(config.ProviderId) && !string.IsNullOrEmpty(stored))
            {
                config.ProviderId = stored;
                RaConfig.Instance.Save();
            }
        }
    }
}
