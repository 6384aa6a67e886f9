using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using DriveLocking;
using DriveLocking.Interfaces;
using DriveLocking.Items;
using Ixveno.ViewModels.LockableItemsViewModels;
using Ixveno.ViewModels.LockableItemsViewModels.Interfaces;

namespace Ixveno.ViewModels
{
    /// <summary>
    /// The main list's Show menu: all items, the volumes only, or the workspaces only.
    /// </summary>
    public enum ShowFilter
    {
        All,
        Volumes,
        Workspaces
    }

    /// <summary>
    /// The main list's Sort menu: alphabetical either way, or None (Reset) for the items' own order.
    /// </summary>
    public enum SortOrder
    {
        None,
        Ascending,
        Descending
    }

    /// <summary>
    /// The main list of the items that bin locking covers: the volumes, the workspaces and their
    /// groups that ItemsProvider holds, the enabled ones first and the disabled ones under their
    /// header, filtered by the search text and the Show menu and ordered by the Sort menu.
    /// </summary>
    public class BinLockingActivatedViewModel : ViewModelBase
    {
        // One view model per item, kept while the item stays in ItemsProvider.
        private readonly Dictionary<IItem, ILockableItemViewModel> _itemViewModels = new();
        private List<IMainListItemViewModel> _listItems = new();
        private string _searchText = string.Empty;
        private ShowFilter _show = ShowFilter.All;
        private SortOrder _sort = SortOrder.None;

        public ObservableCollection<IMainListItemViewModel> Items { get; } = new();

        public ObservableCollection<IMainListItemViewModel> DisabledItems { get; } = new();

        public string SearchText
        {
            get => _searchText;
            set
            {
                _searchText = value ?? string.Empty;
                OnPropertyChanged(nameof(SearchText));
                Arrange();
            }
        }

        public bool IsDisabledVolumesHeaderVisible => DisabledItems.Any(item => item.IsVisible);

        public bool IsNoResultsHeaderVisible => !Items.Concat(DisabledItems).Any(item => item.IsVisible);

        public bool IsShowAll => _show == ShowFilter.All;
        public bool IsShowVolumes => _show == ShowFilter.Volumes;
        public bool IsShowWorkspaces => _show == ShowFilter.Workspaces;
        public bool IsSortAscending => _sort == SortOrder.Ascending;
        public bool IsSortDescending => _sort == SortOrder.Descending;

        public ICommand ShowClick { get; }
        public ICommand SortClick { get; }

        public BinLockingActivatedViewModel()
        {
            ShowClick = new RelayCommand<ShowFilter>(show => { _show = show; Arrange(); });
            SortClick = new RelayCommand<SortOrder>(sort => { _sort = sort; Arrange(); });
            ItemsProvider.Instance.ItemsChanged += ItemsProvider_ItemsChanged;
            Reload();
        }

        /// <summary>
        /// Sets IsVisible of each item (and of each workspace in a group) by the search text and
        /// the Show filter, and gives the items in the Sort order; None keeps their order. A group
        /// shows the workspaces that match, or all of them when its own name matches.
        /// </summary>
        public static List<IMainListItemViewModel> ArrangeItems(IEnumerable<IMainListItemViewModel> items, string searchText, ShowFilter show, SortOrder sort)
        {
            foreach (var item in items)
            {
                if (item is WorkspaceGroupViewModel group)
                {
                    var groupMatches = Matches(group, searchText);
                    foreach (var workspace in group.Workspaces)
                    {
                        workspace.IsVisible = show != ShowFilter.Volumes && (groupMatches || Matches(workspace, searchText));
                    }
                    group.IsVisible = group.Workspaces.Any(workspace => workspace.IsVisible);
                }
                else
                {
                    var isVolume = item is ILockableVolumeViewModel;
                    item.IsVisible = (show == ShowFilter.All || isVolume == (show == ShowFilter.Volumes)) && Matches(item, searchText);
                }
            }

            return sort switch
            {
                SortOrder.Ascending => items.OrderBy(item => item.DisplayName, StringComparer.CurrentCultureIgnoreCase).ToList(),
                SortOrder.Descending => items.OrderByDescending(item => item.DisplayName, StringComparer.CurrentCultureIgnoreCase).ToList(),
                _ => items.ToList()
            };
        }

