/*
 * Code-behind for the crash-report view; it only loads its XAML markup.
 */
using System.Windows.Controls;

namespace FenleNex.Win.SharedDependencies.UIComponents.Components.Sentry.Views;
/// <summary>
/// Interaction logic for SentryView.xaml
/// </summary>
public partial class SentryView : UserControl
{
    public SentryView()
    {
        InitializeComponent();
    }
}
