namespace Resources.Types
{
    /// <summary>
    /// The kind of licence noted at the first activation (setting LicenseType, stored as an int,
    /// 0 when nothing is stored).
    /// </summary>
    public enum LicenceTypeEnum
    {
        Standard,
        Floating
    }
}
