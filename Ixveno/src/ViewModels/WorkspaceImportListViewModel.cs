/*
 * Backs the import wizard step that lists scanned workspaces for selection. A
 * WorkspaceImportScanningFinishedMessage supplies the WorkspaceImport, whose found workspaces are
 * wrapped, sorted by display name and shown all selected. Each item's selection changes are
 * relayed as updates to the derived selection properties. Add Selected hands the chosen workspaces
 * to the import's ImportAsync, and Cancel calls its CancelImport. Before that message arrives,
 * both commands return without acting, because the list is empty and the import reference is null.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Ixveno.Helpers;
using Ixveno.WorkspaceImportWizard;
using FenleNex.Win.SharedDependencies.Utilities.Messenger;
using Workspaces;

namespace Ixveno.ViewModels
{
    public class WorkspaceImportListViewModel : ViewModelBase
    {
        private WorkspaceImport _workspaceImport;

        public ICommand CancelClick
        {
            get;
            set;
        }

        public ICommand AddSelectedClick
        {
            get;
            set;
        }

        public ICommand SelectionActionClick
        {
            get;
            set;
        }

        public bool IsAllSelected
        {
            get
            {
                // All returns true on an empty list, so with no workspaces this reports true and
                // the action text offers deselecting. With three items of which two are selected,
                // it is false while IsAnySelected is true.
                return WorkspacesToImport.All(w => w.IsSelected);
            }
        }

        public bool IsAnySelected
        {
            get
            {
                return WorkspacesToImport.Any(w => w.IsSelected);
            }
        }

        public string SelectionActionText
        {
            get
            {
                if (IsAllSelected == false)
                    return Localization.Localized.WorkspaceImportListSelectionActionSelectAll;
                else
                    return Localization.Localized.WorkspaceImportListSelectionActionDeselectAll;
            }
        }

        public bool AnyWorkspacesFound
        {
            get
            {
                return WorkspacesToImport.Count > 0;
            }
        }

        public ObservableCollection<WorkspaceToImportViewModel> WorkspacesToImport { get; set; }

        public WorkspaceImportListViewModel()
        {
            CancelClick = new RelayCommand(Cancel);
            AddSelectedClick = new RelayCommand(AddSelected);
            SelectionActionClick = new RelayCommand(SelectionAction);

            WorkspacesToImport = new ObservableCollection<WorkspaceToImportViewModel>();

            Messenger.Subscribe<WorkspaceImportScanningFinishedMessage>(this, SetWorkspaceImport);
        }

        private void SetWorkspaceImport(object obj)
        {
            // The import reference is replaced whenever the message carries one, even when that
            // import found no workspaces. In that case the block below is skipped and the list
            // already shown stays as it was.
            if (obj is WorkspaceImportScanningFinishedMessage message && message.WorkspaceImport is not null)
            {
                _workspaceImport = message.WorkspaceImport;

                if (_workspaceImport.WorkspacesToImport is not null && _workspaceImport.WorkspacesToImport.Count > 0)
                {
                    // Unsubscribe
                    foreach (WorkspaceToImportViewModel workspaceToImportViewModel in WorkspacesToImport)
                    {
                        // Detaches the handler from the old items before the collection is
                        // replaced, so they no longer raise selection updates here.
                        workspaceToImportViewModel.PropertyChanged -= OnWorkspaceToImportPropertyChanged;
                    }

                    // Order by the display name
                    ObservableCollection<WorkspaceToImportViewModel> copyWorkspacesToImport = new ObservableCollection<WorkspaceToImportViewModel>();
                    // Each new wrapper starts selected. OrderBy uses the default culture-aware
                    // string comparison, so the names "b", "A" and "C" are listed as A, b, C.
                    IOrderedEnumerable<WorkspaceToImportViewModel> workspaces = _workspaceImport.WorkspacesToImport.Select(workspaceToImport => new WorkspaceToImportViewModel(workspaceToImport)).OrderBy(workspaceToImportViewModel => workspaceToImportViewModel.DisplayName);
                    foreach (WorkspaceToImportViewModel workspace in workspaces)
                    {
                        copyWorkspacesToImport.Add(workspace);
                    }

                    // The property gets a new collection instead of being cleared and refilled,
                    // which is why the WorkspacesToImport notification below is needed for the
                    // view to pick up the list.
                    WorkspacesToImport = copyWorkspacesToImport;

                    // Subscribe
                    foreach (WorkspaceToImportViewModel workspaceToImportViewModel in WorkspacesToImport)
                    {
                        workspaceToImportViewModel.PropertyChanged += OnWorkspaceToImportPropertyChanged;
                    }

                    // Update bindings
                    OnPropertyChanged(nameof(WorkspacesToImport));
                    OnPropertyChanged(nameof(AnyWorkspacesFound));
                    OnPropertyChanged(nameof(IsAllSelected));
                    OnPropertyChanged(nameof(SelectionActionText));
                    OnPropertyChanged(nameof(IsAnySelected));
                }
            }
        }

        private async void AddSelected()
        {
            List<WorkspaceToImportViewModel> selectedWorkspaceToImportViewModels = WorkspacesToImport.Where(workspaceToImportViewModel => workspaceToImportViewModel.IsSelected).ToList();

            // Returns when nothing is selected, so clicking with an empty list, or after
            // deselecting all, starts no import.
            if (selectedWorkspaceToImportViewModels == null || selectedWorkspaceToImportViewModels.Count < 1)
            {
                return;
            }

            List<WorkspaceToImport> selectedWorkspaceToImports = selectedWorkspaceToImportViewModels.Select(selectedWorkspaceToImportViewModel => selectedWorkspaceToImportViewModel.WorkspaceToImport).ToList();

            if (selectedWorkspaceToImports is null || selectedWorkspaceToImports.Count < 1)
            {
                return;
            }

            // Start importing
            await _workspaceImport?.ImportAsync(selectedWorkspaceToImports);
        }

        private void Cancel()
        {
            _workspaceImport?.CancelImport();
        }

        private void OnWorkspaceToImportPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Handle the IsSelected changed event
            if (e.PropertyName == nameof(WorkspaceToImportViewModel.IsSelected))
            {
                OnPropertyChanged(nameof(IsAllSelected));
                OnPropertyChanged(nameof(SelectionActionText));
                OnPropertyChanged(nameof(IsAnySelected));
            }
        }

        private void SelectionAction()
        {
            // Selects every item unless all are already selected, so a partial selection becomes
            // full and a full one becomes empty. Each change fires the per-item handler, so the
            // derived notifications are raised once per item.
            var newState = !IsAllSelected;

            foreach (var workspaceToImportViewModel in WorkspacesToImport)
            {
                workspaceToImportViewModel.IsSelected = newState;
            }
        }

        /// <summary>
        /// Detaches from the items currently listed; items of an earlier list were already detached
        /// when that list was replaced.
        /// </summary>
        public override void Dispose()
        {
            // Unsubscribe
            foreach (WorkspaceToImportViewModel workspaceToImportViewModel in WorkspacesToImport)
            {
                workspaceToImportViewModel.PropertyChanged -= OnWorkspaceToImportPropertyChanged;
            }

            base.Dispose();
        }
    }
}
