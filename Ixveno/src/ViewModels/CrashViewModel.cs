/*
 * An empty view model deriving from ViewModelBase, with no members beyond what the base provides.
 */
using CommunityToolkit.Mvvm.Input;
using Ixveno.Helpers;
using FenleNex.Win.SharedDependencies.Utilities.Notification;

namespace Ixveno.ViewModels
{
    public class CrashViewModel : ViewModelBase
    {
        public CrashViewModel()
        {
        }
    }
}
