/*
 * Holds the outcome returned by version evaluation: the running version, whether it may run, a
 * rollback entry and a latest entry, and whether a banner should show. IsUpdateAvailable is
 * derived from the rollback and latest entries rather than from the running version.
 */
using System;

namespace FenleNex.Win.SharedDependencies.UpdateController
{
    public class VersionInformation
    {
        private Version _currentVersion;
        private SparkleVersionInformation _rollbackVersion;
        private SparkleVersionInformation _latestVersion;
        private bool _shouldShowBanner;

        public Version CurrentVersion
        {
            get => _currentVersion;
            set => _currentVersion = value;
        }

        /// <summary>
        /// The current version under the name the update controller uses.
        /// </summary>
        public Version RunningVersion
        {
            get => _currentVersion;
            set => _currentVersion = value;
        }

        public bool RunningVersionAllowedToRun { get; set; }

        public SparkleVersionInformation RollbackVersion
        {
            get => _rollbackVersion;
            set => _rollbackVersion = value;
        }

        public SparkleVersionInformation LatestVersion
        {
            get => _latestVersion;
            set => _latestVersion = value;
        }

        public bool ShouldShowBanner
        {
            get => _shouldShowBanner;
            set => _shouldShowBanner = value;
        }

        /// <summary>
        /// Both RollbackVersion and LatestVersion are dereferenced here, so each must be non-null
        /// when this is read; CurrentVersion plays no part in the result.
        /// </summary>
        public bool IsUpdateAvailable => RollbackVersion.Version < LatestVersion.Version;
    }
}
