/*
 * Message with no data, signalling that a workspace import failed; all instances compare equal.
 */
namespace Ixveno.Helpers;

public record WorkspaceImportErrorMessage();
