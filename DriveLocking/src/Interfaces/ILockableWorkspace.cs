/*
 * Extends an item with a settable workspace and an allowed flag that is read-only but changed
 * through SetAllowed.
 */
using System.ComponentModel;

using Workspaces.Interfaces;


namespace DriveLocking.Interfaces
{
    public interface ILockableWorkspace : IItem, INotifyPropertyChanged
    {
        IWorkspace Workspace { get; set; }
        bool IsAllowed { get; }
        void SetAllowed(bool isAllowed);
    }
}
