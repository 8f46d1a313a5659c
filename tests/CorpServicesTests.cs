using System.IO.Compression;
using System.Text.Json;
using GalroLio.Common;
using GalroLio.CorpServices;
using GalroLio.CorpServices.Activation;
using GalroLio.CorpServices.Feedback;
using GalroLio.CorpServices.Promo.WebServices;
using GalroLio.CorpServices.Properties;
using GalroLio.Log;
using Xunit;

namespace GalroLio.Tests;

/// <summary>
/// Corp services (005) through RaLicense, RaFeedbackHelper and the generated clients, against the
/// stand-in servers that stubs/start-servers.sh starts (.ci/run does).
/// </summary>
public class CorpServicesTests : IDisposable
{
    private static readonly string LicenseFile = Path.Combine(RaFolders.DataPath(), "license.xml");
    private const string ReceivedDir = "/tmp/galrolio-stubs/received";
    private readonly RaLicense _license = RaLicense.Instance;

    public CorpServicesTests() => Dispose();

    public void Dispose()
    {
        if (File.Exists(LicenseFile))
            File.Delete(LicenseFile);
        _license.ClearCachedLicenseInfo();
    }

    private static string Support(string text) => string.Format(text, RaConfigStatic.SupportEmail);

    [Fact]
    public void OnlineActivationIsRefusedWithTheClientsMessage()
    {
        Assert.False(_license.ActivateLicense("user@example.org", Guid.NewGuid().ToString(), out var message));
        Assert.Equal(Support(Resources.strActivationFailed2), message);
        Assert.False(File.Exists(LicenseFile));
        Assert.False(_license.IsLicensed);
    }

    [Fact]
    public void TrialAndFreewareRequestsAreRefused()
    {
        var trial = new ActivationParameters { ProductId = _license.GetProductId(), Email = "user@example.org" };
        Assert.False(_license.ActivateTrial(trial));
        Assert.Equal(Support(Resources.strTrialKeyHasBeenAlreadyRequested), trial.OutMessage);

        var free = new ActivationParameters { ProductId = _license.GetFreewareProductId(), Email = "user@example.org", IsFreeware = true };
        Assert.False(_license.ActivateFreeware(free));
        Assert.Equal(Support(Resources.strFreewareActivationFailed), free.OutMessage);
        Assert.False(File.Exists(LicenseFile));
    }

    [Fact]
    public void ReleaseAnswersWithTheServersErrorAndKeepsTheLocalState()
    {
        _license.SaveLicenseXml("<License />");
        Assert.Equal(ActivationErrorCodes.LicenseKeyDoesNotExist, _license.ReleaseLicense());
        Assert.True(File.Exists(LicenseFile));
    }

    [Fact]
    public void TrialStatusWithoutLicenceFileIsNotExistsAndAForcedCheckFails()
    {
        Assert.Equal(TrialCheckStatus.NotExists, _license.GetTrialStatus());
        Assert.False(_license.IsTrial);
        Assert.Equal(0, _license.TrialDaysLeft());
        Assert.False(_license.IsAuthorizedToRun(false, out _, out var expired));
        Assert.False(expired);

        // Forced: the trial is requested from the licence server, which refuses.
        Assert.Equal(TrialCheckStatus.Failed, _license.CheckAndActivateTrialKey());
        Assert.False(_license.IsProMode);
    }

    private string LicenseXml(string productId = null, string type = "Commercial", string version = null, string extra = "") =>
        $"<License><ProductID>{productId ?? _license.GetProductId()}</ProductID><Type>{type}</Type>" +
        $"<ProductVersion>{version ?? _license.GetProductVersion()}</ProductVersion>{extra}" +
        $"<Signature>{Convert.ToBase64String(new byte[128])}</Signature></License>";

