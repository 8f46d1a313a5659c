using System.Collections.Concurrent;
using System.Reflection;
using GalroLio.Common;
using GalroLio.CommonHelpers;
using GalroLio.Server;
using JaldaNo.Server;
using Xunit;

namespace GalroLio.Tests;

/// <summary>
/// An events handler that keeps each call with its arguments and answers with the type's default.
/// </summary>
public class EventsRecorder : DispatchProxy
{
    public readonly BlockingCollection<(string Name, object[] Args)> Calls = new();
    public Func<string, object> Answer = name => null;

    public static EventsRecorder Create(out ICoreServerEventsHandler handler)
    {
        handler = Create<ICoreServerEventsHandler, EventsRecorder>();
        return (EventsRecorder)(object)handler;
    }

    protected override object Invoke(MethodInfo method, object[] args)
    {
        Calls.Add((method.Name, args));
        var parameters = method.GetParameters();
        for (var i = 0; i < parameters.Length; i++)
            if (parameters[i].IsOut && parameters[i].ParameterType.GetElementType().IsValueType)
                args[i] = Activator.CreateInstance(parameters[i].ParameterType.GetElementType());
        return Answer(method.Name) ?? (method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null);
    }

    public object[] Wait(string name)
    {
        while (Calls.TryTake(out var call, 10000))
            if (call.Name == name)
                return call.Args;
        throw new TimeoutException(name);
    }
}

public class CoreServerClientTests : IClassFixture<RunningService>
{
    [Fact]
    public void WithTheServiceTheAppsEngineIsTheServicesOverSrvS()
    {
        Assert.False(CoreServerFactory.Create(false).IsExternal);
        var server = CoreServerFactory.Create(RaServiceClient.ServiceIsRunning());
        Assert.True(server.IsExternal);
        var events = EventsRecorder.Create(out var handler);
        server.SetEventsHandler(handler);
        try
        {
            Assert.Equal(SioState.Disconnected, server.GetServerState());

            // A configuration change as the app makes it: a new id, saved; the engine starts under it.
            server.ChangeId();
            RaConfig.Instance.Save();
            Assert.True(server.Start(CommonOsObjects.App.CurrentSessionId));
            Assert.Equal(SioState.Connecting, events.Wait(nameof(ICoreServerEventsHandler.SioServerStateChanged))[0]);
            Assert.Equal(SioState.Connected, events.Wait(nameof(ICoreServerEventsHandler.SioServerStateChanged))[0]);
            var identity = (SioServerIdentity)events.Wait(nameof(ICoreServerEventsHandler.SioServerIdentityChanged))[0];
            Assert.Equal(RaConfig.Instance.ServerConfig.Id, identity.Credentials.Id);
            Assert.NotEmpty(identity.RsaPublicKeyBase64);
            Assert.Equal(SioState.Connected, server.GetServerState());
            Assert.Equal(identity.Credentials.Password, server.GetServerIdentity().Credentials.Password);

            server.ResetPassword();
            var reset = (SioServerIdentity)events.Wait(nameof(ICoreServerEventsHandler.SioServerIdentityChanged))[0];
            Assert.Equal(reset.Credentials.Password, server.GetServerIdentity().Credentials.Password);
            Assert.Empty(server.GetActiveIncomingConnections());

            // An invitation handed out by the service's engine, for a day.
            server.GenerateInvitation(InvitationType.Normal, InvitationDirection.Direct,
                new RaInvitationLifetime { LifetimeInterval = { Value = 1, Units = TimeUnits.TimeUnitsEnum.Days } });
            var generated = events.Wait(nameof(ICoreServerEventsHandler.OnGenerateInvitationResponse));
            Assert.True((bool)generated[0]);
            var invitation = (Invitation)generated[1];
            Assert.True(Invitation.IsInvitationId(invitation.Id));

            // Kept in the settings as the app keeps it, it resolves (typed as shown) to this machine; an unknown id doesn't.
            RaConfig.Instance.ServerConfig.LastInvitationsList.Add(invitation);
            RaConfig.Instance.Save();
            server.ResolveInvitation(invitation.Id.Insert(8, "-").Insert(4, "-").ToLowerInvariant());
            var resolved = events.Wait(nameof(ICoreServerEventsHandler.OnResolveInvitationResponse));
            Assert.Equal(new object[] { true, InvitationDirection.Direct, InvitationType.Normal, RaConfig.Instance.ServerConfig.Id },
                resolved.Take(4).ToArray());
            Assert.Equal(invitation.EndDate, (DateTime?)resolved[6]);
            server.ResolveInvitation("ZZZZ-ZZZZ-ZZZZ");
            Assert.False((bool)events.Wait(nameof(ICoreServerEventsHandler.OnResolveInvitationResponse))[0]);

            // The service asks the app to confirm a client; the app's answer comes back.
            events.Answer = name => name == nameof(ICoreServerEventsHandler.ConfirmIncomingConnection) ? true : null;
            var client = new IncomingConnection { ClientId = "client-1" };
            client.Unattended.JoinSessionMode.IsSet = true;
            client.Unattended.JoinSessionMode.Mode = JoinSessionMode.UserConfirmation;
            Assert.True(RaServer.Instance.ConfirmIncomingConnection(client, out _, out _));
            Assert.Equal("client-1", ((IncomingConnection)events.Wait(nameof(ICoreServerEventsHandler.ConfirmIncomingConnection))[0]).ClientId);

            // The service's engine stops: the app sees it off the relay.
            RaServer.Instance.CoreDisposeInternal("test end");
            Assert.Equal(SioState.Disconnected, events.Wait(nameof(ICoreServerEventsHandler.SioServerStateChanged))[0]);
        }
        finally
        {
            RaServer.Instance.CoreDisposeInternal("test end");
            server.Terminate(false);
        }
    }
}

