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
    /// The settings as they were before the test changed them in memory, for the tests after it.
    /// </summary>
    private static void Restore(string json) => Newtonsoft.Json.JsonConvert.PopulateObject(json, RaConfig.Instance,
        new Newtonsoft.Json.JsonSerializerSettings { ObjectCreationHandling = Newtonsoft.Json.ObjectCreationHandling.Replace });

    [Fact]
    public void ServiceRegistersWithTheRelayAndTakesAnEncryptedSessionKey()
    {
        var config = RaConfig.Instance;
        var saved = Newtonsoft.Json.JsonConvert.SerializeObject(config);
        config.ServerConfig.UnattendedAccessEnabled = true;
        config.ServerConfig.IsEncryptionRequired = true;
        config.ServerConfig.GenerateNewId();
        config.AppConfig.ServerConnectConfig.Host = "127.0.0.1";
        config.AppConfig.ServerConnectConfig.Port = Port("RELAY_PORT", 3000);
        RaRsaEncryptions.Instance.Init();
        using var rsa = RSA.Create();
        rsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(config.ServerConfig.GetRsaPublicKeyBase64(false)), out _);

        UnattendedAccess.Instance.OnStart();
        var answers = new BlockingCollection<JObject>();
        var client = IO.Socket($"http://127.0.0.1:{config.AppConfig.ServerConnectConfig.Port}/",
            new IO.Options { ForceNew = true, Reconnection = false, Transports = System.Collections.Immutable.ImmutableList.Create("websocket"), Query = new Dictionary<string, string> { ["role"] = "client" } });
        client.On("SCKEYRESP", data => answers.Add((JObject)data));
        try
        {
            var clientId = Guid.NewGuid().ToString("N");
            var request = new ByteArrayBuilder();
            request.AppendString(clientId, typeof(byte));
            request.AppendBytes(rsa.Encrypt(RandomNumberGenerator.GetBytes(32), RSAEncryptionPadding.OaepSHA256), typeof(int));
            // Asked until the service has registered its id with the relay.
            JObject answer = null;
            for (var i = 0; i < 40 && answer == null; i++)
            {
                client.Emit("SCKEYREQ", new JObject { ["serverId"] = config.ServerConfig.Id, ["clientId"] = clientId, ["data"] = request.Data() });
                answers.TryTake(out answer, 500);
            }

            Assert.NotNull(answer);
            Assert.Equal(clientId, (string)answer["clientId"]);
            var reply = new ByteArrayExtractor((byte[])answer["data"]);
            var result = reply.GetBool();
            var error = reply.GetString(typeof(int));
            Assert.True(result, error);
            Assert.Equal((int)RaUaErrorCode.Success, reply.GetInt());
        }
        finally
        {
            client.Disconnect();
            UnattendedAccess.Instance.OnStop(false);
            Restore(saved);
        }
    }

    [Fact]
    public void ServiceRegistersWithTheMbsAndAnswersItsInvocations()
    {
        var config = RaConfig.Instance;
        var saved = Newtonsoft.Json.JsonConvert.SerializeObject(config);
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
            Restore(saved);
        }
    }
}
