using System.Collections.Concurrent;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using GalroLio.Common;
using GalroLio.Common.Sd;
using GalroLio.CommonHelpers;
using GalroLio.DirectConnection;
using GalroLio.Log;
using JaldaNo;
using JaldaNo.Server;
using Newtonsoft.Json.Linq;
using Quobject.SocketIoClientDotNet.Client;
using Xunit;

namespace GalroLio.Tests;

/// <summary>
/// The service registers with the relay and the MBS stand-ins (stubs/start-servers.sh; ports 3000
/// and 3001 unless RELAY_PORT / MBS_PORT say otherwise) through its own UnattendedAccess and
/// RaManagedSystem.
/// </summary>
public class UnattendedAccessTests
{
    private static int Port(string variable, int port) => int.TryParse(Environment.GetEnvironmentVariable(variable), out var p) ? p : port;

    /// <summary>
    /// The settings as they were before the test changed them, in memory and in the file (the
    /// service saves a new id), for the tests after it.
    /// </summary>
    private static Action SaveSettings()
    {
        var json = Newtonsoft.Json.JsonConvert.SerializeObject(RaConfig.Instance);
        var file = File.Exists(RaConfig.FileFullName()) ? File.ReadAllText(RaConfig.FileFullName()) : null;
        return () =>
        {
            Newtonsoft.Json.JsonConvert.PopulateObject(json, RaConfig.Instance,
                new Newtonsoft.Json.JsonSerializerSettings { ObjectCreationHandling = Newtonsoft.Json.ObjectCreationHandling.Replace });
            if (file != null) File.WriteAllText(RaConfig.FileFullName(), file);
            else File.Delete(RaConfig.FileFullName());
        };
    }

    /// <summary>
    /// A client of the relay: it addresses the service by its id and keeps what comes back.
    /// </summary>
    private sealed class RelayClient : IDisposable
    {
        private Socket _socket;
        private readonly BlockingCollection<(string Event, JObject Data)> _answers = new();
        public readonly string ClientId = Guid.NewGuid().ToString("N");

        /// <summary>
        /// SocketIoClientDotNet now and then leaves a new socket unconnected until its timeout; like the
        /// service's reconnection, the client then tries again.
        /// </summary>
        public RelayClient()
        {
            for (var attempt = 0; attempt < 5; attempt++)
            {
                var connected = new ManualResetEventSlim();
                _socket = IO.Socket($"http://127.0.0.1:{RaConfig.Instance.AppConfig.ServerConnectConfig.Port}/",
                    new IO.Options { ForceNew = true, Reconnection = false, AutoConnect = false, Timeout = 3000, Transports = System.Collections.Immutable.ImmutableList.Create("websocket"), Query = new Dictionary<string, string> { ["role"] = "client" } });
                _socket.On(Socket.EVENT_CONNECT, () => connected.Set());
                foreach (var name in new[] { "SCKEYRESP", "SCUARESP", "SCUALOG2FAREQ", "SCUASTART" })
                    _socket.On(name, data => _answers.Add((name, (JObject)data)));
                _socket.Connect();
                if (connected.Wait(4000)) return;
                _socket.Off();
                _socket.Close();
            }
            throw new TimeoutException("no connection to the relay stand-in");
        }

        public void Send(string name, byte[] data) =>
            _socket.Emit(name, new JObject { ["serverId"] = RaConfig.Instance.ServerConfig.Id, ["clientId"] = ClientId, ["data"] = data });

        public byte[] Next(string name, int timeoutMs)
        {
            Assert.True(_answers.TryTake(out var answer, timeoutMs), name);
            Assert.Equal((name, ClientId), (answer.Event, (string)answer.Data["clientId"]));
            return answer.Data["data"]?.ToObject<byte[]>();
        }

