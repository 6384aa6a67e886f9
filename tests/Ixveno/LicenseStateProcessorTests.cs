using AvidManager;
using Ixveno.Pages;
using Localization;
using FenleNex.Win.SharedDependencies.LicenseController.License;
using FenleNex.Win.SharedDependencies.LicenseController.License.Types;

namespace Ixveno.Tests.Ixveno;

public class LicenseStateProcessorTests
{
    [Theory]
    [InlineData(LicenseState.NotActivated, AvidStatus.MISSING, ApplicationPage.Unlicensed)]
    [InlineData(LicenseState.TrialExpired, AvidStatus.VALID, ApplicationPage.Unlicensed)]
    [InlineData(LicenseState.Expired, AvidStatus.VALID, ApplicationPage.ExpiredProjectLicense)]
    [InlineData(LicenseState.Licensed, AvidStatus.MISSING, ApplicationPage.MissingMediaComposer)]
    [InlineData(LicenseState.Licensed, AvidStatus.INVALID, ApplicationPage.UpdateMediaComposer)]
    [InlineData(LicenseState.ProActive, AvidStatus.UNSUPPORTED, ApplicationPage.UnsupportedMediaComposer)]
    [InlineData(LicenseState.Licensed, AvidStatus.VALID, ApplicationPage.BinLockingActivated)]
    [InlineData(LicenseState.TrialActive, AvidStatus.VALID, ApplicationPage.BinLockingActivated)]
    public void EachLicenceStateAndMediaComposerStatusHasItsPage(LicenseState state, AvidStatus avidStatus, ApplicationPage page)
    {
        var licenseInformation = new LicenseInformation { LicenseState = state };

        Assert.Equal(page, LicenseStateProcessorHelper.GetPage(avidStatus, licenseInformation));
    }

    [Theory]
    [InlineData(LicenseError.SlotsInUse, ApplicationPage.NoActivationsLeft)]
    [InlineData(LicenseError.NoInternet, ApplicationPage.LicenseError)]
    public void ALicenceErrorComesBeforeTheState(LicenseError error, ApplicationPage page)
    {
        var licenseInformation = new LicenseInformation { LicenseState = LicenseState.Licensed, Error = error };

        Assert.Equal(page, LicenseStateProcessorHelper.GetPage(AvidStatus.VALID, licenseInformation));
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
