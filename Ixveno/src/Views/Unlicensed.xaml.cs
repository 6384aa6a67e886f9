/*
 * Checks a typed product key on each key release against the validation rule from the license
 * controller, and enables the activate button only for valid input. When Enter is pressed with
 * valid input, it presses that button through its UI Automation invoke pattern so the normal click
 * handlers run. Hyperlinks in the view are opened in the system's default browser.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using FenleNex.Win.SharedDependencies.LicenseController.License;

namespace Ixveno.Views
{

    /// <summary>
    /// Interaction logic for Unlicensed.xaml
    /// </summary>
    public partial class Unlicensed : UserControl
    {
        /// <summary>
        /// Null when the license controller provides no rule; validation then falls back to a
        /// non-empty check.
        /// </summary>
        private System.Windows.Controls.ValidationRule _ValidationRule;

        public Unlicensed()
        {
            InitializeComponent();

            // Cache the validation rule to use for when the input changes
            _ValidationRule = FenleNex.Win.SharedDependencies.LicenseController.License.LicenseController.Instance.ProductKeyValidation;
        }

        private void TxtInput_KeyUp(object sender, KeyEventArgs e)
        {
            // Validate the input
            var isValid = ValidateInput(ActivationNumberInput.Text);

            if ((e.Key == Key.Enter || e.Key == Key.Return) && isValid)
            {
                // Perform all of the actions required to activate
                var button = new ButtonAutomationPeer(ActivateLicenseButton);
                var invokeProv = button.GetPattern(PatternInterface.Invoke) as IInvokeProvider;
                invokeProv.Invoke();
            }
        }

        private bool ValidateInput(string input)
        {
            // When a rule exists, its result replaces this non-empty check entirely, so the rule
            // alone decides. The rule is called with a null culture.
            var isValid = !string.IsNullOrEmpty(input);
            if (_ValidationRule != null)
            {
                isValid = _ValidationRule.Validate(input, null).IsValid;
            }
            // The button state is updated on every call, so any keystroke can disable it again.
            ActivateLicenseButton.IsEnabled = isValid;
            return isValid;
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            FenleNex.Win.SharedDependencies.Utilities.FileSystem.FileFolderHelper.ShowUrlInWindowsDefaultBrowser(e.Uri.AbsoluteUri);
            // Marking the event handled keeps other handlers from acting on the same link.
            e.Handled = true;
        }
    }
}
