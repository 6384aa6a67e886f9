/*
 * Tray icon menu that hands out its MainContextMenu resource and handles the log collection,
 * update check and quit items.
 */
#region references
using System.Windows;
using System.Windows.Controls;
using Ixveno.Dialogs;
#endregion
namespace Ixveno.Controls;

public partial class TrayMenu : UserControl
{
	private ContextMenu _contextMenu;

	public TrayMenu()
	{
		InitializeComponent();

		_contextMenu = (ContextMenu)Resources["MainContextMenu"];
	}

	private void CollectLogsClick(object sender, RoutedEventArgs e)
	{
		CollectLogsHelper.SaveLogsForSupport();
	}

	private void CheckForUpdatesClick(object sender, RoutedEventArgs e)
	{
		WpfDialogs.ShowUpdateDialog();
	}

	private void QuitClick(object sender, RoutedEventArgs e)
	{
		Application.Current.Shutdown();
	}

	/// <summary>
	/// Returns the same instance each time, looked up once in the constructor.
	/// </summary>
	public ContextMenu GetContextMenu()
	{
		return _contextMenu;
	}
}
