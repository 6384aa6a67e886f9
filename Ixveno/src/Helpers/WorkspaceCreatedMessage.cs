/*
 * Message with no data, signalling that a workspace was created; all instances compare equal.
 */
namespace Ixveno.Helpers;

public record WorkspaceCreatedMessage();
