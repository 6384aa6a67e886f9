/*
 * Wraps an IWorkspace in an EventArgs so that event handlers receive the affected workspace
 * through a read-only property.
 */
using System;
using Workspaces.Interfaces;

namespace Workspaces
{
    public class WorkspaceEventArgs : EventArgs {
        public IWorkspace Workspace { get; }
        public WorkspaceEventArgs(IWorkspace workspace)
        {
            this.Workspace = workspace;
        }
    }
}
