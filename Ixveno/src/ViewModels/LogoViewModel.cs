/*
 * Exposes the logo URI for binding: the salon logo for salon licences and the app logo otherwise.
 * It is set once when constructed and set again on each licence change event.
 */
using FenleNex.Win.SharedDependencies.LicenseController.License;
using FenleNex.Win.SharedDependencies.LicenseController.License.Types;
using FenleNex.Win.SharedDependencies.Utilities.Collection;

namespace Ixveno.ViewModels
{
    public class LogoViewModel : ViewModelBase
    {
        private string _logoSource;
        public string LogoSource
        {
            get => _logoSource;
            private set
            {
                // PropertyChanged is raised only when the URI really changes, so a licence event
                // that gives the same logo refreshes nothing.
                if (_logoSource != value)
                {
                    _logoSource = value;
                    OnPropertyChanged(nameof(LogoSource));
                }
            }
        }

        public LogoViewModel() : base()
        {
            // At construction, a salon licence still in the NotActivated state gets the app logo.
            // The change handler below checks only the Salon flag.
            LogoSource = LicenseController.Instance.LicenseInformation.Salon && !CollectionHelper.In(LicenseController.Instance.LicenseInformation.LicenseState,
                            LicenseState.NotActivated) ? UIDefines.SalonLogo.UriSource.AbsoluteUri : UIDefines.AppLogo.UriSource.AbsoluteUri;

            LicenseController.Instance.LicenseChangedEvent += LicenseController_LicenseOrTrialChangedEvent;
        }

        private void LicenseController_LicenseOrTrialChangedEvent(object? sender, EventArgs e)
        {
            LogoSource = LicenseController.Instance.LicenseInformation.Salon ? UIDefines.SalonLogo.UriSource.AbsoluteUri : UIDefines.AppLogo.UriSource.AbsoluteUri;
        }
    }
}
