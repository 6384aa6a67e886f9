namespace FenleNex.Win.SharedDependencies.Utilities.OperatingSystem;

/// <summary>
/// The Windows versions OSVersionInfo tells apart, in order of release, so a version can be
/// compared with &gt;= (toasts need WIN10 or later). NOT_SET, the default, is what an unknown
/// system gets.
/// </summary>
public enum OSVersion
{
    NOT_SET,
    UNKNOWN,
    WINCE,
    WIN31,
    NT351,
    WIN95,
    NT40,
    WIN98,
    WINME,
    WIN2000,
    WINXP,
    WIN2003,
    VISTA_WIN2008SERVER,
    WIN7_WIN2008SERVER_R2,
    WIN8_WIN2012SERVER,
    WIN81_WIN2012SERVER_R2,
    WIN10,
    WIN11
}
