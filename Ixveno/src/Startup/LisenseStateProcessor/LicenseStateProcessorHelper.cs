/*
 * What the three licence-state processors share: which page a licence state, a licence error and
 * the Media Composer check call for, the texts of a licence error, starting and stopping bin locking,
 * and activating or deactivating from the main window's pages.
 */
using System.Reflection;
using AvidManager;
using DriveLocking;
using DriveLocking.Interfaces;
using DriveMonitoring;
using Ixveno.Helpers;
using Ixveno.Pages;
using Localization;
using Resources.Types;
using log4net;
using Settings;
using FenleNex.Win.SharedDependencies.LicenseController.License;
using FenleNex.Win.SharedDependencies.LicenseController.License.Types;
using Workspaces;

namespace Ixveno;

public static class LicenseStateProcessorHelper
{
    private static readonly ILog m_Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// The page for a licence and the Media Composer check, in this order: the licence error, a
    /// state without a working licence, a running version the licence does not cover, a running
    /// version the update feeds do not allow, Media Composer missing, too old or too new, and
    /// otherwise bin locking.
    /// </summary>
    public static ApplicationPage GetPage(AvidStatus avidStatus, LicenseInformation licenseInformation)
    {
        if (licenseInformation.Error != LicenseError.None)
        {
            return GetErrorPage(licenseInformation.Error);
        }

        switch (licenseInformation.LicenseState)
        {
            case LicenseState.NotActivated:
            case LicenseState.TrialExpired:
                return ApplicationPage.Unlicensed;
            case LicenseState.Expired:
                return ApplicationPage.ExpiredProjectLicense;
        }

        // The licence covers the versions up to its rollback version (IncompatibleVersionDescription).
        var rollbackVersion = LicenseController.Instance.AllowedVersion.RollbackVersion?.Version;
        if (rollbackVersion != null && SettingProvider.Instance.ApplicationVersion > rollbackVersion)
        {
            return ApplicationPage.IncompatibleVersion;
        }

        // A running build the update feeds do not allow, with a newer one out: install another (UpdateAppDescription).
        var allowedVersion = LicenseController.Instance.AllowedVersion;
        if (!allowedVersion.RunningVersionAllowedToRun && allowedVersion.LatestVersion?.Version > SettingProvider.Instance.ApplicationVersion)
        {
            return ApplicationPage.UpdateIxveno;
        }

        return avidStatus switch
        {
            AvidStatus.MISSING => ApplicationPage.MissingMediaComposer,
            AvidStatus.INVALID => ApplicationPage.UpdateMediaComposer,
            AvidStatus.UNSUPPORTED => ApplicationPage.UnsupportedMediaComposer,
            _ => ApplicationPage.BinLockingActivated
        };
    }

    /// <summary>
    /// NoActivationsLeft when every activation is in use, InvalidLicenseInfo when the self-hosted
    /// licence server is not set up right, LicenseError for the other errors.
    /// </summary>
    public static ApplicationPage GetErrorPage(LicenseError error)
    {
        return error switch
        {
            LicenseError.SlotsInUse => ApplicationPage.NoActivationsLeft,
            LicenseError.LicenseServerError when LicenseController.Instance.LicenseActivationMode == LicenseActivationMode.SelfHostedLicenseServer => ApplicationPage.InvalidLicenseInfo,
            _ => ApplicationPage.LicenseError
        };
    }

    /// <summary>
    /// The title and text of LicenseController's last error.
    /// </summary>
    public static (string title, string message) GetError()
    {
        return LicenseController.Instance.LicenseInformation.Error switch
        {
            LicenseError.SlotsInUse => (Localized.NoActivationsLeftTitle, Localized.NoActivationsLeftDescription),
            LicenseError.NoInternet => (Localized.NoInternetTitle, Localized.NoInternetDescription),
            LicenseError.General => (Localized.LicenseErrorGeneralTitle, Localized.LicenseErrorGeneralDescription),
            LicenseError.LicenseServerError => (Localized.LicenseErrorLicenseServerErrorTitle, Localized.LicenseErrorLicenseServerErrorDescription),
            LicenseError.NoLeasesLeft => (Localized.LicenseErrorNoLeasesLeftTitle, Localized.AcquireLeaseDescription),
            LicenseError.LeaseExpired => (Localized.LicenseErrorLeaseExpiredTitle, Localized.LicenseErrorDescription),
            LicenseError.ActivateProjectLicenseFailed => (Localized.LicenseErrorActivateProjectLicenseFailedTitle, Localized.LicenseErrorActivateProjectLicenseFailedDescription),
            LicenseError.BlockedActivationKey => (Localized.BlockedActivationKeyTitle, Localized.BlockedActivationKeyDescription),
            LicenseError.AlreadyActivated => (Localized.AlreadyActivatedTitle, Localized.AlreadyActivatedDescription),
            LicenseError.MissingLicenseInfo => (Localized.MissingLicenseInfoTitle, Localized.MissingLicenseInfoDescription),
            LicenseError.VirtualMachine => (Localized.VirtualMachineTitle, Localized.VirtualMachineDescription),
            LicenseError.Lime => (Localized.LicenseLimeErrorTitle, Localized.LicenseErrorDescription),
            _ => (Localized.LicenseErrorTitle, Localized.LicenseErrorDescription)
        };
    }

