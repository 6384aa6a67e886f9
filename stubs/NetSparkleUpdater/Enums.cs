// Stand-in for NetSparkleUpdater's enums, with only the members the update controller and
// its WPF dialog use.
namespace NetSparkleUpdater.Enums
{
    /// <summary>How strictly downloads are checked against their signature.</summary>
    public enum SecurityMode
    {
        /// <summary>Nothing is checked.</summary>
        Unsafe,
        /// <summary>Every downloaded update file must carry a valid signature; the app cast is not checked.</summary>
        OnlyVerifySoftwareDownloads,
    }

    public enum UpdateStatus
    {
        UpdateAvailable,
        UpdateNotAvailable,
        CouldNotDetermine,
    }

    public enum UpdateAvailableResult
    {
        None,
        InstallUpdate,
        SkipUpdate,
        RemindMeLater,
    }

    /// <summary>Only the values 2 and 3, the two the update controller raises.</summary>
    public enum InstallUpdateFailureReason
    {
        InstallerFormatUnknown = 2,
        InstallerFailedToStart = 3,
    }

    [Flags]
    public enum LogWriterOutputMode
    {
        None = 0,
        Console = 1,
        Trace = 2,
    }
}
