using System.ComponentModel;
using Enabled.EnabledByUser;
using Resources.Types;
using Settings;

namespace Ixveno.Tests.Settings;

[Collection(TemporaryAppData.Collection)]
public class SettingProviderTests
{
    [Fact]
    public void PlainBoolReadsItsDefaultUntilStored()
    {
        var setting = SettingProvider.Instance.GetSetting("CheckForUpdatesOnStartupEnabled");
        setting.DeleteValue();
        Assert.True(setting.GetValue<bool>());

        setting.SetValue(false);
        Assert.False(setting.GetValue<bool>());
        setting.DeleteValue();
    }

    [Fact]
    public void LicenseDetailsSetTheLocalServerAndDeleteBackToRemote()
    {
        var license = SettingProvider.Instance.GetSetting("License");
        license.SetValue("192.168.0.10", "LocalServerAddress");
        license.SetValue((ushort)4895, "LocalServerPort");

        Assert.Equal("192.168.0.10", license.GetValue<string>("LocalServerAddress"));
        Assert.Equal((ushort)4895, license.GetValue<ushort>("LocalServerPort"));
        Assert.False(SettingProvider.Instance.RemoteActivation);

        license.DeleteValue("LocalServerAddress");
        license.DeleteValue("LocalServerPort");
        Assert.Equal((ushort)0, license.GetValue<ushort>("LocalServerPort"));
        Assert.True(SettingProvider.Instance.RemoteActivation);
    }

    [Fact]
    public void LicenseTypeKeepsAnEnumAndRejectsOtherTypes()
    {
        var licenseType = SettingProvider.Instance.GetSetting("LicenseType");
        licenseType.DeleteValue();
        Assert.Equal(LicenceTypeEnum.Standard, licenseType.GetValue<LicenceTypeEnum>());

        licenseType.SetValue(LicenceTypeEnum.Floating);
        Assert.Equal(LicenceTypeEnum.Floating, licenseType.GetValue<LicenceTypeEnum>());
        Assert.Throws<ArgumentException>(() => licenseType.SetValue("Floating"));
        licenseType.DeleteValue();
    }

    [Fact]
    public void UserApiKeepsCookiesAndRejectsOtherDetails()
    {
        var userApi = SettingProvider.Instance.GetSetting("UserApi");
        userApi.SetValue(new byte[] { 7, 8 }, "cookies");
        Assert.Equal(new byte[] { 7, 8 }, userApi.GetValue<byte[]>("COOKIES"));

        userApi.DeleteValue("Cookies");
        Assert.Empty(userApi.GetValue<byte[]>("Cookies"));
        Assert.Throws<ArgumentException>(() => userApi.GetValue<byte[]>("Token"));
        Assert.Throws<ArgumentException>(() => userApi.SetValue(new byte[] { 1 }, " "));
    }

    [Fact]
    public void WorkspaceStartDriveLetterDefaultsToMAndTakesStringsOnly()
    {
        var letter = SettingProvider.Instance.GetSetting("WorkspaceStartDriveLetter");
        letter.DeleteValue();
        Assert.Equal("M", letter.GetValue<string>());

        letter.SetValue("P");
        Assert.Equal("P", letter.GetValue<string>());
        Assert.Throws<ArgumentException>(() => letter.GetValue<char>());
        letter.DeleteValue();
    }

    [Fact]
    public void ObjectSettingReadsBackTheStoredModel()
    {
        var ignored = SettingProvider.Instance.GetSetting("Ignored");
        var model = new EnabledByUserModel(string.Empty);
        model.Volumes.Add(new EnabledByUserVolumeModel { Path = @"X:\", OverwriteEnabledByStorage = true });

        ignored.SetValue(model, "Volumes");
        var stored = ignored.GetValue<EnabledByUserModel>("Volumes");
        ignored.DeleteValue("Volumes");

        Assert.Equal(1, stored.Version);
        var volume = Assert.Single(stored.Volumes);
        Assert.Equal(@"X:\", volume.Path);
        Assert.True(volume.OverwriteEnabledByStorage);
        Assert.Null(ignored.GetValue<EnabledByUserModel>("Volumes"));
    }

    [Fact]
    public void AvailableUpdatesCountRaisesItsChange()
    {
        var changed = new List<string>();
        PropertyChangedEventHandler handler = (_, e) => changed.Add(e.PropertyName);
        SettingProvider.Instance.PropertyChanged += handler;

        SettingProvider.Instance.AvailableUpdatesCount = 3;
        SettingProvider.Instance.PropertyChanged -= handler;

        Assert.Contains("AvailableUpdatesCount", changed);
        Assert.True(SettingProvider.Instance.UpdatesAvailable);
    }
}
