using System.Collections.Concurrent;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using GalroLio.Common;
using GalroLio.CommonHelpers;
using JaldaNo;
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
    /// A client of the relay that asks the service for key exchanges (SCKEYREQ) with the given
    /// encrypted session keys, each until the service has registered its id and answers.
    /// </summary>
    private static List<(bool Result, RaUaErrorCode Code)> KeyExchange(params byte[][] encryptedKeys)
    {
        var answers = new BlockingCollection<JObject>();
        var client = IO.Socket($"http://127.0.0.1:{RaConfig.Instance.AppConfig.ServerConnectConfig.Port}/",
            new IO.Options { ForceNew = true, Reconnection = false, Transports = System.Collections.Immutable.ImmutableList.Create("websocket"), Query = new Dictionary<string, string> { ["role"] = "client" } });
        client.On("SCKEYRESP", data => answers.Add((JObject)data));
        try
        {
            return encryptedKeys.Select(encryptedKey =>
            {
                var clientId = Guid.NewGuid().ToString("N");
                var request = new ByteArrayBuilder();
                request.AppendString(clientId, typeof(byte));
                request.AppendBytes(encryptedKey, typeof(int));
                JObject answer = null;
                for (var i = 0; i < 40 && answer == null; i++)
                {
                    client.Emit("SCKEYREQ", new JObject { ["serverId"] = RaConfig.Instance.ServerConfig.Id, ["clientId"] = clientId, ["data"] = request.Data() });
                    answers.TryTake(out answer, 500);
                }

                Assert.NotNull(answer);
                Assert.Equal(clientId, (string)answer["clientId"]);
                var reply = new ByteArrayExtractor((byte[])answer["data"]);
                var result = reply.GetBool();
                reply.GetString(typeof(int));
                return (result, (RaUaErrorCode)reply.GetInt());
            }).ToList();
        }
        finally
        {
            client.Disconnect();
        }
    }

    private static Action StartWithRelay(string serverId)
    {
        var restore = SaveSettings();
        var config = RaConfig.Instance;
        config.ServerConfig.UnattendedAccessEnabled = true;
        config.ServerConfig.IsEncryptionRequired = true;
        config.ServerConfig.Id = serverId;
        config.AppConfig.ServerConnectConfig.Host = "127.0.0.1";
        config.AppConfig.ServerConnectConfig.Port = Port("RELAY_PORT", 3000);
        RaRsaEncryptions.Instance.Init();
        UnattendedAccess.Instance.OnStart();
        return () =>
        {
            UnattendedAccess.Instance.OnStop(false);
            restore();
        };
    }

    [Fact]
    public void ServiceRegistersWithTheRelayUnderANewIdAndTakesAnEncryptedSessionKey()
    {
        var stop = StartWithRelay(null);
        try
        {
            using var rsa = RSA.Create();
            rsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(RaConfig.Instance.ServerConfig.GetRsaPublicKeyBase64(false)), out _);
            // The relay knows no empty id: the service takes a new one and registers again.
            Assert.True(Service.WaitUntil(() => RaConfig.Instance.ServerConfig.Id?.Length == 9));

            Assert.Equal((true, RaUaErrorCode.Success), KeyExchange(rsa.Encrypt(RandomNumberGenerator.GetBytes(32), RSAEncryptionPadding.OaepSHA256)).Single());
        }
        finally
        {
            stop();
        }
    }

    [Fact]
    public void KeyExchangeIsRefusedWithoutAKeyOrWithAKeyForAnotherService()
    {
        var config = RaConfig.Instance;
        var stop = StartWithRelay(null);
        try
        {
            Assert.True(Service.WaitUntil(() => config.ServerConfig.Id?.Length == 9));
            using var other = RSA.Create(2048);
            var results = KeyExchange(Array.Empty<byte>(), other.Encrypt(RandomNumberGenerator.GetBytes(32), RSAEncryptionPadding.OaepSHA256));
            Assert.All(results, result => Assert.Equal((false, RaUaErrorCode.NoValidEncryptionKey), result));
        }
        finally
        {
            stop();
        }
    }

    [Fact]
    public void ServiceRegistersWithTheMbsAndAnswersItsInvocations()
    {
        var restore = SaveSettings();
        var config = RaConfig.Instance;
        config.ManagedSystemConfig.ProviderId = Guid.NewGuid().ToString();
        config.ManagedSystemConfig.IsActive = true;
        config.ServerConfig.PreventIncomingConnection = false;
        config.AppConfig.ManagedConfig.ConnectConfig.Host = "127.0.0.1";
        config.AppConfig.ManagedConfig.ConnectConfig.Port = Port("MBS_PORT", 3001);

        RaManagedSystem.Instance.OnStart();
        try
        {
            using var http = new HttpClient();
            JObject answer = null;
            // The stand-in sends the invocation to the machine that registered, once there is one.
            for (var i = 0; i < 40 && answer?["callId"] == null; i++)
            {
                var response = http.PostAsync($"http://127.0.0.1:{config.AppConfig.ManagedConfig.ConnectConfig.Port}/invoke",
                    new StringContent("{\"method\":\"NoSuchMethod\"}", Encoding.UTF8, "application/json")).Result;
                answer = JObject.Parse(response.Content.ReadAsStringAsync().Result);
                if (answer["callId"] == null) Thread.Sleep(500);
            }

            Assert.Equal("Unknown method", (string)answer["error"]);
        }
        finally
        {
            RaManagedSystem.Instance.OnStop();
            restore();
        }
    }
}
