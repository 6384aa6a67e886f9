/*
 * Extension methods that compare one part of a Version with the same part of a reference version.
 */
using System;

namespace FenleNex.Win.SharedDependencies.UpdateController
{
    internal static class VersionExtensions
    {
        public static bool IsNewMajor(this Version version, Version referenceVersion)
        {
            return version.Major > referenceVersion.Major;
        }

        public static bool IsSameMajor(this Version version, Version referenceVersion)
        {
            return version.Major == referenceVersion.Major;
        }

        /// <summary>
        /// Only Minor is compared and Major is ignored: 3.1 against 2.5 gives false, while 1.9
        /// against 2.5 gives true.
        /// </summary>
        public static bool IsNewMinor(this Version version, Version referenceVersion)
        {
            return version.Minor > referenceVersion.Minor;
        }
    }
}