public class InvitationTests
{
    [Fact]
    public void AnInvitationLinkGivesItsIdAndAMeetingIdIsFormattedAndValidated()
    {
        var invitation = new Invitation(InvitationType.Normal, "KLMNPQRSTU45");
        var id = Invitation.ExtractIdFromLink(" " + invitation.Link.ToLowerInvariant() + " ");
        Assert.Equal(invitation.Id, id);
        Assert.True(Invitation.IsInvitationId(id));
        Assert.Null(Invitation.ValidateInvitationId(invitation.Link));
        Assert.NotNull(Invitation.ValidateInvitationId("ABCD-EFGH-JK2O"));
        Assert.NotNull(Invitation.ValidateInvitationId(""));
        Assert.Equal(invitation, Invitation.FromString(invitation.ToString()));
        Assert.NotEqual(invitation, new Invitation(InvitationType.Meeting, invitation.Id));

        Assert.Equal("123-456-7890", Invitation.FormatMeetingId("1234567890"));
        Assert.True(Invitation.IsMeetingId("123 456-7890"));
        Assert.Null(Invitation.ValidateMeetingId("123-456-7890"));
        Assert.NotNull(Invitation.ValidateMeetingId("123456789"));
        Assert.Equal("1234567890", new Invitation(InvitationType.Meeting, "1234567890").MeetingId);
        Assert.Null(invitation.MeetingId);
    }

    [Fact]
    public void TheInvitationsListKeepsOneOfEachIdAndDropsTheExpired()
    {
        var list = new RaInvitationsConfigList();
        var expired = new Invitation(InvitationType.Normal, "AAAAAAAAAAAA") { EndDate = DateTime.Now.AddMinutes(-1) };
        list.Add(expired);
        var invitation = new Invitation(InvitationType.Normal, "BBBBBBBBBBBB") { EndDate = DateTime.Now.AddHours(1) };
        list.Add(invitation);
        var again = list.Add(invitation);
        Assert.Same(again, Assert.Single(list.Items));
        Assert.Same(again, list.GetItem(new Invitation(InvitationType.Normal, "BBBBBBBBBBBB")));
        Assert.Null(list.GetItem(expired));
    }
}

