using AvidManager;
using Ixveno.Helpers;
using Ixveno.Pages;
using Ixveno.Startup.LisenseStateProcessor;
using FenleNex.Win.SharedDependencies.LicenseController.License;
using FenleNex.Win.SharedDependencies.LicenseController.License.Types;

namespace Ixveno;

/// <summary>
/// The main window's reaction to a licence change: bin locking started or stopped, and the page
/// for the outcome; an expired trial also opens the TrialExpired popup over the Unlicensed page.
/// </summary>
public class LicenseStateProcessorUI : ILicenseStateProcessor
{
    public async Task ProcessOnLicenseChangeAsync(AvidStatus avidStatus, LicenseInformation licenseInformation)
    {
        var page = await LicenseStateProcessorHelper.ProcessBinLockingAsync(avidStatus, licenseInformation);
        NavigationProvider.Instance.Navigate(page);
        if (page == ApplicationPage.Unlicensed && licenseInformation.LicenseState == LicenseState.TrialExpired)
        {
            NavigationProvider.Instance.NavigatePopup(ApplicationPage.TrialExpired);
        }
    }
}
