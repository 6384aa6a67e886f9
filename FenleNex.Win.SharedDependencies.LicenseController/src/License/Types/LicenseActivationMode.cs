namespace FenleNex.Win.SharedDependencies.LicenseController.License.Types
{
    /// <summary>
    /// How this machine gets its licence: setting License/Type. Without the setting it is BasicAutomatic.
    /// </summary>
    public enum LicenseActivationMode
    {
        /// <summary>From the licensing server, automatically.</summary>
        BasicAutomatic = 0,
        /// <summary>Set up by hand; the program does not look for updates on its own.</summary>
        MANUAL = 1,
        /// <summary>From the licence server at License/LocalServerAddress and License/LocalServerPort.</summary>
        SelfHostedLicenseServer = 2
    }
}