public class ChatTests
{
    [Fact]
    public void AMessageIsKeptInItsChatAndOneTypedHereGoesToItsServer()
    {
        var chats = new RaChats();
        var chatId = RaChatId.Encode("123456789", "1234567890");
        ChatDataEventArgs sent = null;
        chats.OnOutgoingMessage += (s, e) => sent = e;

        chats.AddIncomingMessage(new RaChatMessage { ChatId = chatId, ComputerName = "client", Text = "hello" });
        Assert.True(chats.ChatExists(chatId));
        Assert.Equal("hello", Assert.Single(chats.GetChat(chatId).Messages).Text);

        chats.OnTypeNotification(new RaChatTypeNotification { ChatId = chatId, ComputerName = "client", StartedButStopped = true });
        Assert.Contains("client", chats.GetChat(chatId).TypingComputerNames);
        chats.AddIncomingMessage(new RaChatMessage { ChatId = chatId, ComputerName = "client", Text = "again" });
        Assert.Empty(chats.GetChat(chatId).TypingComputerNames);

        chats.AddOutgoingMessage(chatId, "host", "hi");
        Assert.Equal("123456789", sent.GetServerId());
        Assert.Equal("1234567890", chats.GetChat(chatId).MeetingId);
        Assert.Equal(3, chats.GetChat(chatId).Messages.Count);

        chats.DeleteChat(chatId);
        Assert.False(chats.ChatExists(chatId));
    }

    [Fact]
    public void AChatsHistoryIsSavedOnceAndOnlyWhenItHasNewMessages()
    {
        var chats = new RaChats();
        var chatId = "chat-test-" + Guid.NewGuid().ToString("N");
        var file = Path.Combine(RaChats.HistoryPath(), chatId + ".txt");
        chats.AddChat(chatId);
        chats.ConditionalSaveChats();
        Assert.False(File.Exists(file));
        try
        {
            chats.AddOutgoingMessage(chatId, "host", "one");
            chats.ConditionalSaveChat(chatId);
            chats.ConditionalSaveChat(chatId);
            chats.AddIncomingMessage(new RaChatMessage { ChatId = chatId, ComputerName = "client", Text = "two" });
            chats.ConditionalSaveChats();
            var lines = File.ReadAllLines(file);
            Assert.Equal(2, lines.Length);
            Assert.EndsWith("> host: one", lines[0]);
            Assert.EndsWith("< client: two", lines[1]);
        }
        finally
        {
            File.Delete(file);
        }
    }
}

public class StartParameterTests
{
    [Fact]
    public void TheAppReadsTheCommandTheServiceMakesForTheManagedSystem()
    {
        RaConfig.Instance.ServerConfig.GenerateNewId();
        var args = new AccessRequestArgs { ProviderInfo = new ProviderInfo { ProviderId = "provider" } };
        var command = StartWithSpecifiedServer.Instance.GenerateManagedShellCommand(args);
        StartParameter(command.Substring(command.IndexOf("/server:")).Split(' '));
        Assert.True(StartWithSpecifiedServer.Instance.ToBeUsed());
        Assert.Equal(RaConfig.Instance.ServerConfig.Id, StartWithSpecifiedServer.Instance.ServerId);
        Assert.True(StartWithSpecifiedServer.Instance.IsManaged);
        Assert.False(StartWithSpecifiedServer.Instance.IsGeneralAccess);

        StartParameter(new[] { Invitation.LinkBase + "ABCD-EFGH-JK23" });
        Assert.True(StartWithInvitation.Instance.ToBeUsed());
        Assert.True(StartWithInvitation.Instance.ResolveRequired);
        Assert.Equal("ABCDEFGHJK23", StartWithInvitation.Instance.InvitationId);
        StartParameter(new[] { "not an id" });
        Assert.False(StartWithInvitation.Instance.ToBeUsed());
    }

    private static void StartParameter(string[] args)
    {
        StartWithSpecifiedServer.Instance.Clear();
        StartWithInvitation.Instance.Clear();
        StartWithParameter.InitFromCommandLine(args);
    }
}
