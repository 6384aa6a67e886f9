/*
 * Backs the trial request popup. The view writes name and email into plain properties,
 * RequestTrial sends them with a source label to the license controller, and the returned flag is
 * stored in TrialRequested for the view to react to. Trial days left and license state are read
 * live from the license controller, whose change events are forwarded under the same property
 * names.
 */
using System;
using System.Collections.Generic;
using FenleNex.Win.SharedDependencies.LicenseController.License.Types;
using System.Windows.Input;
using FenleNex.Win.SharedDependencies.Utilities.Formatting;
using System.Windows;
using log4net;
using FenleNex.Win.SharedDependencies.LicenseController.License;
using CommunityToolkit.Mvvm.Input;
using Ixveno.Helpers;
using System.ComponentModel;

namespace Ixveno.ViewModels
{
    class TrialRequestViewModel : ViewModelBase
    {
        string m_TrialEmail;
        string m_TrialFirstName;
        string m_TrialLastName;
        bool m_TrialRequested;
        private int m_TrialDaysLeft;
        private LicenseState m_LicenseState;

        /// <summary>
        /// The name and email setters raise no change notification; the view writes them and only
        /// RequestTrial reads them.
        /// </summary>
        public string TrialEmail
        {
            get
            {
                return m_TrialEmail;
            }
            set
            {
                m_TrialEmail = value;
            }
        }

        public string TrialFirstName
        {
            get
            {
                return m_TrialFirstName;
            }
            set
            {
                m_TrialFirstName = value;
            }
        }

        public string TrialLastName
        {
            get
            {
                return m_TrialLastName;
            }
            set
            {
                m_TrialLastName = value;
            }
        }

        public bool TrialRequested
        {
            get
            {
                return m_TrialRequested;
            }
            set
            {
                // Raises the notification only when the value actually changes, so repeating the
                // same result does not refresh the view.
                if (m_TrialRequested != value)
                {
                    m_TrialRequested = value;
                    OnPropertyChanged("TrialRequested");
                }
            }
        }

        public ICommand ClosePopupClick
        {
            get;
            set;
        }

        public ICommand RequestTrialClick
        {
            get;
            set;
        }

        public int TrialDaysLeft => LicenseController.Instance.LicenseInformation.TrialDaysLeft;

        public LicenseState LicenseState => LicenseController.Instance.LicenseInformation.LicenseState;

        public TrialRequestViewModel()
        {
            ClosePopupClick = new RelayCommand(ClosePopup);
            RequestTrialClick = new RelayCommand(RequestTrial);

            LicenseController.Instance.LicenseInformation.PropertyChanged += LicenseInformation_PropertyChanged;
        }

        /// <summary>
        /// Re-raises each license information change under the same name, so a change to
        /// TrialDaysLeft or LicenseState there refreshes bindings to the matching properties here.
        /// </summary>
        private void LicenseInformation_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);
        }

        private void ClosePopup()
        {
            NavigationProvider.Instance.ClosePopup();
        }

        private async void RequestTrial()
        {
            Dictionary<string, string> metaData = new Dictionary<string, string>()
            {
                { "firstname", TrialFirstName },
                { "lastname", TrialLastName },
                { "email", TrialEmail },
                { "source", $"{SharedSettings.ApplicationName} for {SharedSettings.ApplicationPlatformName}" }
            };

            // Set from the awaited result, so it keeps its previous value until the request
            // finishes; a false result sets it back to false.
            TrialRequested = await LicenseController.Instance.RequestTrialMail(metaData);
        }
    }
}
