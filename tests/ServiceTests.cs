using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using GalroLio.Common;
using GalroLio.CommonHelpers;
using GalroLio.DirectConnection;
using JaldaNo;
using JaldaNo.Server;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GalroLio.Tests;

/// <summary>
/// A client on a local channel: the app's side of srv-s by default, or the engine's side of a
/// session helper's channel. Requests carry their reply command first; other commands are kept as
/// events.
/// </summary>
internal class ChannelClient : RaNetClientLocalBase
{
    public readonly BlockingCollection<BinaryCommand> Events = new();
    private readonly SyncBinaryRequests _sync;

    public ChannelClient(RaChannelConnectionType type = RaChannelConnectionType.ServiceInternal) : base(new RaChannelConnectionIdentity(type), "TestApp")
    {
        _sync = new SyncBinaryRequests(ClsName, (c, d, r) => SendNetCommand(c, d));
    }

    public bool Connect(string fileName = null) => NetConnect(fileName ?? Path.Combine(RaFolders.ServicePath(), "srv-s"));

    /// <summary>
    /// Sends the command with its reply command first, then the fields that add writes.
    /// </summary>
    public ByteArrayExtractor Request(string command, Action<ByteArrayBuilder> add = null)
    {
        var id = SyncBinaryRequest.GetNewId();
        var builder = new ByteArrayBuilder();
        builder.AppendString(id, typeof(byte));
        add?.Invoke(builder);
        return new ByteArrayExtractor(_sync.ExecuteRequest(command, id, builder.Data(), 5000));
    }

    /// <summary>
    /// Without fields the command goes without data.
    /// </summary>
    public void Send(string command, Action<ByteArrayBuilder> add = null)
    {
        var builder = new ByteArrayBuilder();
        add?.Invoke(builder);
        SendNetCommand(command, add == null ? null : builder.Data());
    }

    public BinaryCommand WaitEvent(string command)
    {
        while (Events.TryTake(out var e, 10000))
            if (e.Command == command)
                return e;
        throw new TimeoutException(command);
    }

    protected override void OnNetCommand(object sender, NetCommandEventArgs e)
    {
        var c = e.NetCommand.BinaryCommand;
        if (SyncBinaryRequest.ParseId(c.Command))
            _sync.OnResponse(c.Command, c.Data);
        else
            Events.Add(c);
    }
}

internal static class Service
{
    public static bool WaitUntil(Func<bool> condition, int timeoutMs = 15000)
    {
        var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
        while (!condition())
        {
            if (DateTime.UtcNow > end)
                return false;
            Thread.Sleep(50);
        }
        return true;
    }

    private static string _savedSettings;

    /// <summary>
    /// Starts on the default settings; Stop puts back the ones found.
    /// </summary>
    public static ServiceAppControl Start()
    {
        var file = RaConfig.FileFullName();
        if (File.Exists(file))
        {
            _savedSettings = File.ReadAllText(file);
            File.Delete(file);
        }
        // As a process of the app does: sync objects under the product's folder.
        CommonOsObjects.Sync.Config(RaFolders.SyncPath());
        var service = new ServiceAppControl();
        service.OnStart(Array.Empty<string>());
        Assert.True(CommonOsObjects.Sync.SyncEventWait(RaConfigStatic.ServiceStartedEventName, 20000), "started event");
        return service;
    }

    public static void Stop(ServiceAppControl service)
    {
        var settings = typeof(RaConfig).GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
        var servicesSettings = settings.GetValue(null);
        service.OnStop();
        Assert.True(WaitUntil(() => !RaServiceClient.ServiceIsRunning() && !File.Exists(Path.Combine(RaFolders.ServicePath(), "srv-m"))), "stopped");
        // The stop sequence ends by disposing the service's settings; the next start must not race it.
        // A settings change still being handled may read them anew just after.
        Assert.True(WaitUntil(() => settings.GetValue(null) != servicesSettings), "settings disposed");
        // As its process would end: the stopped service takes no more settings changes.
        var changed = (Delegate)typeof(RaConfig).GetField(nameof(RaConfig.Changed), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
        foreach (var handler in changed?.GetInvocationList() ?? Array.Empty<Delegate>())
            if (handler.Target == service)
                RaConfig.Changed -= (RaConfig.ConfigChangedDelegate)handler;
        if (_savedSettings != null)
            File.WriteAllText(RaConfig.FileFullName(), _savedSettings);
        _savedSettings = null;
    }
}

public class ServiceStartStopTests
{
    [Fact]
    public void StartSetsTheStartedEventAndOpensBothChannelsStopReleasesThem()
    {
        var service = Service.Start();
        Assert.True(RaServiceClient.ServiceIsRunning());
        Assert.True(RaServiceClient.Instance.Idle());
        var app = new ChannelClient();
        Assert.True(app.Connect());
        Assert.True(Service.WaitUntil(() => RaServer.Instance.NetInUse));

        Service.Stop(service);

        Assert.True(Service.WaitUntil(() => !app.NetConnected && !RaServiceClient.Instance.NetConnected));
        Assert.False(new ChannelClient().Connect());
        Assert.False(RaServiceClient.Instance.Idle());
    }
}

public class RunningService : IDisposable
{
    public readonly ServiceAppControl Control = Service.Start();

