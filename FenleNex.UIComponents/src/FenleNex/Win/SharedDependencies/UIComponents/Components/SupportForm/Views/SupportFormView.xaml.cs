/*
 * Code-behind for the support form view; it only loads its XAML markup.
 */
using System.Windows.Controls;

namespace FenleNex.Win.SharedDependencies.UIComponents.Components.SupportForm.Views;
/// <summary>
/// Interaction logic for SupportFormView.xaml
/// </summary>
public partial class SupportFormView : UserControl
{
    public SupportFormView()
    {
        InitializeComponent();
    }
}
