/*
 * Backs the main window's menu, binding to itself so the XAML can read its computed properties.
 * Because those properties are worked out on each read and not stored, the constructor subscribes
 * to the licence, settings and navigation singletons, and their change events re-raise
 * PropertyChanged. Click handlers hand off to navigation popups, the update dialog, log
 * collection, the about dialog, workspace import and workspace refresh. Workspace errors arrive as
 * events and are moved onto the UI dispatcher before the error popup opens.
 */
#region references
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using DriveLocking;
using Localization;
using Ixveno.Dialogs;
using Ixveno.Helpers;
using Ixveno.Pages;
using Ixveno.WorkspaceImportWizard;
using FenleNex.Win.SharedDependencies.LicenseController.License;
using FenleNex.Win.SharedDependencies.LicenseController.License.Types;
using FenleNex.Win.SharedDependencies.UpdateController.Types;
using FenleNex.Win.SharedDependencies.Utilities.Collection;
using FenleNex.Win.SharedDependencies.Utilities.FileSystem;
using FenleNex.Win.SharedDependencies.Utilities.Formatting;
using Workspaces;
using Settings;
#endregion
namespace Ixveno.Controls;

public partial class RLW_Menu : UserControl, INotifyPropertyChanged
{
	private static readonly log4net.ILog m_Logger = log4net.LogManager.GetLogger(typeof(RLW_Menu));

	public string MenuAboutHeader => string.Format(Localization.Localized.MenuAboutHeader, "Ixveno");

	/// <summary>
	/// True only when the startup update-check setting is on and activation mode is not MANUAL. If
	/// LicenseController.Instance is null, the null-conditional gives null, which is not MANUAL, so
	/// the item still shows.
	/// </summary>
	public bool ShowMenuItemCheckForUpdates
	{
		get
		{
			if (SettingProvider.Instance.GetSetting("CheckForUpdatesOnStartupEnabled").GetValue<bool>())
			{
				return LicenseController.Instance?.LicenseActivationMode != LicenseActivationMode.MANUAL;
			}

			return false;
		}
	}

	/// <summary>
	/// The License item shows once there is a licence or a trial to show.
	/// </summary>
	public bool ShowMenuItemLicense => !CollectionHelper.In(LicenseController.Instance.LicenseInformation.LicenseState, LicenseState.NotActivated);

	/// <summary>
	/// The workspace items show for the licences that allow workspaces (Pro, Pro trial).
	/// </summary>
	public bool ShowWorkspaceMenuItems => LicenseController.Instance.LicenseInformation.Pro ||
		CollectionHelper.In(LicenseController.Instance.LicenseInformation.LicenseState, LicenseState.ProActive, LicenseState.ProTrial);

	/// <summary>
	/// Requires bin locking to be active, and is false while the import wizard page is current, so
	/// workspace actions are disabled during an import.
	/// </summary>
	public bool AreWorkspaceMenuItemsEnabled
	{
		get
		{
			if (SettingProvider.Instance.IsBinLockingActivated)
			{
				return NavigationProvider.Instance.CurrentPage is not IWorkspaceImportWizardPage;
			}

			return false;
		}
	}

	public event PropertyChangedEventHandler? PropertyChanged;

	public RLW_Menu()
	{
		InitializeComponent();
		// Bindings in the XAML resolve against this control's own properties.
		DataContext = this;
		LicenseController.Instance.LicenseInformationChanged += LicenseInformation_PropertyChanged;
		SettingProvider.Instance.PropertyChanged += SettingProvider_PropertyChanged;
		NavigationProvider.Instance.PropertyChanged += NavigationProvider_PropertyChanged;
		WorkspaceManager.Instance.WorkspaceError += OnWorkspaceError;
	}

	private async void Exit_Click(object sender, RoutedEventArgs e)
	{
		Application.Current?.Dispatcher.Invoke(Application.Current.Shutdown);
	}

	private void LicenseClick(object sender, RoutedEventArgs e)
	{
		// Both expired licence states, with or without an API key, lead to the Trial page.
		// TRIAL_EXPIRED leads to TrialExpired, and every other state leads to Licensed.
		if (CollectionHelper.In(LicenseController.Instance.LicenseInformation.LicenseState, LicenseState.EXPIRED_WITH_APIKEY, LicenseState.EXPIRED_WITHOUT_APIKEY))
		{
			NavigationProvider.Instance.NavigatePopup(ApplicationPage.Trial);
			return;
		}

		if (LicenseController.Instance.LicenseInformation.LicenseState == LicenseState.TRIAL_EXPIRED)
		{
			NavigationProvider.Instance.NavigatePopup(ApplicationPage.TrialExpired);
			return;
		}

		NavigationProvider.Instance.NavigatePopup(ApplicationPage.Licensed);
	}