    public void Dispose() => Service.Stop(Control);
}

public class ServiceJobTests : IClassFixture<RunningService>
{
    private static string DefaultDisconnectMode() =>
        new ByteArrayExtractor(RaServiceClient.Instance.ExecuteRequest("GetDefUDM")).GetString(typeof(byte));

    [Fact]
    public void SrvMAnswersTheAppsRequests()
    {
        var client = RaServiceClient.Instance;
        Assert.Equal(RaServer.Instance.OpenedPort, new ByteArrayExtractor(client.ExecuteRequest("GetRaSrvPort")).GetInt());
        Assert.Equal(UnattendedAccess.Instance.GetDefaultDisconnectMode().ToString(), DefaultDisconnectMode());
        Assert.Equal(UnattendedAccess.Instance.GetConnectionInfo(),
            new ByteArrayExtractor(client.ExecuteRequest("GetCmdLineConnInf")).GetString(typeof(int)));
        Assert.False(client.MsIsAuthorized());

        // TermInConn has no reply; the channel serves on.
        Assert.True(client.SendNetCommand("TermInConn"));
        Assert.Equal(RaServer.Instance.OpenedPort, new ByteArrayExtractor(client.ExecuteRequest("GetRaSrvPort")).GetInt());
    }

    [Fact]
    public void SrvMLeavesAnUnknownCommandUnansweredAndServesOn()
    {
        Assert.Throws<SyncBinaryRequestException>(() => RaServiceClient.Instance.ExecuteRequest("NoSuchCommand", null, 1000));
        Assert.Equal(UnattendedAccess.Instance.GetDefaultDisconnectMode().ToString(), DefaultDisconnectMode());
    }

    [Fact]
    public void SrvSAnswersStateAndIdentityAndPassesTheEnginesEventsOn()
    {
        var app = new ChannelClient();
        Assert.True(app.Connect());
        try
        {
            var state = app.Request(RaCommands.Srv.GetServerState);
            Assert.Equal((int)SioState.Disconnected, state.GetInt());
            Assert.Null(app.Request(RaCommands.Srv.GetServerIdentity).GetString(typeof(int)));

            var start = new ByteArrayBuilder();
            start.AppendInt(CommonOsObjects.App.CurrentSessionId);
            Assert.True(app.SendNetCommand(RaCommands.Srv.Start, start.Data()));

            Assert.Equal((int)SioState.Connecting, new ByteArrayExtractor(app.WaitEvent("OUT-SRV-STATE-CHG").Data).GetInt());
            Assert.Equal((int)SioState.Connected, new ByteArrayExtractor(app.WaitEvent("OUT-SRV-STATE-CHG").Data).GetInt());
            var identityEvent = new ByteArrayExtractor(app.WaitEvent("OUT-SRV-ID-CHG").Data).GetString(typeof(int));
            Assert.Equal((int)SioState.Connected, app.Request(RaCommands.Srv.GetServerState).GetInt());
            Assert.Equal(identityEvent, app.Request(RaCommands.Srv.GetServerIdentity).GetString(typeof(int)));
        }
        finally
        {
            RaServer.Instance.CoreDisposeInternal("test end");
            app.NetDisconnect();
        }
    }

    private class FailingAppStart : IServerUaEventsHandler
    {
        public int Starts;

        public void EnsureApplicationStart(bool onSecureDesktop, int dstSessionId)
        {
            Interlocked.Increment(ref Starts);
            throw new InvalidOperationException("the app did not start");
        }

        public void RestartApplication(bool onSecureDesktop, int dstSessionId) => EnsureApplicationStart(onSecureDesktop, dstSessionId);
        public void OnIncomingConnectionDeclined() { }
        public void ProcessDisconnectModeMacOs() { }
    }

    [Fact]
    public void AnAppStartThatFailsLeavesTheNextStartRequestServed()
    {
        var handler = new FailingAppStart();
        var saved = RaServer.Instance.UaEventsHandler;
        RaServer.Instance.UaEventsHandler = handler;
        try
        {
            RaServer.Instance.OnEnsureAppRequest(1);
            Assert.True(Service.WaitUntil(() => handler.Starts == 1));
            Assert.True(Service.WaitUntil(() => { RaServer.Instance.OnRestartAppRequest(1); return handler.Starts >= 2; }));
        }
        finally
        {
            RaServer.Instance.UaEventsHandler = saved;
        }
    }

