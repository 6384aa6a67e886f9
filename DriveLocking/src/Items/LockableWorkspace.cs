using DriveLocking.BaseClasses;
using Workspaces.Interfaces;

namespace DriveLocking.Items
{
    public class LockableWorkspace : LockableWorkspaceAbstractBase
    {
        public LockableWorkspace(IWorkspace workspace) : base(workspace)
        {
        }
    }
}
