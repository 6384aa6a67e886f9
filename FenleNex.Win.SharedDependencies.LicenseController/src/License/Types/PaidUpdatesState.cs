namespace FenleNex.Win.SharedDependencies.LicenseController.License.Types
{
    /// <summary>
    /// Whether the licence includes the newer versions.
    /// </summary>
    public enum PaidUpdatesState
    {
        /// <summary>Newer versions are not included.</summary>
        Disabled = 0,
        /// <summary>The update period has expired.</summary>
        ExpiredTryLater = 1
    }
}
