/*
 * Code-behind for the ribbon, which is a Button; it only loads its XAML markup.
 */
using System.Windows.Controls;

namespace FenleNex.Win.SharedDependencies.UIComponents.Components.Ribbon.Views;
/// <summary>
/// Interaction logic for RibbonView.xaml
/// </summary>
public partial class RibbonView : Button
{
    public RibbonView()
    {
        InitializeComponent();
    }
}