        /// <summary>
        /// SCKEYREQ with the encrypted session key, asked until the service has registered its id
        /// and answers.
        /// </summary>
        public (bool Result, RaUaErrorCode Code) KeyExchange(byte[] encryptedKey)
        {
            var request = new ByteArrayBuilder();
            request.AppendString(ClientId, typeof(byte));
            request.AppendBytes(encryptedKey, typeof(int));
            for (var i = 0; i < 40 && _answers.Count == 0; i++)
            {
                Send("SCKEYREQ", request.Data());
                Thread.Sleep(500);
            }
            var reply = new ByteArrayExtractor(Next("SCKEYRESP", 0));
            var result = reply.GetBool();
            reply.GetString(typeof(int));
            return (result, (RaUaErrorCode)reply.GetInt());
        }

        public void Dispose() => _socket.Disconnect();
    }

    /// <summary>
    /// The session-key encryption as the client does it: nonce (12) | tag (16) | cipher text.
    /// </summary>
    private static byte[] Encrypt(byte[] key, byte[] data)
    {
        var result = new byte[28 + data.Length];
        RandomNumberGenerator.Fill(result.AsSpan(0, 12));
        using var aes = new AesGcm(key, 16);
        aes.Encrypt(result.AsSpan(0, 12), data, result.AsSpan(28), result.AsSpan(12, 16));
        return result;
    }

    private static byte[] Decrypt(byte[] key, byte[] data)
    {
        var result = new byte[data.Length - 28];
        using var aes = new AesGcm(key, 16);
        aes.Decrypt(data.AsSpan(0, 12), data.AsSpan(28), data.AsSpan(12, 16), result);
        return result;
    }

    /// <summary>
    /// A client's unattended access request (SCUAREQ) as the viewer makes it.
    /// </summary>
    private static byte[] AccessRequest(string clientId)
    {
        var request = new ByteArrayBuilder();
        request.AppendString(clientId, typeof(byte));
        request.AppendString(new RaSystemInfo(true).ToString(), typeof(short));
        request.AppendString(string.Empty, typeof(short));
        request.AppendString(new RaVersionInfo(true).ToString(), typeof(short));
        request.AppendString(new MibeLorUserIdentity { HardwareId = "client-hid" }.ToString(), typeof(short));
        return request.Data();
    }

    private static Action StartWithRelay()
    {
        var restore = SaveSettings();
        var config = RaConfig.Instance;
        config.ServerConfig.UnattendedAccessEnabled = true;
        config.ServerConfig.IsEncryptionRequired = true;
        config.ServerConfig.Id = null;
        config.ServerConfig.TwoFa.Enabled = true;
        config.ServerConfig.TwoFa.SecretCode = "JBSWY3DPEHPK3PXP";
        config.AppConfig.ServerConnectConfig.Host = "127.0.0.1";
        config.AppConfig.ServerConnectConfig.Port = Port("RELAY_PORT", 3000);
        // A connect that the socket library leaves hanging ends after this, and the service tries again.
        config.AppConfig.ServerConnectConfig.TimeoutSeconds = 5;
        // As the service does at its start.
        CommonOsObjects.Sync.Config(RaFolders.SyncPath());
        RaRsaEncryptions.Instance.Init();
        UnattendedAccess.Instance.OnStart();
        // The relay knows no empty id: the service takes a new one and registers again.
        Assert.True(Service.WaitUntil(() => config.ServerConfig.Id?.Length == 9, 30000));
        return () =>
        {
            UnattendedAccess.Instance.OnStop(false);
            restore();
        };
    }