    /// <summary>
    /// Starts bin locking when the licence and Media Composer allow it and stops it otherwise; gives
    /// the page for the outcome (GetPage, or what StartBinLockingAsync gives).
    /// </summary>
    public static async Task<ApplicationPage> ProcessBinLockingAsync(AvidStatus avidStatus, LicenseInformation licenseInformation)
    {
        var page = GetPage(avidStatus, licenseInformation);
        if (page == ApplicationPage.BinLockingActivated)
        {
            return await StartBinLockingAsync();
        }
        if (SettingProvider.Instance.IsBinLockingActivated)
        {
            StopBinLocking(false);
        }
        return page;
    }

    /// <summary>
    /// Scans the mounted drives into ItemsProvider, starts the locking engine and adds the
    /// workspaces kept from older versions. Gives BinLockingActivated, BinLockingNoVolumes when
    /// there is nothing to lock, or BinLockingError when the engine did not start.
    /// </summary>
    public static async Task<ApplicationPage> StartBinLockingAsync()
    {
        if (!SettingProvider.Instance.IsBinLockingActivated)
        {
            ItemsProvider.Instance.Clear();
            DriveMonitor.Instance.Start();
            await ItemsProvider.Instance.ProcessMountedDrivesAsync(await DriveMonitor.Instance.ScanMountedDrives());
            if (LockingManager.Instance.StartLocking() == LockingResult.ERROR)
            {
                m_Logger.Error("Bin locking did not start");
                StopBinLocking(false);
                return ApplicationPage.BinLockingError;
            }
            //Data migration from older versions
            await WorkspaceManager.Instance.AddAllAsync();
            SettingProvider.Instance.IsBinLockingActivated = true;
        }
        return ItemsProvider.Instance.AnyLockableItems() ? ApplicationPage.BinLockingActivated : ApplicationPage.BinLockingNoVolumes;
    }

    public static void StopBinLocking(bool removeWorkspaces)
    {
        if (removeWorkspaces)
        {
            WorkspaceManager.Instance.DisableAll();
        }
        LockingManager.Instance.StopLocking();
        DriveMonitor.Instance.Stop();
        ItemsProvider.Instance.Clear();
        SettingProvider.Instance.IsBinLockingActivated = false;
    }

    /// <summary>
    /// The start's licence step again, for the LicenseError page's retry: leases a floating licence
    /// that is not activated, else checks the licence. A check and a granted lease raise
    /// LicenseChangedEvent, whose processing shows the outcome; a refused lease gives its error's page.
    /// </summary>
    public static async Task<ApplicationPage?> RetryLicenseAsync()
    {
        if (SettingProvider.Instance.GetSetting("LicenseType").GetValue<LicenceTypeEnum>() == LicenceTypeEnum.Floating
            && LicenseController.Instance.LicenseInformation.LicenseState == LicenseState.NotActivated)
        {
            return await LicenseController.Instance.ActivateLicense() ? null : GetErrorPage(LicenseController.Instance.LicenseInformation.Error);
        }
        await LicenseController.Instance.CheckLicense();
        return null;
    }

    /// <summary>
    /// Activates a product key from the Unlicensed page. A granted key raises LicenseChangedEvent,
    /// whose processing shows the new state; a refused one shows its error's page.
    /// </summary>
    public static async Task<bool> ActivateLicenseAsync(string key)
    {
        NavigationProvider.Instance.Navigate(ApplicationPage.LicenseProcessing);
        var result = await LicenseController.Instance.ActivateLicense(key);
        if (!result)
        {
            NavigationProvider.Instance.Navigate(GetErrorPage(LicenseController.Instance.LicenseInformation.Error));
        }
        return result;
    }

    /// <summary>
    /// Deactivates from the DeactivateLicense popup; a Pro licence's workspaces are disabled. A
    /// granted deactivation raises LicenseChangedEvent, whose processing stops bin locking and shows
    /// the Unlicensed page; a refused one shows its error's page.
    /// </summary>
    public static async Task<bool> DeactivateLicenseAsync()
    {
        var isPro = LicenseController.Instance.LicenseInformation.Pro;
        var result = await LicenseController.Instance.DeactivateLicense();
        NavigationProvider.Instance.ClosePopup();
        if (result)
        {
            if (isPro)
            {
                WorkspaceManager.Instance.DisableAll();
            }
        }
        else
        {
            NavigationProvider.Instance.Navigate(GetErrorPage(LicenseController.Instance.LicenseInformation.Error));
        }
        return result;
    }
}
