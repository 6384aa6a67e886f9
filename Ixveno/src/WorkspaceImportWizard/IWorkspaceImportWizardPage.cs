namespace Ixveno.WorkspaceImportWizard;

/// <summary>
/// Marks the pages of the workspace import wizard (scanning, list, adding): while one of them is
/// shown, the main window's workspace menu items are disabled.
/// </summary>
public interface IWorkspaceImportWizardPage
{
}