    [Fact]
    public void ASettingsChangeReachesUnattendedAccess()
    {
        var file = RaConfig.FileFullName();
        var original = File.ReadAllText(file);
        var relay = new TcpListener(IPAddress.IPv6Any, 0);
        relay.Server.DualMode = true;
        relay.Start();
        try
        {
            // As the app saves the settings: unattended access on, the relay on this machine.
            var settings = JObject.Parse(original);
            settings["ServerConfig"]["UnattendedAccessEnabled"] = true;
            settings["AppConfig"]["ServerConnectConfig"]["Host"] = "localhost";
            settings["AppConfig"]["ServerConnectConfig"]["Port"] = ((IPEndPoint)relay.LocalEndpoint).Port;
            File.WriteAllText(file + ".app", settings.ToString());
            File.Move(file + ".app", file, true);

            var accepted = relay.AcceptTcpClientAsync();
            Assert.True(accepted.Wait(20000), "unattended access connected to the configured relay");
            accepted.Result.Dispose();
        }
        finally
        {
            File.WriteAllText(file + ".app", original);
            File.Move(file + ".app", file, true);
            Assert.True(Service.WaitUntil(() => !RaConfig.Instance.ServerConfig.UnattendedAccessEnabled));
            relay.Stop();
        }
    }

    [Fact]
    public void ATruncatedCommandIsDroppedAndTheChannelServesOn()
    {
        // A command whose data lacks the reply id: the handler fails, nothing is answered.
        Assert.True(RaServiceClient.Instance.SendNetCommand("GetRaSrvPort", Array.Empty<byte>()));

        // A frame cut off by a client that then goes away.
        using (var raw = new Socket(AddressFamily.Unix, SocketType.Stream, ProtocolType.Unspecified))
        {
            raw.Connect(new UnixDomainSocketEndPoint(Path.Combine(RaFolders.ServicePath(), "srv-m")));
            var identity = new ByteArrayBuilder();
            identity.AppendByte((byte)RaChannelConnectionType.Local);
            identity.AppendString(null, typeof(byte));
            raw.Send(new BinaryCommand(NetChannel.IdentityCommand, identity.Data()).ToFrame());
            var frame = new BinaryCommand("GetRaSrvPort", new byte[40]).ToFrame();
            raw.Send(frame.AsSpan(0, frame.Length / 2));
        }

        Assert.Equal(RaServer.Instance.OpenedPort, new ByteArrayExtractor(RaServiceClient.Instance.ExecuteRequest("GetRaSrvPort")).GetInt());
    }

    [Fact]
    public void AClientThatDropsIsReleasedAndTheChannelTakesTheNext()
    {
        var dropped = new Socket(AddressFamily.Unix, SocketType.Stream, ProtocolType.Unspecified);
        dropped.Connect(new UnixDomainSocketEndPoint(Path.Combine(RaFolders.ServicePath(), "srv-s")));
        var identity = new ByteArrayBuilder();
        identity.AppendByte((byte)RaChannelConnectionType.ServiceInternal);
        identity.AppendString(null, typeof(byte));
        dropped.Send(new BinaryCommand(NetChannel.IdentityCommand, identity.Data()).ToFrame());
        Assert.True(Service.WaitUntil(() => RaServer.Instance.NetInUse));

        dropped.Close();
        Assert.True(Service.WaitUntil(() => !RaServer.Instance.NetInUse));

        var app = new ChannelClient();
        Assert.True(app.Connect());
        Assert.Equal((int)SioState.Disconnected, app.Request(RaCommands.Srv.GetServerState).GetInt());
        app.NetDisconnect();
    }
}

public class ServiceRulesTests
{
    [Fact]
    public void LoginsAreBannedAfterFiveFailuresInARowAndOnlyAKnownPasswordPasses()
    {
        var attempts = new LoginAttemptsConfig();
        for (var i = 0; i < LoginAttemptsConfig.MaxFailures - 1; i++)
            attempts.OnFail("test");
        attempts.OnSuccess();
        for (var i = 0; i < LoginAttemptsConfig.MaxFailures - 1; i++)
            attempts.OnFail("test");
        Assert.False(attempts.AreBanned());
        attempts.OnFail("test");
        Assert.True(attempts.AreBanned());

        var passwords = new CustomPasswordsConfig();
        Assert.False(passwords.Validate("secret"));
        passwords.Add(new RaCustomPassword { Password = "secret" });
        Assert.True(passwords.Validate("secret"));
        Assert.False(passwords.Validate("Secret"));
        Assert.False(passwords.Validate(null));
    }

    [Fact]
    public void AnUnreadableSettingsFileLeavesTheDefaultsAndASaveWritesItAnew()
    {
        var file = RaConfig.FileFullName();
        var saved = File.Exists(file) ? File.ReadAllText(file) : null;
        RaConfig.Dispose();
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, "{ not json");
            RaConfig.Instance.Idle();
            Assert.False(RaConfig.Instance.ServerConfig.UnattendedAccessEnabled);
            Assert.Equal(3000, RaConfig.Instance.AppConfig.ServerConnectConfig.Port);

            RaConfig.Instance.ServerConfig.IsEncryptionRequired = true;
            RaConfig.Instance.Save();
            Assert.True((bool)JObject.Parse(File.ReadAllText(file))["ServerConfig"]["IsEncryptionRequired"]);
        }
        finally
        {
            RaConfig.Dispose();
            if (saved != null)
                File.WriteAllText(file, saved);
            else
                File.Delete(file);
        }
    }
}
