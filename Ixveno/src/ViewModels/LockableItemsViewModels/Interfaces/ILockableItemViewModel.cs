/*
 * Contract for a main list item view model that holds an optional item and exposes busy state,
 * tooltip, menu icon, status brush, and commands for explorer and license actions.
 */
using DriveLocking.Interfaces;
using System.Windows.Input;
using System.Windows.Media;

namespace Ixveno.ViewModels.LockableItemsViewModels.Interfaces;

public interface ILockableItemViewModel : IMainListItemViewModel
{
    IItem? Volume { set; get; }
    bool IsEnabled { get; }
    bool IsBusy { get; set; }
    string ToolTip { get; }
    string MenuIcon { get; }
    bool MenuIconVisible { get; }
    SolidColorBrush Status { get; }
    ICommand? OpenItemInExplorerClick { get; set; }
    void OpenItemInExplorer();
    ICommand? OpenLicenseExtensionInBrowserClick { get; set; }
}