    [Fact]
    public void ServiceRegistersWithTheRelayAndConfirmsAnEncryptedUnattendedAccessRequestAfterItsTwoFactorCode()
    {
        var stop = StartWithRelay();
        using var client = new RelayClient();
        try
        {
            using var rsa = RSA.Create();
            rsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(RaConfig.Instance.ServerConfig.GetRsaPublicKeyBase64(false)), out _);
            var sessionKey = RandomNumberGenerator.GetBytes(32);
            Assert.Equal((true, RaUaErrorCode.Success), client.KeyExchange(rsa.Encrypt(sessionKey, RSAEncryptionPadding.OaepSHA256)));

            client.Send("SCUAREQ", Encrypt(sessionKey, AccessRequest(client.ClientId)));

            // 2FA is on: the service asks for the code; a wrong one is refused, the current one confirms
            // at once (no password is set, nobody is logged on here).
            Assert.Null(client.Next("SCUALOG2FAREQ", 10000));
            (bool, RaUaErrorCode) SendCode(string code)
            {
                var login = new ByteArrayBuilder();
                login.AppendString(client.ClientId, typeof(byte));
                login.AppendString(code, typeof(byte));
                client.Send("SCUALOG2FARESP", Encrypt(sessionKey, login.Data()));
                var response = new ByteArrayExtractor(Decrypt(sessionKey, client.Next("SCUARESP", 10000)));
                return (response.GetBool(), (RaUaErrorCode)response.GetInt());
            }
            var totp = new OtpNet.Totp(OtpNet.Base32Encoding.ToBytes(RaConfig.Instance.ServerConfig.TwoFa.SecretCode));
            Assert.Equal((false, RaUaErrorCode.Invalid2FaCode), SendCode(((int.Parse(totp.ComputeTotp()) + 500000) % 1000000).ToString("D6")));
            Assert.Equal((true, RaUaErrorCode.Success), SendCode(totp.ComputeTotp()));
            // The app is started in the user's session or on the login screen; this machine has neither.
            var start = new ByteArrayExtractor(Decrypt(sessionKey, client.Next("SCUASTART", 20000)));
            Assert.False(start.GetBool());
            Assert.Equal(RaUaErrorCode.SessionNotFound, (RaUaErrorCode)start.GetInt());
        }
        finally
        {
            stop();
        }
    }

    [Fact]
    public void KeyExchangeIsRefusedWithoutAKeyOrWithAKeyForAnotherService()
    {
        var stop = StartWithRelay();
        try
        {
            using var other = RSA.Create(2048);
            using var client = new RelayClient();
            Assert.Equal((false, RaUaErrorCode.NoValidEncryptionKey), client.KeyExchange(Array.Empty<byte>()));
            Assert.Equal((false, RaUaErrorCode.NoValidEncryptionKey), client.KeyExchange(other.Encrypt(RandomNumberGenerator.GetBytes(32), RSAEncryptionPadding.OaepSHA256)));
        }
        finally
        {
            stop();
        }
    }

    [Fact]
    public void AfterTheSettingsAreReloadedWithoutAKeyTheKeyThatSrvSGivesIsTheOneTheKeyExchangeTakes()
    {
        // The service starts on its defaults (unattended access off), not on what the tests before left.
        RaConfig.Dispose();
        var service = Service.Start();
        var app = new ChannelClient();
        try
        {
            // The key that the service holds once a client has exchanged keys with it.
            RaRsaEncryptions.Instance.Init();

            // As the app saves the settings: unattended access on, encrypted, through the relay, and no key.
            var file = RaConfig.FileFullName();
            var settings = JObject.Parse(File.ReadAllText(file));
            settings["ServerConfig"]["UnattendedAccessEnabled"] = true;
            settings["ServerConfig"]["IsEncryptionRequired"] = true;
            settings["ServerConfig"]["RsaPrivateKey"] = null;
            settings["AppConfig"]["ServerConnectConfig"]["Host"] = "127.0.0.1";
            settings["AppConfig"]["ServerConnectConfig"]["Port"] = Port("RELAY_PORT", 3000);
            settings["AppConfig"]["ServerConnectConfig"]["TimeoutSeconds"] = 5;
            File.WriteAllText(file + ".app", settings.ToString());
            File.Move(file + ".app", file, true);
            Assert.True(Service.WaitUntil(() => RaConfig.Instance.ServerConfig.UnattendedAccessEnabled));

            Assert.True(app.Connect());
            var attach = new ByteArrayBuilder();
            attach.AppendInt(CommonOsObjects.App.CurrentSessionId);
            Assert.True(app.SendNetCommand(RaCommands.Srv.Attach, attach.Data()));
            var request = new ByteArrayBuilder();
            request.AppendString("OUT-TEST-RSA-PK", typeof(byte));
            Assert.True(app.SendNetCommand(RaCommands.Srv.GetSaRsaPubKey, request.Data()));
            var publicKey = new ByteArrayExtractor(app.WaitEvent("OUT-TEST-RSA-PK").Data).GetString(typeof(short));

            using var rsa = RSA.Create();
            rsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(publicKey), out _);
            using var client = new RelayClient();
            Assert.Equal((true, RaUaErrorCode.Success), client.KeyExchange(rsa.Encrypt(RandomNumberGenerator.GetBytes(32), RSAEncryptionPadding.OaepSHA256)));
            // The settings file keeps that key again.
            Assert.Equal(RaConfig.Instance.ServerConfig.RsaPrivateKey, (string)JObject.Parse(File.ReadAllText(file))["ServerConfig"]["RsaPrivateKey"]);
        }
        finally
        {
            app.NetDisconnect();
            Service.Stop(service);
        }
    }

    [Fact]
    public void AServiceStoppedWhileAStartWaitsForTheUsersSessionRunsOn()
    {
        RaLoggerConfig.InitAppLog(false);
        var stop = StartWithRelay();
        RaConfig.Instance.ServerConfig.IsEncryptionRequired = false;
        RaConfig.Instance.ServerConfig.TwoFa.Enabled = false;
        using var client = new RelayClient();
        Assert.Equal((true, RaUaErrorCode.Success), client.KeyExchange(Array.Empty<byte>()));
        client.Send("SCUAREQ", AccessRequest(client.ClientId));
        Assert.True(new ByteArrayExtractor(client.Next("SCUARESP", 10000)).GetBool());

        // No helper runs here, so the start waits for the login screen's session; the service stops meanwhile.
        stop();
        // The start then ends without a session, and its result has nowhere to go: the process lives on.
        Assert.True(Service.WaitUntil(() =>
        {
            AppLog.Instance.Flush();
            return File.Exists(AppLog.Instance.FileFullName) && File.ReadAllText(AppLog.Instance.FileFullName).Contains($"StartApplication({client.ClientId}): SessionNotFound");
        }, 30000));
    }

    [Fact]
    public void AnUnattendedStartIsAnsweredOnceTheEngineRegistersAndItsSessionHelperStartsAndOutlivesALockQuery()
    {
        // The login screen's helper (run true): nobody is logged on here.
        using var sd = new SdHelper(true);
        var stop = StartWithRelay();
        // Neither a key nor a code: the request is confirmed at once.
        RaConfig.Instance.ServerConfig.IsEncryptionRequired = false;
        RaConfig.Instance.ServerConfig.TwoFa.Enabled = false;
        AppLog.Instance.Flush();
        var log = AppLog.Instance.FileFullName;
        var logged = File.Exists(log) ? File.ReadAllBytes(log).Length : 0;
        using var client = new RelayClient();
        try
        {
            Assert.Equal((true, RaUaErrorCode.Success), client.KeyExchange(Array.Empty<byte>()));
            client.Send("SCUAREQ", AccessRequest(client.ClientId));
            Assert.True(new ByteArrayExtractor(client.Next("SCUARESP", 10000)).GetBool());

            // The engine registers, the start is answered, and the engine starts the session in the helper.
            var start = new ByteArrayExtractor(client.Next("SCUASTART", 20000));
            Assert.Equal((true, RaUaErrorCode.None), (start.GetBool(), (RaUaErrorCode)start.GetInt()));
            Assert.True(Service.WaitUntil(() =>
            {
                AppLog.Instance.Flush();
                return Encoding.UTF8.GetString(File.ReadAllBytes(log)[logged..]).Contains("SdDataProcessor.Start");
            }), "the helper's session started");

            // The service's channel is the helper's last client: a lock query over it leaves the helper running.
            sd.Client.NetDisconnect();
            Assert.True(SdFiles.Instance.IsProcessSessionLocked(sd.Data.ProcessId, out _));
            Assert.False(sd.Run.Wait(1000));
        }
        finally
        {
            RaServer.Instance.CoreDisposeInternal("test end");
            stop();
            sd.Client.Connect(Path.Combine(RaFolders.SdPath(), sd.Data.UnixFileName));
        }
    }

    /// <summary>
    /// What the MBS stand-in's operator side (POST /invoke) gets back from the machine for an
    /// ExecuteCommand, asked until the machine has registered.
    /// </summary>
    private static JObject ExecuteCommand(string commandName, JObject arguments)
    {
        using var http = new HttpClient();
        var request = new JObject { ["method"] = "ExecuteCommand", ["args"] = new JObject { ["commandName"] = commandName, ["arguments"] = arguments.ToString() } };
        for (var i = 0; i < 40; i++)
        {
            var response = http.PostAsync($"http://127.0.0.1:{RaConfig.Instance.AppConfig.ManagedConfig.ConnectConfig.Port}/invoke",
                new StringContent(request.ToString(), Encoding.UTF8, "application/json")).Result;
            var answer = JObject.Parse(response.Content.ReadAsStringAsync().Result);
            if (answer["callId"] != null)
                return JObject.Parse((string)(answer["result"] ?? answer["error"]));
            Thread.Sleep(500);
        }
        throw new TimeoutException("the machine did not register with the MBS stand-in");
    }

    private static JObject Credentials(string password) =>
        new JObject { ["Credentials"] = new JObject { ["Login"] = "admin@customer.example", ["Pass"] = password } };

    [Fact]
    public void ServiceRegistersWithTheMbsAndAnAccountEditSignsInAndImportsTheAccountsSettings()
    {
        var restore = SaveSettings();
        var config = RaConfig.Instance;
        config.ManagedSystemConfig.ProviderId = Guid.NewGuid().ToString();
        config.ManagedSystemConfig.IsActive = true;
        config.ServerConfig.PreventIncomingConnection = false;
        config.ServerConfig.JoinSessionMode = JoinSessionMode.UserConfirmation;
        config.AppConfig.ManagedConfig.ConnectConfig.Host = "127.0.0.1";
        config.AppConfig.ManagedConfig.ConnectConfig.Port = Port("MBS_PORT", 3001);
        config.AppConfig.ManagedConfig.ConnectConfig.TimeoutSeconds = 5;

        RaManagedSystem.Instance.OnStart();
        try
        {
            Assert.Equal("Invalid request ID", (string)ExecuteCommand("GetAsyncResult", new JObject { ["RequestId"] = "unknown" })["ErrorMessage"]);
            // A setup link that the download can't take ends the install with an error.
            var install = ExecuteCommand("InstallApp", new JObject { ["LinkToSetup"] = "ftp://127.0.0.1/setup.sh", ["IsAsync"] = true, ["Timeout"] = 3000 });
            if (install["RequestId"] != null)
                install = ExecuteCommand("GetAsyncResult", new JObject { ["RequestId"] = install["RequestId"], ["TimeoutMilliseconds"] = 3000 });
            Assert.Equal("Internal error", (string)install["ErrorMessage"]);
            // A sign-in cancels the settings download that the registration started; that one starts first.
            Thread.Sleep(500);
            Assert.Equal("Method execution failed", (string)ExecuteCommand("EditAccount", Credentials("wrong"))["ErrorMessage"]);
            Assert.False(RaManagedSystem.Instance.IsAuthorized);

            Assert.Equal(0, (int)ExecuteCommand("EditAccount", Credentials("stand-in-password"))["ResultCode"]);
            Assert.True(RaManagedSystem.Instance.IsAuthorized);
            // The account prescribes PIN-only joining (stubs/sio-servers/data/settings.json).
            Assert.True(Service.WaitUntil(() => config.ServerConfig.JoinSessionMode == JoinSessionMode.PinCodeOnly));
        }
        finally
        {
            RaManagedSystem.Instance.OnStop();
            File.Delete(GalroLio.Common.ManagedSystem.MsTokensManager.FileName());
            restore();
        }
    }
}
