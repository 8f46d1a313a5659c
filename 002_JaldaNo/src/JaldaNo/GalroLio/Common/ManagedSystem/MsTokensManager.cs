using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using GalroLio.Common.ManagedSystem.OAuth2;
using GalroLio.CorpServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GalroLio.Common.ManagedSystem
{
    /// <summary>
    /// The OAuth2 tokens of this machine's managed-system account: signed in with the account's
    /// credentials (password grant), renewed with the refresh token, kept in a file under
    /// RaFolders.ServicePath() that the app may also write (then OnRefreshTokenExternalChange).
    /// </summary>
    public class MsTokensManager : IDisposable
    {
        private static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        private readonly object _lock = new object();
        private FileSystemWatcher _watcher;
        private Tokens _tokens = new Tokens();

        public event EventHandler OnNewAccessToken;
        public event EventHandler OnRefreshTokenExternalChange;

        private class Tokens
        {
            public string AccessToken;
            public string RefreshToken;
            public DateTime AccessTokenExpiresUtc;
        }

        public MsTokensManager()
        {
            Reload();
            Watch();
        }

        public static string FileName() => Path.Combine(RaFolders.ServicePath(), "ms-tokens.json");

        public string AccessTokenValue
        {
            get { lock (_lock) return _tokens.AccessToken; }
        }

        public string RefreshTokenValue
        {
            get { lock (_lock) return _tokens.RefreshToken; }
        }

        /// <summary>
        /// The access token while it has not expired, else null.
        /// </summary>
        public string AccessTokenValidatedValue
        {
            get { lock (_lock) return _tokens.AccessTokenExpiresUtc > DateTime.UtcNow ? _tokens.AccessToken : null; }
        }

        public void Reload()
        {
            lock (_lock) _tokens = Read() ?? new Tokens();
        }

        public void Clear()
        {
            lock (_lock)
            {
                _tokens = new Tokens();
                File.Delete(FileName());
            }
        }

        public async Task<bool> UpdateAccountAsync(MsCredentials credentials, CancellationToken cancellationToken)
        {
            await RequestTokensAsync(new Dictionary<string, string>
            {
                ["grant_type"] = "password",
                ["username"] = credentials.UserName,
                ["password"] = credentials.Password
            }, cancellationToken);
            return true;
        }

        /// <summary>
        /// A valid access token, renewed with the refresh token when it has expired; null without a
        /// refresh token or when cancelled.
        /// </summary>
        public async Task<string> GetAccessTokenAsync(CancellationToken cancellationToken)
        {
            var valid = AccessTokenValidatedValue;
            if (valid != null) return valid;
            var refreshToken = RefreshTokenValue;
            if (string.IsNullOrEmpty(refreshToken) || cancellationToken.IsCancellationRequested) return null;
            await RequestTokensAsync(new Dictionary<string, string>
            {
                ["grant_type"] = "refresh_token",
                ["refresh_token"] = refreshToken
            }, cancellationToken);
            return AccessTokenValidatedValue;
        }

        public void Dispose()
        {
            _watcher?.Dispose();
            _watcher = null;
        }

        private async Task RequestTokensAsync(Dictionary<string, string> form, CancellationToken cancellationToken)
        {
            form["client_id"] = HardwareId.GetValue();
            HttpResponseMessage response;
            try
            {
                response = await Http.PostAsync(new Uri(MsRest.BaseUri(), "oauth2/token"), new FormUrlEncodedContent(form), cancellationToken);
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
            {
                throw new MsTokenException(e.Message, false);
            }
            using (response)
            {
                var text = await response.Content.ReadAsStringAsync(cancellationToken);
                JObject answer;
                try
                {
                    answer = JObject.Parse(text);
                }
                catch (JsonReaderException)
                {
                    throw new MsTokenException(text, false, response.StatusCode);
                }
                if (!response.IsSuccessStatusCode)
                    throw new MsTokenException((string)answer["error_description"] ?? (string)answer["error"], (string)answer["error"] == "invalid_grant", response.StatusCode);
                lock (_lock)
                {
                    _tokens = new Tokens
                    {
                        AccessToken = (string)answer["access_token"],
                        RefreshToken = (string)answer["refresh_token"] ?? _tokens.RefreshToken,
                        AccessTokenExpiresUtc = DateTime.UtcNow.AddSeconds(((int?)answer["expires_in"] ?? 3600) - 30)
                    };
                    Write(_tokens);
                }
            }
            OnNewAccessToken?.Invoke(this, EventArgs.Empty);
        }

        private static Tokens Read()
        {
            try
            {
                return File.Exists(FileName()) ? JsonConvert.DeserializeObject<Tokens>(File.ReadAllText(FileName())) : null;
            }
            catch (Exception e) when (e is IOException || e is JsonException)
            {
                return null;
            }
        }

        private static void Write(Tokens tokens)
        {
            Directory.CreateDirectory(RaFolders.ServicePath());
            File.WriteAllText(FileName(), JsonConvert.SerializeObject(tokens));
            if (!OperatingSystem.IsWindows()) File.SetUnixFileMode(FileName(), UnixFileMode.UserRead | UnixFileMode.UserWrite);
        }

        /// <summary>
        /// A refresh token that another process wrote replaces this one.
        /// </summary>
        private void Watch()
        {
            Directory.CreateDirectory(RaFolders.ServicePath());
            _watcher = new FileSystemWatcher(RaFolders.ServicePath(), Path.GetFileName(FileName()));
            FileSystemEventHandler changed = (s, e) =>
            {
                var read = Read();
                bool external;
                lock (_lock)
                {
                    external = read != null && read.RefreshToken != _tokens.RefreshToken;
                    if (external) _tokens = read;
                }
                if (external) OnRefreshTokenExternalChange?.Invoke(this, EventArgs.Empty);
            };
            _watcher.Changed += changed;
            _watcher.Created += changed;
            _watcher.EnableRaisingEvents = true;
        }
    }
}
