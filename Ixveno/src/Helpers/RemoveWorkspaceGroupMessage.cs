/*
 * Message naming the group to remove; records compare by value.
 */
namespace Ixveno.Helpers;

public record RemoveWorkspaceGroupMessage(string CurrentGroupName);
