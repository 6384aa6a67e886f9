namespace Workspaces
{
    public enum WorkspaceToImportType
    {
        Directory,
        SanFusion
    }

    /// <summary>
    /// A folder found by the import scan, offered to the user to be added as a workspace.
    /// </summary>
    public record WorkspaceToImport(string Path, WorkspaceToImportType Type);
}
