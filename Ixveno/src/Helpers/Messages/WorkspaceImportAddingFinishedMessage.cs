/*
 * An empty record type; it carries no data, only its type.
 */
namespace Ixveno.Helpers.Messages;

public record WorkspaceImportAddingFinishedMessage;
