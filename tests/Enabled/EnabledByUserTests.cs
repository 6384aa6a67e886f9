using Enabled.EnabledByUser;
using Ixveno.Tests.Settings;
using Settings;

namespace Ixveno.Tests.Enabled;

[Collection(TemporaryAppData.Collection)]
public class EnabledByUserTests
{
    private static List<EnabledByUserVolumeModel> Stored()
    {
        return SettingProvider.Instance.GetSetting("Ignored").GetValue<EnabledByUserModel>("Volumes")?.Volumes.ToList() ?? new();
    }

    public EnabledByUserTests() => SettingProvider.Instance.GetSetting("Ignored").DeleteValue("Volumes");

    [Fact]
    public void NewEntryIsStoredOnlyAfterAChangeAndFoundNormalized()
    {
        var volume = EnabledByUserProvider.GetVolumeSettings(@"D:\");
        Assert.Empty(Stored());

        volume.Ignore = true;

        Assert.Equal(@"D:\", Assert.Single(Stored()).Path);
        Assert.True(EnabledByUserProvider.GetVolumeSettings("d:").Ignore);
    }

    [Fact]
    public void EntryIsRemovedWhenBothFlagsClear()
    {
        var volume = EnabledByUserProvider.GetVolumeSettings(@"E:\");
        volume.Ignore = true;

        volume.Ignore = false;

        Assert.Empty(Stored());
    }

    [Fact]
    public void ChangeToAStoredEntryIsSaved()
    {
        EnabledByUserProvider.GetVolumeSettings(@"F:\").Ignore = true;

        EnabledByUserProvider.GetVolumeSettings(@"F:\").OverwriteEnabledByStorage = true;

        var stored = Assert.Single(Stored());
        Assert.True(stored.Ignore);
        Assert.True(stored.OverwriteEnabledByStorage);
    }
}
