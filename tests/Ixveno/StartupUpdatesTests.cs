using Ixveno.Tests.Settings;
using Settings;
using Ixveno.Tests.UpdateController;
using static Ixveno.Tests.UpdateController.AppCastFolder;
using Controller = FenleNex.Win.SharedDependencies.UpdateController.UpdateController;

namespace Ixveno.Tests.Ixveno;

[Collection(TemporaryAppData.Collection)]
public class StartupUpdatesTests
{
    [Fact]
    public async Task TheStartCountsTheUpdatesOnlyWhenItsSettingAsks()
    {
        using var folder = new AppCastFolder();
        folder.WriteAppCast("updates.xml", ("Ixveno", Newer, new DateTime(2025, 6, 1), "https://example.invalid/new.exe", ""));
        var controller = new Controller();
        controller.Initialize("Ixveno", SettingProvider.Instance.AppReleaseType, folder.FileUrl("updates.xml"), folder.FileUrl("updates.xml"), PublicKey, Older);
        var setting = SettingProvider.Instance.GetSetting("CheckForUpdatesOnStartupEnabled");
        SettingProvider.Instance.AvailableUpdatesCount = 0;

        setting.SetValue(false);
        try
        {
            await StartupBase.CountAvailableUpdatesAsync(controller);
            Assert.Equal(0, SettingProvider.Instance.AvailableUpdatesCount);
        }
        finally
        {
            setting.DeleteValue();
        }

        await StartupBase.CountAvailableUpdatesAsync(controller);
        Assert.Equal(1, SettingProvider.Instance.AvailableUpdatesCount);
        SettingProvider.Instance.AvailableUpdatesCount = 0;
    }
}
