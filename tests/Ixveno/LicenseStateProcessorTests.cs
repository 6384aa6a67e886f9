using AvidManager;
using FenleNex.Win.SharedDependencies.UpdateController;
using Ixveno.Pages;
using Localization;
using FenleNex.Win.SharedDependencies.LicenseController.License;
using FenleNex.Win.SharedDependencies.LicenseController.License.Types;

namespace Ixveno.Tests.Ixveno;

public class LicenseStateProcessorTests
{
    // Enum values of the WPF assemblies cannot be theory data here (their discovery loads WPF).
    [Fact]
    public void EachLicenceStateAndMediaComposerStatusHasItsPage()
    {
        var cases = new (LicenseState state, AvidStatus avidStatus, ApplicationPage page)[]
        {
            (LicenseState.NotActivated, AvidStatus.MISSING, ApplicationPage.Unlicensed),
            (LicenseState.TrialExpired, AvidStatus.VALID, ApplicationPage.Unlicensed),
            (LicenseState.Expired, AvidStatus.VALID, ApplicationPage.ExpiredProjectLicense),
            (LicenseState.Licensed, AvidStatus.MISSING, ApplicationPage.MissingMediaComposer),
            (LicenseState.Licensed, AvidStatus.INVALID, ApplicationPage.UpdateMediaComposer),
            (LicenseState.ProActive, AvidStatus.UNSUPPORTED, ApplicationPage.UnsupportedMediaComposer),
            (LicenseState.Licensed, AvidStatus.VALID, ApplicationPage.BinLockingActivated),
            (LicenseState.TrialActive, AvidStatus.VALID, ApplicationPage.BinLockingActivated)
        };

        foreach (var (state, avidStatus, page) in cases)
        {
            Assert.Equal(page, LicenseStateProcessorHelper.GetPage(avidStatus, new LicenseInformation { LicenseState = state }));
        }
    }

    [Fact]
    public void ARunningVersionTheFeedsDoNotAllowLeadsToTheUpdatePageOnlyWhenANewerOneIsOut()
    {
        var allowedVersion = FenleNex.Win.SharedDependencies.LicenseController.License.LicenseController.Instance.AllowedVersion;
        var latestVersion = allowedVersion.LatestVersion;
        var licensed = new LicenseInformation { LicenseState = LicenseState.Licensed };
        try
        {
            allowedVersion.RunningVersionAllowedToRun = false;
            allowedVersion.LatestVersion = new SparkleVersionInformation { Version = new Version(int.MaxValue, 0) };
            Assert.Equal(ApplicationPage.UpdateIxveno, LicenseStateProcessorHelper.GetPage(AvidStatus.VALID, licensed));

            // Offline the latest version is the running one: nothing to update to.
            allowedVersion.LatestVersion = latestVersion;
            Assert.Equal(ApplicationPage.BinLockingActivated, LicenseStateProcessorHelper.GetPage(AvidStatus.VALID, licensed));
        }
        finally
        {
            allowedVersion.LatestVersion = latestVersion;
        }
    }

    [Fact]
    public void ALicenceErrorComesBeforeTheState()
    {
        var cases = new (LicenseError error, ApplicationPage page)[]
        {
            (LicenseError.SlotsInUse, ApplicationPage.NoActivationsLeft),
            (LicenseError.NoInternet, ApplicationPage.LicenseError)
        };

        foreach (var (error, page) in cases)
        {
            Assert.Equal(page, LicenseStateProcessorHelper.GetPage(AvidStatus.VALID, new LicenseInformation { LicenseState = LicenseState.Licensed, Error = error }));
        }
    }

    [Fact]
    public void TheTrayToastsWhatTheWindowWouldShowAndStaysQuietWhileLocking()
    {
        var licensed = new LicenseInformation { LicenseState = LicenseState.Licensed };

        Assert.Equal((Localized.StartupTrayIconOnlyNotificationTitleMediaComposerOutdated, string.Empty),
            LicenseStateProcessorTrayIconOnly.GetNotification(ApplicationPage.UpdateMediaComposer, licensed));
        Assert.Equal((Localized.StartupTrayIconOnlyNotificationTitleTrialExpired, string.Empty),
            LicenseStateProcessorTrayIconOnly.GetNotification(ApplicationPage.Unlicensed, new LicenseInformation { LicenseState = LicenseState.TrialExpired }));
        Assert.Null(LicenseStateProcessorTrayIconOnly.GetNotification(ApplicationPage.Unlicensed, new LicenseInformation()));
        Assert.Null(LicenseStateProcessorTrayIconOnly.GetNotification(ApplicationPage.BinLockingActivated, licensed));
    }
}
