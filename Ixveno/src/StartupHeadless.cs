/*
 * Runs the application with no window and no tray icon. License errors are not shown, and
 * activation and deactivation go straight to the license controller without notifications. A
 * license change recomputes _avidStatus before the shared license-change processing runs.
 */
using Ixveno.Startup.LisenseStateProcessor;
using FenleNex.Win.SharedDependencies.LicenseController.License;
using FenleNex.Win.SharedDependencies.LicenseController.License.Types;
using FenleNex.Win.SharedDependencies.Utilities.Collection;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Workspaces;

namespace Ixveno;

public class StartupHeadless(BitmapImage appLogo, ILicenseStateProcessor licenseStateProcessor) : StartupBase(appLogo, licenseStateProcessor)
{
    protected override bool LicenseController_ShowLicenseError(object @object, string productKey)
    {
        // Reports true without showing or recording anything.
        return true;
    }

    protected override void LicenseController_LicenseChangedEvent(object? sender, EventArgs e)
    {
        // With no current Application the refresh is skipped; otherwise _avidStatus and license
        // processing are updated on the dispatcher thread.
        Application.Current?.Dispatcher.Invoke(async () =>
        {
            _avidStatus = AvidManager.AvidCheck.AvidVersionCheck();
            await this.ProcessOnLicenseChangeAsync();
        }, DispatcherPriority.Normal);
    }

    protected override void ConfigureTrayIcon()
    {
        // Base setup is not called, so this mode ends with no tray icon.
        _trayIcon = null;
    }

    protected override void ProcessOnTrialActivate()
    {
        if (LicenseController.Instance.LicenseInformation.LicenseState is LicenseState.TrialAvailable or LicenseState.TrialActive)
        {
            // The returned task is not awaited, so this method returns before license-change
            // processing completes.
            ProcessOnLicenseChangeAsync();
        }
    }

    protected override async Task<bool> ActivateLicenseAsync(string key)
    {
        // An already licensed or subscription state short-circuits to true without attempting
        // activation.
        return LicenseController.Instance.LicenseInformation.LicenseState is LicenseState.Licensed or LicenseState.LicensedViaSubscription || 
               await LicenseController.Instance.ActivateLicense(key);
    }

    protected override async Task<bool> DeactivateLicenseAsync()
    {
        if (LicenseController.Instance.LicenseInformation.LicenseState is LicenseState.Licensed or LicenseState.LicensedViaSubscription)
        {
            // Pro is read before deactivation so it describes the removed license; workspaces are
            // disabled only if that license was Pro and no error was recorded.
            var isPro = LicenseController.Instance.LicenseInformation.Pro;
            var result = await LicenseController.Instance.DeactivateLicense(); 
            if (LicenseController.Instance.LicenseInformation.Error == LicenseError.None && isPro)
            {
                WorkspaceManager.Instance.DisableAll();
            }
            return result;
        }
        return true;
    }
}
