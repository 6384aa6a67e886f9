/*
 * Declares no state or commands of its own beyond the base view model.
 */
namespace Ixveno.ViewModels
{
    public class WorkspaceImportAddingViewModel : ViewModelBase
    {
        public WorkspaceImportAddingViewModel()
        {
        }
    }
}
