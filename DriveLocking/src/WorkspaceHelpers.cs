using Workspaces;
using Workspaces.Interfaces;

namespace DriveLocking
{
    public static class WorkspaceHelpers
    {
        /// <summary>
        /// Makes the folder an enabled workspace of this user; the items list takes it from
        /// WorkspaceManager's WorkspaceAdded. Null when the folder cannot be a workspace (see
        /// WorkspaceManager.ErrorCode).
        /// </summary>
        public static IWorkspace CreateDirectoryWorkspace(string path)
        {
            return WorkspaceManager.Instance.Add(path);
        }
    }
}
