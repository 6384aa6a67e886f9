namespace Resources.Types
{
    /// <summary>
    /// How the program starts (setting StartupType). TrayMenuWithUI comes first, so it is the
    /// default when nothing is stored.
    /// </summary>
    public enum StartupTypeEnum
    {
        TrayMenuWithUI,
        TrayMenuOnly,
        HeadLess,
        Silent
    }
}
