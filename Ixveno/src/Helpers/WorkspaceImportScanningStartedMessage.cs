/*
 * Message carrying the import whose scan has just started.
 */
namespace Ixveno.Helpers;

public record WorkspaceImportScanningStartedMessage(WorkspaceImportWizard.WorkspaceImport WorkspaceImport);
