/*
 * Wraps an IVolume for data binding. It exposes three flags: a user ignore flag, a storage ignore
 * flag and a storage-override flag, and derives IsIgnored, IsEnabled, the Status brush and the
 * menu icon from them. The flag setters write through to the volume's EnabledByStorage and
 * EnabledByUserVolume objects and raise notifications for the properties that depend on each flag.
 * When the volume itself reports a change to EnabledByStorage, the same notifications are relayed.
 * Four RelayCommands, built in the constructor, move the flags between states.
 */
using CommunityToolkit.Mvvm.Input;
using DriveLocking.Interfaces;
using Ixveno.ViewModels.LockableItemsViewModels.Interfaces;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Windows.Media;

namespace Ixveno.ViewModels.LockableItemsViewModels.BaseClasses
{
	public abstract class LockableVolumeViewModelAbstractBase : LockableItemViewModelAbstractBase, ILockableVolumeViewModel
	{
		/// <summary>
		/// This hides the base Volume. The cast throws if the wrapped item is not an IVolume.
		/// </summary>
		public new IVolume Volume => (IVolume)base.Volume!;

		public override string ToolTip
		{
			get
			{
				return Volume.Mapping;
			}
		}

		public override string MenuIcon
		{
			get
			{
				return this.IsIgnoredByStorage ? "\uE731" : "\uE712";
			}
		}

		public override bool MenuIconVisible
		{
			get
			{
				return this.IsIgnoredByStorage;
			}
		}

		/// <summary>
		/// A busy item gets a transparent brush. Otherwise the brush is lime when the volume is not
		/// ignored and gray when it is.
		/// </summary>
		public override SolidColorBrush Status
		{
			get
			{
				if (!this.IsBusy)
				{
					if (!this.IsIgnored)
					{
						return new SolidColorBrush(Colors.Lime);
					}
					return new SolidColorBrush(Colors.Gray);
				}
				return new SolidColorBrush(Colors.Transparent);
			}
		}

		public override bool IsEnabled
		{
			get
			{
				return !IsIgnored;
			}
		}

		public bool IsIgnored
		{
			get
			{
				// && binds tighter than ||, so the user flag always ignores the volume, while the
				// storage flag does so only without the override. Example: storage true, override
				// true, user false gives false.
				return this.IsIgnoredByUser || this.IsIgnoredByStorage && !this.IsOverwriteEnabledByStorage;
			}
		}

		public bool IsIgnoredByStorage
		{
			get
			{
				return Volume.EnabledByStorage.Ignore;
			}
			set
			{
				IVolume volume = Volume;
				// Notifications are raised only on a real change.
				if (volume.EnabledByStorage.Ignore != value)
				{
					volume.EnabledByStorage.Ignore = value;
					OnPropertyChanged("IsIgnoredByStorage");
					OnPropertyChanged("Status");
					OnPropertyChanged("IsIgnored");
					OnPropertyChanged("IsEnabled");
					// MenuIcon and MenuIconVisible depend only on the storage flag, so only this
					// setter raises them.
					OnPropertyChanged("MenuIcon");
					OnPropertyChanged("MenuIconVisible");
				}
			}
		}

		public bool IsIgnoredByUser
		{
			get
			{
				return Volume.EnabledByUserVolume.Ignore;
			}
			set
			{
				IVolume volume = Volume;
				if (volume.EnabledByUserVolume.Ignore != value)
				{
					volume.EnabledByUserVolume.Ignore = value;
					OnPropertyChanged("IsIgnoredByUser");
					OnPropertyChanged("Status");
					OnPropertyChanged("IsIgnored");
					OnPropertyChanged("IsEnabled");
				}
			}
		}

		public bool IsOverwriteEnabledByStorage
		{
			get
			{
				// The override is stored on the user-volume settings, not on EnabledByStorage.
				return Volume.EnabledByUserVolume.OverwriteEnabledByStorage;
			}
			set
			{
				IVolume volume = Volume;
				if (volume.EnabledByUserVolume.OverwriteEnabledByStorage != value)
				{
					volume.EnabledByUserVolume.OverwriteEnabledByStorage = value;
					OnPropertyChanged("IsOverwriteEnabledByStorage");
					OnPropertyChanged("Status");
					OnPropertyChanged("IsIgnored");
					OnPropertyChanged("IsEnabled");
				}
			}
		}

		public bool CanBeIgnoredByStorage {
			get {
				return this.IsDiskWritable;
			}
		}

		public virtual bool IsDiskWritable { get; private set; }

		public ICommand IgnoreVolumeForUserClick { get; set; }

		public ICommand UnignoreVolumeForUserClick { get; set; }

		public ICommand IgnoreVolumeForStorageClick { get; set; }

		public ICommand UnignoreVolumeForStorageClick { get; set; }

		protected LockableVolumeViewModelAbstractBase(IItem volume) : base(volume)
		{
			// This is computed once, so CanBeIgnoredByStorage stays fixed for this instance.
			this.IsDiskWritable = LockableItemViewModelAbstractBase.IsRootDiskWritable(Volume.Path);
			this.IgnoreVolumeForUserClick = new RelayCommand(this.IgnoreVolumeForUser);
			this.UnignoreVolumeForUserClick = new RelayCommand(this.UnignoreVolumeForUser);
			this.IgnoreVolumeForStorageClick = new RelayCommand(this.IgnoreVolumeForStorage);
			this.UnignoreVolumeForStorageClick = new RelayCommand(this.UnignoreVolumeForStorage);
			Volume.PropertyChanged += Volume_PropertyChanged;
		}

		void Volume_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Other volume property changes are not relayed.
			if (e.PropertyName == "EnabledByStorage")
			{
				this.OnPropertyChanged("IsIgnoredByStorage");
				this.OnPropertyChanged("IsIgnored");
				this.OnPropertyChanged("IsEnabled");
				this.OnPropertyChanged("Status");
				this.OnPropertyChanged("MenuIcon");
				this.OnPropertyChanged("MenuIconVisible");
			}
		}

		private async void IgnoreVolumeForUser()
		{
			// When storage ignores the volume and the user had overridden that, clearing the
			// override is enough to ignore it. Example: storage true, override false, user false
			// gives IsIgnored true.
			if (this.IsIgnoredByStorage && this.IsOverwriteEnabledByStorage)
			{
				this.IsOverwriteEnabledByStorage = false;
				this.IsIgnoredByUser = false;
				return;
			}

			this.IsOverwriteEnabledByStorage = false;
			this.IsIgnoredByUser = true;
		}

		private async void UnignoreVolumeForUser()
		{
			this.AnimateProgress(1000);
			// Clearing the user flag alone would leave a storage-ignored volume ignored, so the
			// override is also set.
			this.IsIgnoredByUser = false;
			if (this.IsIgnoredByStorage) {
				this.IsOverwriteEnabledByStorage = true;
			}
		}

		private async void IgnoreVolumeForStorage()
		{
			this.IsIgnoredByStorage = true;
		}

		private async void UnignoreVolumeForStorage()
		{
			// The user flag and the override are cleared first, so once the storage flag clears,
			// IsIgnored ends false.
			this.IsIgnoredByUser = false;
			this.IsOverwriteEnabledByStorage = false;
			this.AnimateProgress(1000);
			this.IsIgnoredByStorage = false;
		}
	}
}
