/*
 * Runs the application with only a tray icon and its context menu, reporting license outcomes as
 * operating-system notifications rather than windows. Activation, deactivation and trial handling
 * each call the license controller first, then read LicenseInformation.Error to choose between an
 * error notification built by LicenseStateProcessorHelper and a success notification. After the
 * startup check it announces available updates, and a license change recomputes _avidStatus on the
 * dispatcher thread before the shared processing.
 */
using Localization;
using Ixveno.Controls;
using Ixveno.Startup.LisenseStateProcessor;
using Settings;
using FenleNex.Win.SharedDependencies.LicenseController.License;
using FenleNex.Win.SharedDependencies.LicenseController.License.Types;
using FenleNex.Win.SharedDependencies.Utilities.Collection;
using FenleNex.Win.SharedDependencies.Utilities.Notification;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Workspaces;

namespace Ixveno;

public class StartupTrayIconOnly(BitmapImage appLogo, ILicenseStateProcessor licenseStateProcessor) : StartupBase(appLogo, licenseStateProcessor)
{
    protected override bool LicenseController_ShowLicenseError(object @object, string productKey)
    {
        // The title and message come from LicenseStateProcessorHelper; the object and productKey
        // arguments are not read.
        var error = LicenseStateProcessorHelper.GetError();
        NotificationHelper.SendNotification(SettingProvider.Instance.OSVersion, "Ixveno", error.title, error.message);
        
        return true;
    }

    protected override void LicenseController_LicenseChangedEvent(object? sender, EventArgs e)
    {
        Application.Current?.Dispatcher.Invoke(async () =>
        {
            _avidStatus = AvidManager.AvidCheck.AvidVersionCheck();
            await this.ProcessOnLicenseChangeAsync();
        }, DispatcherPriority.Normal);
    }

    protected override void ConfigureTrayIcon()
    {
        // Base setup runs first because the context menu is attached to the _trayIcon it leaves
        // behind; a null field there makes the access below throw.
        base.ConfigureTrayIcon();

        var trayMenu = new TrayMenu();
        _trayIcon!.ContextMenu = trayMenu.GetContextMenu();
    }

    protected override void OnStartupChecked()
    {
        // Only the update flag is checked; the notification carries a title and an empty message.
        if (SettingProvider.Instance.UpdatesAvailable)
        {
            NotificationHelper.SendNotification(SettingProvider.Instance.OSVersion, "Ixveno", Localized.StartupTrayIconOnlyNotificationTitleUpdatesAvailable, string.Empty);
        }
    }

    /// <summary>
    /// Branches are checked in order: TrialActive with an error skips the first, is not
    /// TrialExpired, and lands in the error branch; a Licensed state with no error sends nothing.
    /// </summary>
    protected override void ProcessOnTrialActivate()
    {
        // Announced only when the trial activation was granted (TrialAvailable names the same state).
        if (LicenseController.Instance.LicenseInformation.LicenseState is LicenseState.TrialActive && LicenseController.Instance.LicenseInformation.Error == LicenseError.None)
        {
            // Not awaited, so the trial notification below can be sent while license-change
            // processing is still running.
            ProcessOnLicenseChangeAsync();
            NotificationHelper.SendNotification(SettingProvider.Instance.OSVersion, "Ixveno", Localized.StartupTrayIconOnlyNotificationTitleTrialActivated, string.Empty);
        }
        else if (LicenseController.Instance.LicenseInformation.LicenseState == LicenseState.TrialExpired)
        {
            NotificationHelper.SendNotification(SettingProvider.Instance.OSVersion, "Ixveno", Localized.StartupTrayIconOnlyNotificationTitleTrialExpired, string.Empty);
        }
        else if (LicenseController.Instance.LicenseInformation.Error != LicenseError.None)
        {
            var error = LicenseStateProcessorHelper.GetError();
            NotificationHelper.SendNotification(SettingProvider.Instance.OSVersion, "Ixveno", error.title, error.message);
        }
    }

    protected override async Task<bool> ActivateLicenseAsync(string key)
    {
        // Licensed or subscription states skip activation and return true with no notification.
        if (LicenseController.Instance.LicenseInformation.LicenseState is not (LicenseState.Licensed or LicenseState.LicensedViaSubscription))
        {
            var result = await LicenseController.Instance.ActivateLicense(key);
            // The notification follows LicenseInformation.Error, not the bool from
            // ActivateLicense, which is returned unchanged.
            if (LicenseController.Instance.LicenseInformation.Error != LicenseError.None)
            {
                var error = LicenseStateProcessorHelper.GetError();
                NotificationHelper.SendNotification(SettingProvider.Instance.OSVersion, "Ixveno", error.title, error.message);
            }
            else
            {
                NotificationHelper.SendNotification(SettingProvider.Instance.OSVersion, "Ixveno", Localized.StartupTrayIconOnlyNotificationTitleLicenseActivated, string.Empty);
            }
        
            return result;
        }
        
        return true;
    }

    protected override async Task<bool> DeactivateLicenseAsync()
    {
        if (LicenseController.Instance.LicenseInformation.LicenseState is LicenseState.Licensed or LicenseState.LicensedViaSubscription)
        {
            // Pro is captured before deactivation so the workspace check refers to the license
            // being removed.
            var isPro = LicenseController.Instance.LicenseInformation.Pro;
            var result = await LicenseController.Instance.DeactivateLicense(); 
            if (LicenseController.Instance.LicenseInformation.Error != LicenseError.None)
            {
                var error = LicenseStateProcessorHelper.GetError();
                NotificationHelper.SendNotification(SettingProvider.Instance.OSVersion, "Ixveno", error.title, error.message);
            }
            else
            {
                // Workspaces are disabled only after an error-free deactivation of a Pro license;
                // the success notification is sent whether or not it was Pro.
                if (isPro)
                {
                    WorkspaceManager.Instance.DisableAll();
                }
                NotificationHelper.SendNotification(SettingProvider.Instance.OSVersion, "Ixveno", Localized.StartupTrayIconOnlyNotificationTitleLicenseDeactivated, string.Empty);
            }
            return result;
        }
        
        // With no license to remove, this reports success and sends no notification.
        return true;
    }
}
