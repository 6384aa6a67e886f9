namespace Ixveno;

/// <summary>
/// The program's name as the licence, trial and update texts show it, and the platform it runs on
/// (the trial request's source is "{ApplicationName} for {ApplicationPlatformName}").
/// </summary>
public static class SharedSettings
{
    public const string ApplicationName = "Ixveno";
    public const string ApplicationPlatformName = "Windows";
}
