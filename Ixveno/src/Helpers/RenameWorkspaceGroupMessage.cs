/*
 * Message carrying the current name of the group to rename.
 */
namespace Ixveno.Helpers;

public record RenameWorkspaceGroupMessage(string CurrentGroupName);
