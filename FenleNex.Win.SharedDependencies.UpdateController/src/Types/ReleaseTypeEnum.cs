namespace FenleNex.Win.SharedDependencies.UpdateController.Types
{
    /// <summary>
    /// Ordered from least to most stable; numeric comparisons rely on RELEASE being highest.
    /// </summary>
    public enum ReleaseTypeEnum
    {
        ALPHA = 0,
        BETA = 1,
        RELEASE = 2,
        // Restricted builds for a closed group of users, outside the order above.
        SUPPORT = 3,
    }
}
