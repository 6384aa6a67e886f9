/*
 * Adds no state or commands to ViewModelBase and is visible only inside the assembly.
 */
namespace Ixveno.ViewModels
{
    internal class NoContentViewModel : ViewModelBase
    {
        public NoContentViewModel() : base()
        {
        }
    }
}