    [Fact]
    public void OfflineLicenceWhoseSignatureDoesNotVerifyIsRefused()
    {
        Assert.False(_license.ActivateOffline(LicenseXml(extra: "<Expires>2099-01-01</Expires>"), out var message));
        Assert.Equal(string.Empty, message);
        Assert.False(File.Exists(LicenseFile));
        Assert.False(_license.IsLicensed);
    }

    [Fact]
    public void OfflineLicenceChecksPickTheirMessages()
    {
        Assert.False(_license.ActivateOffline(LicenseXml(productId: Guid.NewGuid().ToString()), out var message));
        Assert.Equal(Support(Resources.strActivationFailed3), message);

        Assert.False(_license.ActivateOffline(LicenseXml(extra: "<Expires>2020-01-01</Expires>"), out message));
        Assert.Equal(Resources.strActivationLicenseExpired, message);

        Assert.False(_license.ActivateOffline(LicenseXml(type: "Trial", extra: "<Expires>2020-01-01</Expires>"), out message));
        Assert.Equal(Resources.strTrialPeriodHasExpired, message);

        // Another version, a date that doesn't parse, no signature: refused without a message.
        Assert.False(_license.ActivateOffline(LicenseXml(version: "0.0.0.1"), out message));
        Assert.False(_license.ActivateOffline(LicenseXml(extra: "<Created>not a date</Created>"), out message));
        Assert.False(_license.ActivateOffline(LicenseXml().Replace("Signature", "Sig"), out message));
        Assert.Equal(string.Empty, message);
        Assert.False(File.Exists(LicenseFile));
    }

    [Fact]
    public void ActivationStopsBeforeTheServerForAKeyThatIsNoGuid()
    {
        Assert.False(_license.ActivateLicense("user@example.org", "ABCD-1234", out var message));
        Assert.Equal(Resources.strLicenseActivationInvalidLicenseKey, message);
    }

    [Fact]
    public void ActivationErrorMessagesFollowTheFlagPriority()
    {
        Assert.Equal(Resources.strActivationFailed_InvalidEmail,
            _license.GetActivationErrorMessage(ActivationErrorCodes.EmailDoesNotMatch | ActivationErrorCodes.UnexpectedError));
        Assert.Equal(Support(Resources.strActivationFailedResetLimit), _license.GetActivationErrorMessage(ActivationErrorCodes.ResetLimitAchieved));
        Assert.Equal(string.Format(Resources.strErrorInLicenseActivation, ActivationErrorCodes.NothingToReset),
            _license.GetActivationErrorMessage(ActivationErrorCodes.NothingToReset));
    }

    [Fact]
    public void OfflineActivationRequestIsTwoEncryptedPartsActivationFirst()
    {
        var request = _license.GetOfflineActivationRequestEncrypted(new OfflineActivationParameters { Email = "user@example.org" });

        var parts = request.Split('|');
        Assert.Equal(2, parts.Length);
        var activationInfo = $"<activationInfo Email=\"user@example.org\" ProductID=\"{RaConfigStatic.ProductId}\" " +
            $"ProductVersion=\"{RaConfigStatic.ProductVersion}\" LicenseKey=\"{Guid.Empty}\" Serial=\"{HardwareId.GetValue()}\" " +
            "LicenseType=\"Trial\" xmlns=\"activationInfo\" />";
        Assert.Equal(EncryptUtils.EncryptData(activationInfo), parts[0]);
        Assert.Equal(0, Convert.FromBase64String(parts[1]).Length % 8);
    }

    [Theory]
    [InlineData("user@example.org", true)]
    [InlineData("user.example.org", false)]
    public void IsEmailAddress(string value, bool expected)
    {
        Assert.Equal(expected, AbstractLicenseActivation.IsEmailAddress(value));
    }

    [Theory]
    [InlineData("key {3f1c8a52-6d0e-4b7a-9c21-5e8d7f4a2b90} inside", true)]
    [InlineData("3f1c8a52-6d0e-4b7a-9c21", false)]
    [InlineData(null, false)]
    public void IsGuid(string value, bool expected)
    {
        Assert.Equal(expected, AbstractLicenseActivation.IsGuid(value));
    }

