using AvidManager;
using Ixveno.Pages;
using Ixveno.Startup.LisenseStateProcessor;
using Localization;
using Settings;
using FenleNex.Win.SharedDependencies.LicenseController.License;
using FenleNex.Win.SharedDependencies.LicenseController.License.Types;
using FenleNex.Win.SharedDependencies.Utilities.Formatting;
using FenleNex.Win.SharedDependencies.Utilities.Notification;

namespace Ixveno;

/// <summary>
/// The tray mode's reaction to a licence change: bin locking started or stopped, and a toast where
/// the main window would show a page that needs the user.
/// </summary>
public class LicenseStateProcessorTrayIconOnly : ILicenseStateProcessor
{
    public async Task ProcessOnLicenseChangeAsync(AvidStatus avidStatus, LicenseInformation licenseInformation)
    {
        var page = await LicenseStateProcessorHelper.ProcessBinLockingAsync(avidStatus, licenseInformation);
        if (GetNotification(page, licenseInformation) is var (title, message))
        {
            NotificationHelper.SendNotification(SettingProvider.Instance.OSVersion, "Ixveno", title, message);
        }
    }

    /// <summary>
    /// The toast for a page, or null for the pages that need nothing from the user.
    /// </summary>
    public static (string title, string message)? GetNotification(ApplicationPage page, LicenseInformation licenseInformation)
    {
        return page switch
        {
            ApplicationPage.NoActivationsLeft or ApplicationPage.LicenseError or ApplicationPage.InvalidLicenseInfo => LicenseStateProcessorHelper.GetError(),
            ApplicationPage.Unlicensed when licenseInformation.LicenseState == LicenseState.TrialExpired => (Localized.StartupTrayIconOnlyNotificationTitleTrialExpired, string.Empty),
            ApplicationPage.ExpiredProjectLicense => (Localized.ExpiredProjectLicenseTitle, string.Empty),
            ApplicationPage.IncompatibleVersion => (string.Format(Localized.IncompatibleVersionTitle, SettingProvider.Instance.ApplicationVersion.FormatVersion(false)), string.Empty),
            ApplicationPage.UpdateIxveno => (Localized.UpdateAppButton, Localized.UpdateAppDescription),
            ApplicationPage.MissingMediaComposer => (Localized.MissingMediaComposerTitle, string.Empty),
            ApplicationPage.UpdateMediaComposer => (Localized.StartupTrayIconOnlyNotificationTitleMediaComposerOutdated, string.Empty),
            ApplicationPage.UnsupportedMediaComposer => (Localized.StartupTrayIconOnlyNotificationTitleMediaComposerTooNew, string.Empty),
            ApplicationPage.BinLockingError => (Localized.BinLockingErrorTitle, string.Format(Localized.BinLockingErrorDescription, "Ixveno")),
            _ => null
        };
    }
}
