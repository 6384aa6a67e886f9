using System.Windows;
using System.Windows.Controls;
using FenleNex.Win.SharedDependencies.LicenseController.License;
using FenleNex.Win.SharedDependencies.W.HelpAndLicensing.CommonLicenseUIActivityTracking;
using FenleNex.Win.SharedDependencies.Utilities.UI;
using FenleNex.Win.SharedDependencies.Utilities.Launcher;
using FenleNex.Win.SharedDependencies.W.HelpAndLicensing;

namespace Ixveno.Views
{

    public partial class TrialExpired : UserControl
    {
        public TrialExpired()
        {
            InitializeComponent();
        }
    }
}
