using System.Collections.Concurrent;
using System.Reflection;
using System.Security.Cryptography;
using GalroLio.MacOsApi;
using GalroLio.MacOsApi.CoreGraphics;
using Xunit;

namespace GalroLio.Tests;

public class MacOsApiTests
{
    [Fact]
    public void FourCharCodePacksBigEndianBothWaysAndRejectsOtherLengths()
    {
        Assert.Equal(0x70736E20, FourCharCode.IntFromString("psn "));
        Assert.Equal("aevt", FourCharCode.StringFromInt(0x61657674));
        Assert.Equal("rlgo", FourCharCode.StringFromInt(FourCharCode.IntFromString("rlgo")));
        Assert.Equal(0, FourCharCode.IntFromString("slp"));
        Assert.Equal(0, FourCharCode.IntFromString(null));
    }

    [Fact]
    public void DisplayChangeFlagsFormatAsNamesInDeclarationOrder()
    {
        var flags = CGDisplayChangeSummaryFlags.SetModeFlag | CGDisplayChangeSummaryFlags.BeginConfigurationFlag
                    | CGDisplayChangeSummaryFlags.DesktopShapeChangedFlag;

        Assert.Equal("BeginConfigurationFlag, SetModeFlag, DesktopShapeChangedFlag",
            CGDisplayChangeSummaryFlagsHelper.GetAsString(flags));
        Assert.Equal("", CGDisplayChangeSummaryFlagsHelper.GetAsString(CGDisplayChangeSummaryFlags.Zero));
    }

    [Fact]
    public void Pbkdf2KeyMatchesRfc6070AndTakesTheEmptySaltItsCallerPasses()
    {
        using var sha1 = SHA1.Create();

        // RFC 6070, test case 3: P = "password", S = "salt", c = 4096, dkLen = 20.
        Assert.Equal("4b007901b765489abead49d926f721d065a429c1",
            Convert.ToHexStringLower(PBKDF2.Key("password", "salt"u8.ToArray(), 4096, sha1)));
        Assert.Equal(20, PBKDF2.Key("password", Array.Empty<byte>(), 100, sha1).Length);
    }

    [Fact]
    public void TerminalCommandCapturesBashOutput()
    {
        var terminal = new TerminalCommand("/bin/bash");

        Assert.Equal("one two\n", terminal.Run("-c \"echo one two\"", true));
        Assert.Equal(string.Empty, terminal.Run("-c \"echo one two\"", false));
    }

    [Fact]
    public void LoginWindowReportsCompletedForTheInitiatedActionAtNoReturn()
    {
        // Subscribe keeps the handler even though registering with notify fails off macOS; the
        // notifications are then delivered as the native callback would deliver them.
        var received = new BlockingCollection<(LoginWindowNotifications.Type, LoginWindowNotifications.Status)>();
        var notifications = new LoginWindowNotifications();
        notifications.Subscribe((type, status) => received.Add((type, status)));
        MethodInfo onItem = typeof(LoginWindowNotifications).GetMethod("OnItemNotification", BindingFlags.NonPublic | BindingFlags.Instance);

        (LoginWindowNotifications.Type, LoginWindowNotifications.Status) Post(string name)
        {
            onItem.Invoke(notifications, new object[] { "com.apple.system.loginwindow." + name });
            Assert.True(received.TryTake(out var item, 5000));
            return item;
        }

        Assert.Equal((LoginWindowNotifications.Type.SHUTDOWN_INITIATED, LoginWindowNotifications.Status.Initiated), Post("shutdownInitiated"));
        Assert.Equal((LoginWindowNotifications.Type.SHUTDOWN_INITIATED, LoginWindowNotifications.Status.COMPLETED), Post("logoutNoReturn"));
        Post("logoutInitiated");
        Assert.Equal((LoginWindowNotifications.Type.LOGOUT_INITIATED, LoginWindowNotifications.Status.Cancelled), Post("logoutcancelled"));
        Assert.Equal((LoginWindowNotifications.Type.Unknown, LoginWindowNotifications.Status.COMPLETED), Post("logoutNoReturn"));
        notifications.Unsubscribe();
    }
}
