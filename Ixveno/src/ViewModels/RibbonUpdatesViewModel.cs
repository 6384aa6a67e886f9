/*
 * Drives an updates ribbon. It listens for changes to the available-update count on
 * SettingProvider and shows the ribbon only when update checks on startup are enabled and updates
 * exist. A one-minute DispatcherTimer hides it again. The text picks a singular or a counted
 * plural message, and a click goes either to the paid-update popup or to the update dialog,
 * depending on license state. The constructor sets up the timer and the subscription that the
 * handlers share.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.Input;
using Ixveno.Helpers;
using Ixveno.Pages;
using Settings;
using FenleNex.Win.SharedDependencies.LicenseController.License;
using FenleNex.Win.SharedDependencies.LicenseController;
using FenleNex.Win.SharedDependencies.UpdateController;
using FenleNex.Win.SharedDependencies.Utilities.Collection;
using FenleNex.Win.SharedDependencies.LicenseController.License.Types;
using System;
using System.ComponentModel;

namespace Ixveno.ViewModels
{
    public class RibbonUpdatesViewModel : ViewModelBase
    {
        private DispatcherTimer _timer;

        public ICommand RibbonClick { get; set; }

        private bool _showRibbon = false;
        /// <summary>
        /// Raises change notification only when the value actually changes, so repeated hides or
        /// shows do not re-trigger bindings.
        /// </summary>
        public bool ShowRibbon
        {
            get
            {
                return _showRibbon;
            }
            set
            {
                if (_showRibbon != value)
                {
                    _showRibbon = value;
                    OnPropertyChanged("ShowRibbon");
                }
            }
        }
        public Brush RibbonColor 
        {
            get
            { 
                // The as-cast yields null when there is no current Application or the resource is
                // not a Brush.
                return Application.Current?.FindResource("TSFUIgradientBlueDark") as System.Windows.Media.Brush;
            }
        }
        public string RibbonText
        {
            get
            {
                // Any count of 1 or less, including 0, falls through to the single-update message;
                // for example, 3 uses the formatted "X updates" text with 3.
                if (SettingProvider.Instance.AvailableUpdatesCount > 1)
                {
                    return string.Format(Localization.Localized.RibbonXUpdatesAvailable, SettingProvider.Instance.AvailableUpdatesCount);
                }
                return Localization.Localized.RibbonOneUpdateAvailable;
            }
        }
        public RibbonUpdatesViewModel()
        {
            SettingProvider.Instance.PropertyChanged += SettingProvider_PropertyChanged;
            RibbonClick = new RelayCommand(Ribbon_Clicked);
            // The timer starts at once, so the first tick, one minute after construction, sets
            // ShowRibbon to false even if no report has come in.
            _timer = new()
            {
                Interval = TimeSpan.FromMinutes(1),
            };
            _timer.Tick += Timer_Tick;
            _timer.Start();
        }

        private void SettingProvider_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName == "AvailableUpdatesCount")
            {
                // Both conditions must hold; if either is false the ribbon is hidden immediately,
                // without waiting for the timer.
                ShowRibbon = SettingProvider.Instance.GetSetting("CheckForUpdatesOnStartupEnabled").GetValue<bool>() && SettingProvider.Instance.UpdatesAvailable;
                if (ShowRibbon)
                {
                    // Shown for a minute from the report
                    _timer.Stop();
                    _timer.Start();
                }
                // RibbonText depends on the count, so it is re-announced on every count change,
                // whether the ribbon is shown or not.
                OnPropertyChanged("RibbonText");
            }
        }
        private void Timer_Tick(object? sender, EventArgs e)
        {
            // After hiding, the timer stays stopped until the next qualifying count change
            // restarts it.
            ShowRibbon = false;
            _timer.Stop();
        }
        private void Ribbon_Clicked()
        {
            // With an expired license, the paid-update popup is shown only when paid updates are
            // in the ExpiredTryLater state and updates exist; every other case opens the update
            // dialog.
            if (LicenseController.Instance.LicenseInformation.LicenseState.In(LicenseState.Expired))
            {
                if(LicenseController.Instance.LicenseInformation.PaidUpdatesState == PaidUpdatesState.ExpiredTryLater && SettingProvider.Instance.UpdatesAvailable)
                {
                    NavigationProvider.Instance.NavigatePopup(ApplicationPage.PaidUpdate);
                }
                else
                {
                    UpdateController.Instance.OpenUpdateDialog(false);
                }
            }
            else
            {
                UpdateController.Instance.OpenUpdateDialog(false);
            }     
        }
    }
}
