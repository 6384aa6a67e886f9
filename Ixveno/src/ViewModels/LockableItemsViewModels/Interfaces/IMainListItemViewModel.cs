/*
 * Base list item contract with a read-only display name and settable visibility.
 */
namespace Ixveno.ViewModels.LockableItemsViewModels.Interfaces;

public interface IMainListItemViewModel
{
    string DisplayName { get; }
    bool IsVisible { get; set; }
}
