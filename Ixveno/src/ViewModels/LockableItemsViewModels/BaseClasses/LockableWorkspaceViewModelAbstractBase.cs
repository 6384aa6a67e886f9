using CommunityToolkit.Mvvm.Input;
using DriveLocking;
using DriveLocking.Interfaces;
using FenleNex.Win.SharedDependencies.Utilities.Messenger;
using Ixveno.Helpers;
using Ixveno.Pages;
using Ixveno.ViewModels.LockableItemsViewModels.Interfaces;
using Localization;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Media;
using Workspaces;
using Workspaces.Interfaces;

namespace Ixveno.ViewModels.LockableItemsViewModels.BaseClasses
{
	/// <summary>
	/// A workspace row of the bin-locking list: enable, disable and remove it through
	/// WorkspaceManager, share it with everyone through the settings file of the volume it lies on,
	/// and put it in a group.
	/// </summary>
	public abstract class LockableWorkspaceViewModelAbstractBase : LockableItemViewModelAbstractBase, ILockableWorkspaceViewModel
	{
		private IReadOnlyList<string> m_AvailableGroupNames = [];

		public new ILockableWorkspace Volume => (ILockableWorkspace)base.Volume!;

		public IWorkspace Workspace => Volume.Workspace;

		public override string DisplayName
		{
			get
			{
				return TruncateWithEllipsis(Volume.Label, 20) + (IsEnabled ? " (" + Volume.DriveLetter.TrimEnd('\\') + ")" : string.Empty);
			}
		}

		public override bool IsEnabled => Workspace.IsEnabled;

		public override string ToolTip => IsDefinedByStorage ? Localized.WorkspaceToolTipDefinedByStorage : Workspace.Path;

		public override string MenuIcon => "\uE731";

		public override bool MenuIconVisible => IsDefinedByStorage;

		public override SolidColorBrush Status
		{
			get
			{
				if (IsBusy)
				{
					return new SolidColorBrush(Colors.Transparent);
				}
				return new SolidColorBrush(IsEnabled ? Colors.Lime : Colors.Gray);
			}
		}

		public string Group => Workspace.Group;

		public IReadOnlyList<string> AvailableGroupNames => m_AvailableGroupNames;

		public bool IsReachable => Workspace.IsReachable;

		public bool IsDefinedByStorage => Workspace.IsDefinedByStorage;

		public bool CanBePromotedToDefinedByStorage => !IsDefinedByStorage && IsParentDiskWritable;

		public bool IsParentDiskWritable { get; }

		public string EnableMenuItemDisplayName => IsReachable ? Localized.WorkspaceMenuItemEnable : Localized.WorkspaceMenuItemEnableUnreachable;

		public bool IsEnabledForEveryone
		{
			get { return Workspace.IsEnabledForEveryone; }
			set { ItemsProvider.Instance.SetEnabledByStorageWorkspaceModelDisabledState(Workspace, !value); }
		}

		public bool IsMenuItemEnableForEveryoneVisible => IsDefinedByStorage && IsParentDiskWritable && !IsEnabledForEveryone;

		public bool IsMenuItemDisableForEveryoneVisible => IsDefinedByStorage && IsParentDiskWritable && IsEnabledForEveryone;

		public ICommand? DisableWorkspaceClick { get; set; }
		public ICommand? EnableWorkspaceClick { get; set; }
		public ICommand? RemoveWorkspaceClick { get; set; }
		public ICommand? ShareWorkspaceClick { get; set; }
		public ICommand? UnshareWorkspaceClick { get; set; }
		public ICommand? EnableWorkspaceForEveryoneClick { get; set; }
		public ICommand? DisableWorkspaceForEveryoneClick { get; set; }
		public ICommand? CreateWorkspaceGroupClick { get; set; }
		public ICommand? SetWorkspaceGroupClick { get; set; }
		public ICommand? RemoveFromGroupClick { get; set; }
		public ICommand? RefreshAvailableGroupsCommand { get; set; }

		protected LockableWorkspaceViewModelAbstractBase(ILockableWorkspace volume) : base(volume)
		{
			IsParentDiskWritable = IsRootDiskWritable(volume.Workspace.Path);
			DisableWorkspaceClick = new AsyncRelayCommand(() => Task.Run(() => WorkspaceManager.Instance.Disable(Workspace)));
			EnableWorkspaceClick = new AsyncRelayCommand(EnableWorkspace);
			RemoveWorkspaceClick = new AsyncRelayCommand(() => Task.Run(() => WorkspaceManager.Instance.Remove(Workspace)));
			ShareWorkspaceClick = new RelayCommand(() => ItemsProvider.Instance.AddEnabledByStorageWorkspaceModel(Workspace, false));
			UnshareWorkspaceClick = new RelayCommand(() => ItemsProvider.Instance.RemoveEnabledByStorageWorkspaceModel(Workspace));
			EnableWorkspaceForEveryoneClick = new RelayCommand(() => IsEnabledForEveryone = true);
			DisableWorkspaceForEveryoneClick = new RelayCommand(() => IsEnabledForEveryone = false);
			CreateWorkspaceGroupClick = new RelayCommand(CreateWorkspaceGroup);
			SetWorkspaceGroupClick = new RelayCommand<string>(group => ItemsProvider.Instance.SetWorkspaceGroup(Workspace, group ?? string.Empty));
			RemoveFromGroupClick = new RelayCommand(() => ItemsProvider.Instance.SetWorkspaceGroup(Workspace, string.Empty));
			RefreshAvailableGroupsCommand = new RelayCommand(RefreshAvailableGroups);
			Workspace.PropertyChanged += Workspace_PropertyChanged;
		}

		private Task EnableWorkspace()
		{
			AnimateProgress(1000);
			return Task.Run(() => WorkspaceManager.Instance.Enable(Workspace));
		}

		/// <summary>
		/// The popup names the new group; it learns the workspace from the message, sent once the
		/// popup is open.
		/// </summary>
		private void CreateWorkspaceGroup()
		{
			NavigationProvider.Instance.NavigatePopup(ApplicationPage.CreateWorkspaceGroup);
			Messenger.Send(new CreateWorkspaceGroupMessage(Workspace));
		}

		/// <summary>
		/// The groups of the other workspaces in the list, which this one can move to.
		/// </summary>
		private void RefreshAvailableGroups()
		{
			m_AvailableGroupNames = ItemsProvider.Instance.GetItems()
				.OfType<ILockableWorkspace>()
				.Select(lockableWorkspace => lockableWorkspace.Workspace.Group)
				.Where(group => !string.IsNullOrEmpty(group) && group != Group)
				.Distinct()
				.Order()
				.ToList();
			OnPropertyChanged("AvailableGroupNames");
		}

		private void Workspace_PropertyChanged(object? sender, PropertyChangedEventArgs e)
		{
			OnPropertyChanged(e.PropertyName!);
			switch (e.PropertyName)
			{
				case "IsEnabled":
					OnPropertyChanged("DisplayName");
					OnPropertyChanged("Status");
					break;
				case "IsReachable":
					OnPropertyChanged("EnableMenuItemDisplayName");
					break;
				case "IsDefinedByStorage":
				case "IsEnabledForEveryone":
					OnPropertyChanged("CanBePromotedToDefinedByStorage");
					OnPropertyChanged("ToolTip");
					OnPropertyChanged("MenuIconVisible");
					OnPropertyChanged("IsMenuItemEnableForEveryoneVisible");
					OnPropertyChanged("IsMenuItemDisableForEveryoneVisible");
					break;
			}
		}
	}
}
