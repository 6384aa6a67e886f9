/*
 * Message carrying the workspace for which a new group is created.
 */
using Workspaces.Interfaces;

namespace Ixveno.Helpers;

public record CreateWorkspaceGroupMessage(IWorkspace Workspace);
