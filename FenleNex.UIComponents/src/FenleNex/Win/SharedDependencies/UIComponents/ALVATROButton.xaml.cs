/*
 * Wraps one button in a user control whose visibility can be turned off through a plain CLR
 * property.
 */
using System.Windows;
using System.Windows.Controls;


namespace FenleNex.Win.SharedDependencies.UIComponents
{
    /// <summary>
    /// Interaction logic for ALVATROButton.xaml
    /// </summary>
    public partial class ALVATROButton : UserControl
    {
        private bool _isButtonVisible = true;

        public ALVATROButton()
        {
            InitializeComponent();
        }

        public string Title { get; set; }

        public bool IsButtonVisible
        {
            get
            {
                return _isButtonVisible;
            }
            set
            {
                _isButtonVisible = value;
                // False collapses the inner button and true shows it again.
                ALVATROButtonComponent.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }
    }
}
