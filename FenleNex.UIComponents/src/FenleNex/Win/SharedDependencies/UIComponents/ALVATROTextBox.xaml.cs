/*
 * A TextBox subclass that adds a string PlaceHolder dependency property, so the placeholder can be
 * set or bound from XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace FenleNex.Win.SharedDependencies.UIComponents
{
    /// <summary>
    /// Interaction logic for ALVATROTextBox.xaml
    /// </summary>
    public partial class ALVATROTextBox : TextBox
    {
        /// <summary>
        /// The default is an empty string, so reading PlaceHolder never returns null unless a
        /// caller sets it to null.
        /// </summary>
        private static readonly DependencyProperty _placeHolderProperty = DependencyProperty.Register(
            "PlaceHolder",
            typeof(string),
            typeof(ALVATROTextBox),
            new FrameworkPropertyMetadata(string.Empty)); // Creating a property to be used on XAML
        
        public string PlaceHolder
        {
            get => (string)GetValue(_placeHolderProperty);
            set => SetValue(_placeHolderProperty, value); 
        }

        public ALVATROTextBox()
        {
            InitializeComponent();
        }
    }
}
