/*
 * A popup whose parameterless constructor loads the XAML, while the other constructor also places
 * the given control inside it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Ixveno.Controls;

public partial class RLW_Popup : Popup
{
	public RLW_Popup(UserControl content) : this() {
		ContentPresenter.Content = content;
	}

	public RLW_Popup()
	{
		InitializeComponent();
	}
}
