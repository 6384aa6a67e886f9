/*
 * Message carrying the import whose scan has finished, so screens can react.
 */
namespace Ixveno.Helpers;

public record WorkspaceImportScanningFinishedMessage(WorkspaceImportWizard.WorkspaceImport WorkspaceImport);