	private void CheckForUpdates_Click(object sender, RoutedEventArgs e)
	{
		WpfDialogs.ShowUpdateDialog();
	}

	private void CollectSupportLogging_Click(object sender, RoutedEventArgs e)
	{
		CollectLogsHelper.SaveLogsForSupport();
	}

	private void AboutIxveno_Click(object sender, RoutedEventArgs e)
	{
		string product = "Ixveno";
		string supportEmail = "support@mail.example";
		string author = "Example Studio";
		string since = "2019";
		string current = DateTime.Now.Year.ToString();

		// Joins the friendly version, the revision in brackets and a release-type suffix. For
		// example, if the friendly string is "2.1", the revision is 345 and the build is BETA, the
		// result is "2.1 (345) - β".
		string productVersion = VersionFormatting.FormatVersion(SettingProvider.Instance.ApplicationVersion, false) + $" ({SettingProvider.Instance.ApplicationVersion.Revision})" + (SettingProvider.Instance.AppReleaseType switch
		{
			ReleaseTypeEnum.ALPHA => " - α",
			ReleaseTypeEnum.BETA => " - β",
			_ => string.Empty,
		});

		// Each button's third value is the id that the dialog returns when that button is chosen.
		int result = AlertDialog.ShowCustomDialog(null,
			string.Format(Localization.Localized.AppVersion, product, productVersion),
			string.Format(Localization.Localized.AboutDialogDescription, product, supportEmail, since, current, author),
			new Tuple<string, bool, int>[] {
				new(Localization.Localized.AboutDialogButtonAcknowledgments, false, 0),
				new(string.Format(Localization.Localized.AboutDialogButtonWebsite, "Ixveno"), false, 1),
				new(Localization.Localized.AlertOk, false, 2)
			}, null);
		// Id 0 opens the acknowledgements file and id 1 opens the website. OK (id 2) or any other
		// result does nothing.
		switch (result)
		{
			case 0:
				FileFolderHelper.ShowFileInWindowsDefaultApplication(SettingProvider.Instance.CompleteAcknowledgementsPath);
				break;
			case 1:
				FileFolderHelper.ShowUrlInWindowsDefaultBrowser(global::Resources.Constants.WEBSITE_APP);
				break;
		}
	}

	private async void ScanForWorkspaces_Click(object sender, RoutedEventArgs e)
	{
		// Only the first selected path is used, and an empty selection ends the handler.
		string[] workspacePaths = WpfDialogs.SelectItemsDialog(true, Environment.GetFolderPath(Environment.SpecialFolder.MyComputer), false, Application.Current?.Dispatcher);
		if (workspacePaths.Length < 1)
		{
			return;
		}
		string workspaceFolderPath = workspacePaths[0];
		try
		{
			WorkspaceImport importWorkspace = new(workspaceFolderPath);
			await importWorkspace.StartWizardAsync();
		}
		catch (Exception ex)
		{
			m_Logger.Error($"Importing workspaces from {workspaceFolderPath} failed", ex);
		}
	}

	private void RefreshWorkspaces_Click(object sender, RoutedEventArgs e)
	{
		// Storage-enabled flags are reloaded first, so the path lists read next reflect them.
		Application.Current.Dispatcher.BeginInvoke(() =>
		{
			ItemsProvider.Instance.ReloadEnabledByStorageForAllDrives();
			WorkspaceManager.Instance.RefreshDefinedByStorageWorkspacesAsync(
				ItemsProvider.Instance.GetWorkspacesPathsDefinedByStorageForAllDrives(),
				ItemsProvider.Instance.GetMappedPathsForAllDrives());
		});
	}

	protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
	{
		PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}

	private void LicenseInformation_PropertyChanged(object? sender, PropertyChangedEventArgs e)
	{
		OnPropertyChanged("ShowMenuItemLicense");
		OnPropertyChanged("ShowWorkspaceMenuItems");
		OnPropertyChanged(nameof(ShowMenuItemCheckForUpdates));
	}

	private void SettingProvider_PropertyChanged(object? sender, PropertyChangedEventArgs e)
	{
		// This property depends on both settings and navigation, so both handlers re-raise it.
		OnPropertyChanged(nameof(AreWorkspaceMenuItemsEnabled));
	}

	private void NavigationProvider_PropertyChanged(object? sender, PropertyChangedEventArgs e)
	{
		OnPropertyChanged(nameof(AreWorkspaceMenuItemsEnabled));
	}

	private void OnWorkspaceError(object? sender, EventArgs e)
	{
		// Queued on the dispatcher so the popup opens on the UI thread whichever thread raised the
		// error.
		Application.Current?.Dispatcher.BeginInvoke(DispatcherPriority.Normal, () =>
		{
			NavigationProvider.Instance.NavigatePopup(ApplicationPage.WorkspaceError);
		});
	}
}
