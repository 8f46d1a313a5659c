using GalroLio.Common;
using OtpNet;
using Xunit;

namespace GalroLio.Tests;

/// <summary>
/// The settings that the app's options and address-book screens change, as their view models change
/// them, saved to the settings file and read back as the service (another process) reads them.
/// </summary>
public class UiSettingsTests : IDisposable
{
    private readonly string _saved;
    private readonly string _tempFile = Path.GetTempFileName();

    public UiSettingsTests()
    {
        var file = RaConfig.FileFullName();
        _saved = File.Exists(file) ? File.ReadAllText(file) : null;
        RaConfig.Dispose();
        if (File.Exists(file))
            File.Delete(file);
        RaConfig.Instance.Idle();
    }

    public void Dispose()
    {
        RaConfig.Dispose();
        File.Delete(_tempFile);
        if (_saved != null)
            File.WriteAllText(RaConfig.FileFullName(), _saved);
        else
            File.Delete(RaConfig.FileFullName());
    }

    private static RaConfig SaveAndReadBack()
    {
        RaConfig.Instance.Save();
        RaConfig.Dispose();
        RaConfig.Instance.Idle();
        return RaConfig.Instance;
    }

    [Fact]
    public void TheSecretOfThe2FaSetupIsKeptWhereTheServiceChecksCodes()
    {
        // Setup2FaControlVM: a copy of the parameters gets a new secret, its QR code and manual code.
        var parameters = new RaTwoFactorAuthParameters();
        RaConfig.Instance.ServerConfig.TwoFa.GetParameters().Copy(parameters);
        parameters.PrepareForSetup();
        var png = new GoogleAuthenticator(parameters).GenerateQrCode(out var manualCode);
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4));
        Assert.Null(RaConfig.Instance.ServerConfig.TwoFa.SecretCode);

        // SecurityOptionsControlVM on OK, then the options page's save.
        RaConfig.Instance.ServerConfig.TwoFa.AcceptParameters(parameters);
        RaConfig.Instance.ServerConfig.TwoFa.Enabled = true;
        var config = SaveAndReadBack();

        Assert.True(config.ServerConfig.TwoFa.EnabledExt);
        var code = new Totp(Base32Encoding.ToBytes(manualCode.Replace(" ", ""))).ComputeTotp();
        Assert.True(RaGoogleAuthenticator.Validate(code, out var error), error);

        Assert.Null(new GoogleAuthenticator(new RaTwoFactorAuthParameters()).GenerateQrCode(out _));
    }

    [Fact]
    public void BackupCodesAreGeneratedRegeneratedAndKept()
    {
        var codes = RaConfig.Instance.ServerConfig.TwoFa.AlternativeCodes;
        Assert.False(codes.ValidExists);
        var changes = 0;
        codes.DataChanged += (_, _) => changes++;

        codes.Generate();
        var first = codes.Codes.Select(c => c.Code).ToList();
        Assert.Equal(TwoFactorAuthAlternativeCodes.CodesCount, first.Distinct().Count());
        Assert.All(first, c => Assert.Matches("^[0-9]{8}$", c));
        Assert.All(first, c => Assert.Contains(c, codes.ToClipboardString()));

        codes.Generate();
        var second = codes.Codes.Select(c => c.Code).ToList();
        Assert.Equal(2, changes);
        Assert.Empty(first.Intersect(second));

        var config = SaveAndReadBack();
        Assert.True(config.ServerConfig.TwoFa.AlternativeCodes.ValidExists);
        Assert.Equal(second, config.ServerConfig.TwoFa.AlternativeCodes.Codes.Select(c => c.Code));
    }

    [Fact]
    public void AGeneratedCustomPasswordIsAcceptedByTheServiceWhileEnabled()
    {
        // CreatePasswordVM.RegeneratePassword, then SecurityOptionsVM.Save.
        var password = RaCustomPassword.GenerateNew().Password;
        Assert.Equal(RaCustomPassword.GeneratedLength, password.Length);
        Assert.NotEqual(password, RaCustomPassword.GenerateNew().Password);
        var passwords = RaConfig.Instance.ServerConfig.CustomPasswords;
        passwords.Enabled = true;
        passwords.RemoveAll();
        passwords.Add(new RaCustomPassword { Password = password });
        passwords.RecalcIsSet();

        var config = SaveAndReadBack();
        Assert.True(config.ServerConfig.CustomPasswords.IsSet);
        Assert.Equal(password, config.ServerConfig.CustomPasswords.GetFirst().Password);

        // Switched off on the page: the password is kept, and the service no longer asks for it.
        config.ServerConfig.CustomPasswords.Enabled = false;
        config.ServerConfig.CustomPasswords.RecalcIsSet();
        Assert.False(SaveAndReadBack().ServerConfig.CustomPasswords.IsSet);
    }

    [Fact]
    public void TheEndOfALoginBanIsReportedAfterTheSettingsWereReadAgain()
    {
        // LoginAttemptsInfoControlVM waits for the ban to end; the service's writes make the app read
        // the settings again, which replaces the object it subscribed on.
        var attempts = RaConfig.Instance.ServerConfig.Password.LoginAttempts;
        for (var i = 0; i < LoginAttemptsConfig.MaxFailures; i++)
            attempts.OnFail("test");
        Assert.True(attempts.AreBanned());
        using var ended = new ManualResetEventSlim();
        EventHandler handler = (_, _) => { if (!RaConfig.Instance.ServerConfig.Password.LoginAttempts.AreBanned()) ended.Set(); };
        attempts.OnUpdateEventHandler += handler;
        attempts.StartUnlockTracking();
        try
        {
            var config = SaveAndReadBack();
            Assert.NotSame(attempts, config.ServerConfig.Password.LoginAttempts);
            config.ServerConfig.Password.LoginAttempts.BannedUntil = DateTime.UtcNow.AddSeconds(1);
            Assert.True(ended.Wait(5000));
        }
        finally
        {
            attempts.StopUnlockTracking();
            attempts.OnUpdateEventHandler -= handler;
        }
    }

    [Fact]
    public void OptionsExportedToAMigrationFileAreImportedButNotThisComputersIdentity()
    {
        var config = RaConfig.Instance;
        config.ServerConfig.Id = "111222333";
        config.ServerConfig.GetRsaPublicKeyBase64(true);
        var key = config.ServerConfig.RsaPrivateKey;
        config.NetworkConfig.ProxyServerConfigMode = ProxyServerConfigMode.Manual;
        config.NetworkConfig.ProxyServerHost = "proxy.example";
        config.NetworkConfig.ProxyServerPort = "3128";
        config.ServerConfig.CustomPasswords.Add(new RaCustomPassword { Password = "only-one" });
        config.ClientConfig.ServersAddressBook.Add(new RaClientAddressBookItem { Id = "444555666", ContactName = "Office" }, true);
        config.Save();
        Assert.True(config.ExportToMigrationFile(_tempFile, out var message), message);

        // Another computer: its own id and key, other options.
        config.ServerConfig.Id = "777888999";
        config.ServerConfig.GetRsaPublicKeyBase64(true);
        config.NetworkConfig.ProxyServerConfigMode = ProxyServerConfigMode.None;
        config.ServerConfig.CustomPasswords.RemoveAll();
        config.ClientConfig.ServersAddressBook.Items.Clear();
        config.Save();
        var otherKey = config.ServerConfig.RsaPrivateKey;

        Assert.True(config.ImportFromMigrationFile(_tempFile, out message), message);
        config = SaveAndReadBack();
        Assert.Equal(ProxyServerConfigMode.Manual, config.NetworkConfig.ProxyServerConfigMode);
        Assert.Equal(("proxy.example", "3128"), (config.NetworkConfig.ProxyServerHost, config.NetworkConfig.ProxyServerPort));
        Assert.Equal("only-one", config.ServerConfig.CustomPasswords.GetFirst().Password);
        Assert.Equal("Office", config.ClientConfig.ServersAddressBook.GetItem("444555666").ContactName);
        Assert.Equal(("777888999", otherKey), (config.ServerConfig.Id, config.ServerConfig.RsaPrivateKey));
        Assert.NotEqual(key, otherKey);

        File.WriteAllText(_tempFile, "<AddressBook />");
        Assert.False(config.ImportFromMigrationFile(_tempFile, out message));
        Assert.False(string.IsNullOrEmpty(message));
    }

    [Fact]
    public void AnAddressBookIsSavedInTheSettingsAndReadBack()
    {
        // EditAddressBookControlVM.Validate: the id, and the key of a contact that requires encryption.
        var publicKey = new RaServerConfig().GetRsaPublicKeyBase64(true);
        var contact = new RaClientAddressBookItem
        {
            Id = "123 456 789", ContactName = "Home", Comment = "desk", IsEncryptionRequired = true, RsaPublicKeyBase64 = publicKey
        };
        Assert.True(RaServerConfig.IsValidId(contact.Id, out var error), error);
        Assert.True(RsaEncryption.ValidateBase64(contact.RsaPublicKeyBase64, out error), error);
        Assert.False(RaServerConfig.IsValidId("12345678", out error));
        Assert.False(RsaEncryption.ValidateBase64(publicKey.Substring(8), out error));

        // AddressBookControlVM.Apply: the stored items are replaced with copies.
        var book = RaConfig.Instance.ClientConfig.ServersAddressBook;
        book.Items.Clear();
        var copy = new RaClientAddressBookItem();
        contact.Copy(copy);
        book.Add(copy, true);
        var stored = SaveAndReadBack().ClientConfig.ServersAddressBook.GetItem("123 456 789");
        Assert.Equal(("Home", "desk", true, publicKey), (stored.ContactName, stored.Comment, stored.IsEncryptionRequired, stored.RsaPublicKeyBase64));
    }

    [Fact]
    public void BackupCodesGeneratedAfterASaveAreKeptByTheNextSave()
    {
        // Setup2FaAltCodesControlVM holds the codes' settings across the options page's saves.
        var codes = RaConfig.Instance.ServerConfig.TwoFa.AlternativeCodes;
        RaConfig.Instance.Save();
        Thread.Sleep(1000); // the settings file's watcher sees the save
        codes.Generate();
        Assert.Equal(codes.Codes.Select(c => c.Code), SaveAndReadBack().ServerConfig.TwoFa.AlternativeCodes.Codes.Select(c => c.Code));
    }

    [Fact]
    public void ABackupCodeAdmitsOnceAndIsKeptAsUsed()
    {
        var twoFa = RaConfig.Instance.ServerConfig.TwoFa;
        twoFa.SecretCode = "JBSWY3DPEHPK3PXP";
        twoFa.AlternativeCodes.Generate();
        var code = twoFa.AlternativeCodes.Codes[3].Code;
        SaveAndReadBack();

        // SioService.OnUnattendedAccessLogin2Fa's check, then again after the settings are read anew.
        Assert.True(RaGoogleAuthenticator.Validate(code, out var error), error);
        RaConfig.Dispose();
        RaConfig.Instance.Idle();
        Assert.True(RaConfig.Instance.ServerConfig.TwoFa.AlternativeCodes.Codes[3].IsUsed);
        Assert.False(RaGoogleAuthenticator.Validate(code, out error));
    }
}
