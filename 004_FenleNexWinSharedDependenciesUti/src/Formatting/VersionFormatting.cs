using System;

namespace FenleNex.Win.SharedDependencies.Utilities.Formatting;

public static class VersionFormatting
{
    public static string FormatVersion(Version version, bool fourDigits)
    {
        return version.Build > 0 || fourDigits ?
            $"{version.Major}.{version.Minor}.{version.Build}.{version.Revision.ToString().PadLeft(3, '0')}" :
            $"{version.Major}.{version.Minor}.{version.Build}";
    }
}