    [Fact]
    public void CheckSignRefusesMalformedSignatures()
    {
        Assert.False(AbstractLicenseActivation.CheckSign("data", "not base64!"));
    }

    [Fact]
    public void FeedbackReportReachesTheServiceWithItsZipAndEncryptedHardwareId()
    {
        var logDir = Directory.CreateTempSubdirectory("galrolio-feedback-log").FullName;
        AppLog.Instance.Init(Path.Combine(logDir, "app.log"), null);
        AppLog.Instance.Info("TEST", "a line to send");
        AppLog.Instance.Flush();
        var text = "report " + Guid.NewGuid();
        try
        {
            var result = new RaFeedbackHelper().SendReport(new UserDefinedFeedbackConfig
            { UserName = "User", Email = "user@example.org", Text = text, AttachLogs = true });
            Assert.Equal(FeedbackHelperBase.SendReportResult.Success, result);
        }
        finally
        {
            AppLog.Instance.Stop();
            Directory.Delete(logDir, true);
        }

        var received = Directory.GetFiles(ReceivedDir, "*.json")
            .Select(f => JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(f)))
            .Single(r => r.GetValueOrDefault("message") == text);
        Assert.Equal("SubmitNotRegistered5", received["operation"]);
        Assert.Equal(RaConfigStatic.ProductAlias, received["alias"]);
        Assert.Equal(EncryptUtils.EncryptData(HardwareId.GetValue()), received["serial"]);
        using var zip = new ZipArchive(new MemoryStream(Convert.FromBase64String(received["data"])));
        Assert.Equal(new[] { "SystemInfo.txt", "app.log" }, zip.Entries.Select(e => e.Name).OrderBy(n => n, StringComparer.Ordinal));
        using var log = new StreamReader(zip.GetEntry("app.log").Open());
        Assert.Contains("a line to send", log.ReadToEnd());
    }

    [Fact]
    public async Task PromoTextComesBackByAliasAndPosition()
    {
        using var client = new promoSoapClient(promoSoapClient.EndpointConfiguration.promoSoap);
        var first = await client.GetPromoLineTextV2Async(new GetPromoLineTextV2Request(RaConfigStatic.ProductAlias));
        Assert.Contains("GalroLio", first.GetPromoLineTextV2Result);
        Assert.Equal(0, first.pos);

        var next = await client.GetPromoLineTextByPositionV2Async(new GetPromoLineTextByPositionV2Request(RaConfigStatic.ProductAlias, first.pos + 1));
        Assert.Equal(1, next.pos);
        Assert.NotEqual(first.GetPromoLineTextV2Result, next.GetPromoLineTextByPositionV2Result);
    }

    [Fact]
    public void ProductInfoComesBackAndAnUnknownProductGivesNull()
    {
        var info = ProductInformation.GetProductInfo(new ProductInfoParameters { ProductId = RaConfigStatic.ProductId, Alias = RaConfigStatic.ProductAlias });
        Assert.Equal(Guid.Parse(RaConfigStatic.ProductId), info.productID);
        Assert.False(string.IsNullOrEmpty(info.lastVersion));
        Assert.Equal(info.productPurchaseUrl, _license.GetBuyLink());

        Assert.Null(ProductInformation.GetProductInfo(new ProductInfoParameters { ProductId = Guid.NewGuid().ToString(), Alias = "other" }));
    }

    [Fact]
    public void BackupCredentialsEncryptThenDecryptAndRefuseTamperedData()
    {
        var encryption = new MacBackupCredEncryption();
        var encrypted = encryption.Encrypt("0secret password");
        Assert.Equal("0secret password", encryption.Decrypt(encrypted));

        var bytes = Convert.FromBase64String(encrypted);
        bytes[0] ^= 1;
        Assert.ThrowsAny<Exception>(() => encryption.Decrypt(bytes));
    }
}
