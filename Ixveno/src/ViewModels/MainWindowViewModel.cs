/*
 * Mirrors the navigation provider for the main window. It relays changes to the current page and
 * the popup as its own property notifications, shows or hides the popup layer, and picks the logo
 * and its width from the licence on each page change. The ribbon is built separately by
 * InitializeRibbon, which feeds it version, release type, trial and update data and opens the
 * update dialog when the updates button is clicked.
 */
using System.ComponentModel;
using System.Windows;
using DriveLocking;
using DriveMonitoring;
using Ixveno.Dialogs;
using Ixveno.Helpers;
using Ixveno.Pages;
using Ixveno.WorkspaceImportWizard;
using Service;
using Settings;
using FenleNex.Win.SharedDependencies.LicenseController.License;
using FenleNex.Win.SharedDependencies.LicenseController.License.Types;
using FenleNex.Win.SharedDependencies.UIComponents.Components.Ribbon;
using FenleNex.Win.SharedDependencies.UIComponents.Components.Ribbon.ViewModels;
using FenleNex.Win.SharedDependencies.UpdateController.Types;
using FenleNex.Win.SharedDependencies.Utilities.Browser;
using FenleNex.Win.SharedDependencies.Utilities.Collection;
using FenleNex.Win.SharedDependencies.Utilities.FileSystem;
using FenleNex.Win.SharedDependencies.Utilities.Http;
using Workspaces;

namespace Ixveno.ViewModels
{
    public partial class MainWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// True only while a real popup page is open. The page handler clears it on every provider
        /// change, and the popup handler sets it.
        /// </summary>
        private bool _popupVisibility;
        private RibbonViewModel? _ribbonViewModel;
        private string _logoSource;
        private int _logoWidth;

        /// <summary>
        /// These read straight through to the provider. The view learns of changes only because the
        /// handlers below raise PropertyChanged for these names.
        /// </summary>
        public BasePage? CurrentPage => NavigationProvider.Instance.CurrentPage;
        public BasePage? Popup => NavigationProvider.Instance.Popup;

        /// <summary>
        /// The logo shows only on the two locking pages, the licence-processing page and the import
        /// wizard pages. It is raised again on each page change because it depends on CurrentPage.
        /// </summary>
        public bool IsLogoVisible => CurrentPage is BinLockingActivatedPage || CurrentPage is BinLockingNoVolumesPage || CurrentPage is LicenseProcessingPage || CurrentPage is IWorkspaceImportWizardPage;

        public bool PopupVisibility
        {
            get => _popupVisibility;
            set
            {
                if (_popupVisibility != value)
                {
                    _popupVisibility = value;
                    OnPropertyChanged(nameof(PopupVisibility));
                }
            }
        }

        public RibbonViewModel? RibbonViewModel
        {
            get => _ribbonViewModel;
            set
            {
                _ribbonViewModel = value;
                OnPropertyChanged(nameof(RibbonViewModel));
            }
        }

        public string LogoSource
        {
            get => _logoSource;
            private set
            {
                if(_logoSource != value)
                {
                    _logoSource = value;
                    OnPropertyChanged(nameof(LogoSource));
                }
            }
        }

        public int LogoWidth
        {
            get => _logoWidth;
            private set
            {
                if (_logoWidth != value)
                {
                    _logoWidth = value;
                    OnPropertyChanged(nameof(LogoWidth));
                }
            }
        }

        public MainWindowViewModel() : base()
        { 
            // Both handlers listen to the same PropertyChanged event and run in the order they
            // were added. The page handler first sets PopupVisibility to false, then the popup
            // handler may set it back. A page navigation therefore ends with it false, a new popup
            // page ends with it true, and a NoContentPage popup ends with it false.
            NavigationProvider.Instance.PropertyChanged += NavigationProvider_CurrentPageChanged;
            NavigationProvider.Instance.PropertyChanged += NavigationProvider_PopupChanged;
        }

        /// <summary>
        /// RibbonViewModel stays null until this runs. Each call builds a fresh ribbon from the
        /// current licence and settings and replaces the previous one.
        /// </summary>
        public void InitializeRibbon()
        {
            RibbonInfo ribbonInfo = InitializeRibbonInfo();
            RibbonViewModel = new RibbonViewModel();
            RibbonViewModel.Initialize(ribbonInfo);
            RibbonViewModel.ButtonClicked += Ribbon_ButtonClicked;
        }

        /// <summary>
        /// The ribbon's notice: a pre-release build, a running trial and its days left, or the
        /// count of available updates.
        /// </summary>
        private RibbonInfo InitializeRibbonInfo()
        {
            var licenseInformation = LicenseController.Instance.LicenseInformation;
            // Every release type other than ALPHA or BETA maps to RELEASE.
            var releaseType = SettingProvider.Instance.AppReleaseType switch
            {
                ReleaseTypeEnum.ALPHA => RibbonReleaseType.ALPHA,
                ReleaseTypeEnum.BETA => RibbonReleaseType.BETA,
                _ => RibbonReleaseType.RELEASE
            };
            return new RibbonInfo(SettingProvider.Instance.ApplicationVersion, releaseType)
            {
                Trial = licenseInformation.LicenseState == LicenseState.TrialActive,
                NumberOfDaysLeftInTrial = licenseInformation.TrialDaysLeft,
                NumberOfUpdates = SettingProvider.Instance.AvailableUpdatesCount
            };
        }

        private void Ribbon_ButtonClicked(RibbonState ribbonState)
        {
            // Only the UPDATES state acts; every other ribbon state is ignored.
            switch (ribbonState)
            {
                case RibbonState.UPDATES:
                    WpfDialogs.ShowUpdateDialog();
                    break;
                default:
                    break;
            }
        }

        private void NavigationProvider_CurrentPageChanged(object? sender, PropertyChangedEventArgs e)
        {
            PopupVisibility = false;

            // The reset above runs for every property, but page properties and the logo are
            // refreshed only when CurrentPage itself changed.
            if(e.PropertyName == nameof(NavigationProvider.CurrentPage))
            {
                OnPropertyChanged(nameof(CurrentPage));
                // A salon licence gets the salon logo at width 100, anything else gets the app
                // logo at width 30. Missing licence information counts as not salon.
                if (LicenseController.Instance.LicenseInformation?.Salon == true)
                {
                    LogoSource = UIDefines.SalonLogo.UriSource.AbsoluteUri;
                    LogoWidth = 100;
                }
                else
                {
                    LogoSource = UIDefines.AppLogo.UriSource.AbsoluteUri ?? UIDefines.AppLogo.UriSource.AbsoluteUri;
                    LogoWidth = 30;
                }
                // Raised last, after CurrentPage, so the visibility is checked against the new
                // page.
                OnPropertyChanged(nameof(IsLogoVisible));
            }
        }

        private void NavigationProvider_PopupChanged(object? sender, PropertyChangedEventArgs e)
        {
            // This is checked before the property name, so while the popup is a NoContentPage
            // every provider change keeps the layer hidden.
            if (NavigationProvider.Instance.Popup is NoContentPage)
            {
                PopupVisibility = false;
                return;
            }

            if (e.PropertyName == nameof(NavigationProvider.Popup))
            {
                // Raising Popup refreshes the bound content, then the layer is shown.
                OnPropertyChanged(nameof(Popup));
                PopupVisibility = true;
            }
        }
    }
}
