/*
 * Copies TextToCopy to the clipboard when the button is clicked. It then fades in a success or
 * failure label, using a storyboard that holds the label at full opacity for two seconds and fades
 * it out over one.
 */
using System.Threading;
using System.Windows;
using System.Windows.Controls;

using System.Windows.Media.Animation;

namespace FenleNex.Win.SharedDependencies.UIComponents
{
    public partial class ALVATROCopyToClipboard : UserControl
    {
        public ALVATROCopyToClipboard()
        {
            InitializeComponent();
        }

        private static readonly DependencyProperty _textToCopyProperty = DependencyProperty.Register(
            "TextToCopy",
            typeof(string),
            typeof(ALVATROCopyToClipboard),
            new FrameworkPropertyMetadata(string.Empty)); //Creating a property to be used on XAML -> <components:ALVATROCopyToClipboard u:TextToCopy="abcdef"/>

        public string TextToCopy
        {
            get => (string)GetValue(_textToCopyProperty);
            set => SetValue(_textToCopyProperty, value);
        }
        private void CopyPincode_Click(object sender, RoutedEventArgs e)
        {

            // Copying is retried because the clipboard call can throw. Up to 10 attempts with a
            // 100 ms pause between failures block the UI thread for at most about one second.
            var CopyTries = 10;

            while (CopyTries > 0)
            {
                try
                {
                    Clipboard.SetDataObject(TextToCopy);
                }
                catch
                {
                    CopyTries--;
                    Thread.Sleep(100); //Sleeps for 100ms
                    continue;
                }
                break;
            }
            // CopyTries reaches zero only when all 10 attempts threw. A success on the third try
            // leaves it at 8 and shows the success label.
            if (CopyTries == 0)
            {
                (Resources["labelHideAnimation"] as System.Windows.Media.Animation.Storyboard).Begin(txtFailedtoCopy);
            }
            else
            {
                (Resources["labelHideAnimation"] as System.Windows.Media.Animation.Storyboard).Begin(txtCopied);
            }
        }
    }
}
