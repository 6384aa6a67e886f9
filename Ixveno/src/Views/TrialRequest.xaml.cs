/*
 * Enables the trial-request button only while the typed text parses as an email address. When
 * Enter is pressed with a valid address, it presses that button through its UI Automation invoke
 * pattern, so the same handlers run as for a mouse click. It also subscribes to the view model's
 * property changes whenever the data context becomes a TrialRequestViewModel.
 */
using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Input;
using FenleNex.Win.SharedDependencies.LicenseController.License;

namespace Ixveno.Views
{
    public partial class TrialRequest : UserControl
    {
        public TrialRequest()
        {
            InitializeComponent();
            DataContextChanged += TrialRequest_DataContextChanged;
        }

        private void TrialRequest_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any other data context type, or null, gives null here, and no subscription is made.
            var viewModel = DataContext as Ixveno.ViewModels.TrialRequestViewModel;
            if (viewModel != null)
            {
                viewModel.PropertyChanged += TrialRequest_PropertyChanged;
            }
        }
        private void TrialRequest_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
        }
        private void TxtInput_KeyUp(object sender, KeyEventArgs e)
        {
            // Runs on every key release, so the button state follows each edit, not just Enter.
            var isValidEmail = IsValidEmail(TrialEmailInput.Text);
            RequestTrialButton.IsEnabled = isValidEmail;
            if ((e.Key == Key.Enter || e.Key == Key.Return) && isValidEmail)
            {
                // Perform all of the actions required to request a trial
                var button = new ButtonAutomationPeer(RequestTrialButton);
                var invokeProv = button.GetPattern(PatternInterface.Invoke) as IInvokeProvider;
                invokeProv.Invoke();
            }
        }

        bool IsValidEmail(string email)
        {

            // Text that ends in a period after trimming is rejected before parsing. For example,
            // "a@b." fails here.
            if (email.Trim().EndsWith("."))
            {
                return false;
            }

            try
            {
                // Anything MailAddress can parse counts as valid, and a parse exception returns
                // false.
                var addr = new System.Net.Mail.MailAddress(email);
                RequestTrialButton.IsEnabled = true;
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
