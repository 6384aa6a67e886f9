namespace FenleNex.Win.SharedDependencies.UpdateController.Types
{
    /// <summary>
    /// OFFLINE is distinct from NOUPDATESAVAILABLE: the feed could not be reached.
    /// </summary>
    public enum UpdateState
    {
        IDLE = 0,
        CHECKING = 1,
        UPDATESAVAILABLE = 2,
        DOWNLOADING = 3,
        DOWNLOADED = 4,
        NOUPDATESAVAILABLE = 5,
        OFFLINE = 6,
        // The names the update dialog uses for the same states.
        Checking = CHECKING,
        UpdateAvailable = UPDATESAVAILABLE,
        Downloading = DOWNLOADING,
        Done = DOWNLOADED,
        UpToDate = NOUPDATESAVAILABLE,
        Error = OFFLINE,
    }
}
