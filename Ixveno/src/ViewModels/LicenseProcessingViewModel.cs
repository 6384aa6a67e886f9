/*
 * Adds no state or commands to ViewModelBase.
 */
namespace Ixveno.ViewModels
{
    public class LicenseProcessingViewModel : ViewModelBase
    {
        public LicenseProcessingViewModel() : base()
        {
        }
    }
}
