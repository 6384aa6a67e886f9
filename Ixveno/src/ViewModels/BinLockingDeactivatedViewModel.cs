/*
 * Declares an empty view model that derives from ViewModelBase and adds no properties, commands or
 * setup of its own.
 */
using CommunityToolkit.Mvvm.Input;
using DriveLocking;
using DriveMonitoring;
using Ixveno.Controls;
using Ixveno.Helpers;
using Ixveno.Pages;
using Resources.Types;
using Settings;
using Workspaces;

namespace Ixveno.ViewModels
{
    public class BinLockingDeactivatedViewModel : ViewModelBase
    {      
        public BinLockingDeactivatedViewModel()
        {
          
        }
    }
}
