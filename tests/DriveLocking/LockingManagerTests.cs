using DriveLocking;
using DriveLocking.Interfaces;
using FenleNex.Win.SharedDependencies.LicenseController.License;
using FenleNex.Win.SharedDependencies.LicenseController.License.Types;
using Ixveno.Tests.Settings;
using Service;
using Service.Interfaces;
using Settings;

namespace Ixveno.Tests.DriveLocking;

[Collection(TemporaryAppData.Collection)]
public class LockingManagerTests : IDisposable
{
    private static LicenseInformation License => FenleNex.Win.SharedDependencies.LicenseController.License.LicenseController.Instance.LicenseInformation;

    private static void Set(string setting, bool value) => SettingProvider.Instance.GetSetting(setting).SetValue(value);

    public void Dispose()
    {
        foreach (var setting in new[] { "AlternativeLoadEnabled", "ACLSupportEnabled", "NexisSupportEnabled", "DebugLoggingEnabled" })
        {
            Set(setting, false);
        }
        ServiceProvider.Instance.ServiceSwappedFiles = false;
        License.LicenseState = LicenseState.NotActivated;
        License.Pro = false;
    }

    /// <summary>
    /// The flags are read once, when the manager is made, so each case makes its own.
    /// </summary>
    private static ulong StartFlags()
    {
        Set("AlternativeLoadEnabled", true);
        var manager = (LockingManager)Activator.CreateInstance(typeof(LockingManager), nonPublic: true)!;
        Assert.Equal(LockingResult.SUCCESS, manager.StartLocking());
        return PLDRLManager.Flags;
    }

    [Fact]
    public void StartNeedsTheServicesSwappedFilesUnlessAlternativeLoad()
    {
        LockingManager.Instance.StopLocking();

        Assert.Equal(LockingResult.ERROR, LockingManager.Instance.StartLocking());
        Assert.Null(PLDRLManager.Callback);

        ServiceProvider.Instance.ServiceSwappedFiles = true;
        Assert.Equal(LockingResult.SUCCESS, LockingManager.Instance.StartLocking());
        Assert.NotNull(PLDRLManager.Callback);
        Assert.Equal(LockingResult.SUCCESS, LockingManager.Instance.StopLocking());

        ServiceProvider.Instance.ServiceSwappedFiles = false;
        Set("AlternativeLoadEnabled", true);
        Assert.Equal(LockingResult.SUCCESS, LockingManager.Instance.StartLocking());
    }

    [Fact]
    public void AclAndVerboseFlagsFollowTheirSettings()
    {
        Set("ACLSupportEnabled", true);
        Set("DebugLoggingEnabled", true);

        Assert.Equal(PLDRLManager.STARTMODE_ACLON | PLDRLManager.STARTMODE_PLDRL | PLDRLManager.STARTMODE_VERBOSE, StartFlags());
    }

    [Theory]
    [InlineData(LicenseState.SERIALIZED, true, true)]
    [InlineData(LicenseState.SERIALIZED, false, false)]
    [InlineData(LicenseState.NOLICENSE_TRIAL, false, true)]
    public void NexisFlagNeedsItsSettingAndAProLicenceOrNone(LicenseState state, bool pro, bool nexis)
    {
        Set("NexisSupportEnabled", true);
        License.LicenseState = state;
        License.Pro = pro;

        Assert.Equal(nexis ? PLDRLManager.STARTMODE_PLDRL | PLDRLManager.STARTMODE_NEXIS : PLDRLManager.STARTMODE_PLDRL, StartFlags());
    }
}
