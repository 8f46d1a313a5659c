using GalroLio.Common;
using JaldaNo;
using Xunit;

namespace GalroLio.Tests;

public class AutoUpdateTests : IClassFixture<RunningService>
{
    [Fact]
    public void TheServicesUpdateCheckDownloadsAndRunsTheNewerReleasesSetup()
    {
        // Needs the stand-in servers: the product info names a newer release and its setup, which
        // records each run.
        const string runs = "/tmp/galrolio-stubs/setup-runs.log";
        var before = File.Exists(runs) ? File.ReadAllLines(runs).Length : 0;
        var update = RaConfig.Instance.AppFeaturesConfig.UpdateConfig;
        Assert.True(update.ModeAuto);
        update.IsDebug = true;
        try
        {
            // As the service stops and starts it: in debug, the first check comes after 30 s.
            AutoUpdate.Instance.OnStop();
            AutoUpdate.Instance.OnStart();
            Assert.True(Service.WaitUntil(() => File.Exists(runs) && File.ReadAllLines(runs).Length > before, 60000), "the setup ran");
            Assert.Contains($"{RaConfigStatic.ProductAlias}-setup-", File.ReadAllLines(runs)[before]);
        }
        finally
        {
            update.IsDebug = false;
        }
    }
}