        private static bool Matches(IMainListItemViewModel item, string searchText)
        {
            return string.IsNullOrWhiteSpace(searchText) || item.DisplayName.Contains(searchText.Trim(), StringComparison.CurrentCultureIgnoreCase);
        }

        private void ItemsProvider_ItemsChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            Application.Current?.Dispatcher.BeginInvoke(Reload);
        }

        private void Item_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName is "IsEnabled" or "Group" or "IsDefinedByStorage")
            {
                Application.Current?.Dispatcher.BeginInvoke(Reload);
            }
        }

        /// <summary>
        /// Builds the list from ItemsProvider: the lockable volumes and the workspaces, those with
        /// a group under their group's row.
        /// </summary>
        private void Reload()
        {
            var items = ItemsProvider.Instance.GetItems();
            foreach (var gone in _itemViewModels.Keys.Except(items).ToList())
            {
                ((INotifyPropertyChanged)_itemViewModels[gone]).PropertyChanged -= Item_PropertyChanged;
                _itemViewModels.Remove(gone);
            }

            var viewModels = new List<ILockableItemViewModel>();
            foreach (var item in items)
            {
                if (!_itemViewModels.TryGetValue(item, out var viewModel))
                {
                    viewModel = CreateViewModel(item);
                    if (viewModel is null)
                        continue;
                    _itemViewModels[item] = viewModel;
                    ((INotifyPropertyChanged)viewModel).PropertyChanged += Item_PropertyChanged;
                }
                (viewModel as LockableWorkspaceViewModel)?.RefreshAvailableGroupsCommand?.Execute(null);
                viewModels.Add(viewModel);
            }

            // The workspaces of a group make one row, where the first of them stands.
            _listItems = viewModels
                .GroupBy(viewModel => viewModel is LockableWorkspaceViewModel { Group.Length: > 0 } workspace ? workspace.Group : (object)viewModel)
                .Select(group => group.Key is string name ? new WorkspaceGroupViewModel(name, group.Cast<LockableWorkspaceViewModel>()) : (IMainListItemViewModel)group.First())
                .ToList();
            Arrange();
        }

        private static ILockableItemViewModel? CreateViewModel(IItem item)
        {
            return item switch
            {
                LucidLinkFilespace lucidLinkFilespace => new LucidLinkFilespaceViewModel(lucidLinkFilespace),
                SuiteDrive suiteDrive => new SuiteDriveViewModel(suiteDrive),
                LockableMappedNetworkDrive mappedNetworkDrive => new MappedNetworkDriveViewModel(mappedNetworkDrive),
                LockableWorkspace lockableWorkspace => new LockableWorkspaceViewModel(lockableWorkspace),
                _ => null
            };
        }

        /// <summary>
        /// Fills the enabled and the disabled part of the list; groups stay with the enabled.
        /// </summary>
        private void Arrange()
        {
            Items.Clear();
            DisabledItems.Clear();
            foreach (var item in ArrangeItems(_listItems, _searchText, _show, _sort))
            {
                (item is ILockableItemViewModel { IsEnabled: false } ? DisabledItems : Items).Add(item);
            }

            OnPropertyChanged(nameof(IsDisabledVolumesHeaderVisible));
            OnPropertyChanged(nameof(IsNoResultsHeaderVisible));
            OnPropertyChanged(nameof(IsShowAll));
            OnPropertyChanged(nameof(IsShowVolumes));
            OnPropertyChanged(nameof(IsShowWorkspaces));
            OnPropertyChanged(nameof(IsSortAscending));
            OnPropertyChanged(nameof(IsSortDescending));
        }
    }
}
