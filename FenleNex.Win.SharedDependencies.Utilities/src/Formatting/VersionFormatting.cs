using System;

namespace FenleNex.Win.SharedDependencies.Utilities.Formatting;

public static class VersionFormatting
{
    /// <summary>
    /// Major.Minor.Build, or with fourDigits and a revision Major.Minor.Build.Revision, the
    /// revision padded to three digits; a version without a build gives Major.Minor.
    /// </summary>
    public static string FormatVersion(this Version version, bool fourDigits = false)
    {
        return fourDigits && version.Revision >= 0 ?
            $"{version.Major}.{version.Minor}.{version.Build}.{version.Revision.ToString().PadLeft(3, '0')}" :
            version.ToString(version.Build >= 0 ? 3 : 2);
    }
}
