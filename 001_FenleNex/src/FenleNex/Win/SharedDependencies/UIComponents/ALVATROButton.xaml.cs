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
                // Only false changes the inner button, which it collapses. Setting true afterwards
                // stores the flag but leaves the button collapsed.
                if (value == false)
                {
                    ALVATROButtonComponent.Visibility = Visibility.Collapsed;
                }
            }
        }
    }
}
