using CommunityToolkit.Mvvm.Input;
using DriveLocking.Interfaces;
using FenleNex.Win.SharedDependencies.LicenseController.License;
using FenleNex.Win.SharedDependencies.Utilities.Browser;
using FenleNex.Win.SharedDependencies.Utilities.FileSystem;
using FenleNex.Win.SharedDependencies.Utilities.Formatting;
using FenleNex.Win.SharedDependencies.Utilities.Http;
using Ixveno.ViewModels.LockableItemsViewModels.Interfaces;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Media;

namespace Ixveno.ViewModels.LockableItemsViewModels.BaseClasses
{
	/// <summary>
	/// One row of the bin-locking list: an item of ItemsProvider with its name, its status colour,
	/// a busy state and the actions every item has.
	/// </summary>
	public abstract class LockableItemViewModelAbstractBase : ViewModelBase, ILockableItemViewModel
	{
		private bool m_IsVisible = true;
		private bool m_IsBusy;

		public IItem? Volume { get; set; }

		public virtual string DisplayName
		{
			get
			{
				return TruncateWithEllipsis(Volume!.Label, 20) + " (" + Volume.DriveLetter.TrimEnd('\\') + ")";
			}
		}

		public bool IsVisible
		{
			get { return m_IsVisible; }
			set
			{
				if (m_IsVisible != value)
				{
					m_IsVisible = value;
					OnPropertyChanged("IsVisible");
				}
			}
		}

		public bool IsBusy
		{
			get { return m_IsBusy; }
			set
			{
				if (m_IsBusy != value)
				{
					m_IsBusy = value;
					OnPropertyChanged("IsBusy");
					OnPropertyChanged("Status");
				}
			}
		}

		public abstract bool IsEnabled { get; }

		public abstract string ToolTip { get; }

		public abstract string MenuIcon { get; }

		public abstract bool MenuIconVisible { get; }

		public abstract SolidColorBrush Status { get; }

		public ICommand? OpenItemInExplorerClick { get; set; }

		public ICommand? OpenLicenseExtensionInBrowserClick { get; set; }

		protected LockableItemViewModelAbstractBase(IItem volume)
		{
			Volume = volume;
			OpenItemInExplorerClick = new RelayCommand(OpenItemInExplorer);
			OpenLicenseExtensionInBrowserClick = new RelayCommand(OpenLicenseExtensionInBrowser);
			volume.PropertyChanged += Item_PropertyChanged;
		}

		public void OpenItemInExplorer()
		{
			if (Directory.Exists(Volume!.DriveLetter))
			{
				FileFolderHelper.ShowFileOrFolderInExplorer(Volume.DriveLetter);
			}
		}

		/// <summary>
		/// True when a file can be made at the root of the path's disk, where the volume's
		/// settings file is written for everyone.
		/// </summary>
		public static bool IsRootDiskWritable(string path)
		{
			try
			{
				var root = Path.GetPathRoot(path);
				using (File.Create(Path.Combine(root!, Path.GetRandomFileName()), 1, FileOptions.DeleteOnClose))
				{
				}
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Shows the item as busy for the given time, while a change takes effect.
		/// </summary>
		protected void AnimateProgress(int milliseconds)
		{
			Task.Run(async () =>
			{
				IsBusy = true;
				await Task.Delay(milliseconds);
				IsBusy = false;
			});
		}

		protected static string TruncateWithEllipsis(string text, int maxLength)
		{
			if (text.Length > maxLength)
			{
				return StringFormatting.TruncateStringIfTooLong(text, maxLength) + "...";
			}
			return text;
		}

		private void OpenLicenseExtensionInBrowser()
		{
			BrowserHelper.OpenInDefaultBrowser(VanityRedirectHelper.Instance.ExtendUrl(LicenseController.Instance.LicenseInformation.ProductKey, "bin-locking-license-extension-btn"));
		}

		private void Item_PropertyChanged(object? sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "DriveLetter" || e.PropertyName == "Label")
			{
				OnPropertyChanged("DisplayName");
			}
		}
	}
}
