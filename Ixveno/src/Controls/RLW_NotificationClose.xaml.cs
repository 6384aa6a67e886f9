/*
 * Close-to-tray notice whose checkbox reads and writes the CloseNotification entry of the
 * AlertOptOut setting, so users can stop this notice from showing.
 */
using System.Windows;
using Settings;

namespace Ixveno.Controls;

public partial class RLW_NotificationClose
{
	public string NotificationClosedToTray1 => string.Format(Localization.Localized.NotificationClosedToTray1, "Ixveno");

	public RLW_NotificationClose()
	{
		InitializeComponent();
		chkbSuppressNotification.IsChecked = SettingProvider.Instance.GetSetting("AlertOptOut").GetValue<bool>("CloseNotification");
	}

	private void chkbSuppressNotification_Checked(object sender, System.Windows.RoutedEventArgs e)
	{
		// An indeterminate (null) checkbox state is stored as false.
		SettingProvider.Instance.GetSetting("AlertOptOut").SetValue<bool>(chkbSuppressNotification.IsChecked.GetValueOrDefault(), "CloseNotification");
	}
}
