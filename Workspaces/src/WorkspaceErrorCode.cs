namespace Workspaces
{
    /// <summary>
    /// One value for each of the WorkspaceException types, reported through WorkspaceManager.ErrorCode.
    /// </summary>
    public enum WorkspaceErrorCode
    {
        MountPointWorkspace,
        NoAvailableDriveLetter,
        UNCPath,
        NoPropertiesForParentDrive,
        WorkspaceOutOfSupport
    }
}
