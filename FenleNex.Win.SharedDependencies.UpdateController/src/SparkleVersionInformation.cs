using System;
using FenleNex.Win.SharedDependencies.UpdateController.Types;

namespace FenleNex.Win.SharedDependencies.UpdateController
{
    /// <summary>
    /// Holds one release's date, name, product, type, minimum OS and version; every field stays
    /// unset until its setter runs.
    /// </summary>
    public class SparkleVersionInformation
    {
        /// <summary>
        /// Release date of the update
        /// </summary>
        private DateTime _releaseDate;

        /// <summary>
        /// Release name of the update (such as 'Final Release', 'v2.1 Alpha', 'v2.1 Beta, etc...)
        /// </summary>
        private string _releaseName;

        /// <summary>
        /// Product name of the update
        /// </summary>
        private string _productName;

        /// <summary>
        /// Type of the update, normal, a beta, or an alpha version
        /// </summary>
        private ReleaseTypeEnum _releaseType;

        /// <summary>
        /// Minimum required OS version for this release
        /// </summary>
        private string _minimumRequiredOS;

        /// <summary>
        /// Gets the version class
        /// </summary>
        private Version _version;

        /// <summary>
        /// Gets the "major" version of the update, f.e. "1" for the first of a three "1.2.0"
        /// </summary>
        public string VersionMajor
        {
            // Throws NullReferenceException while Version has not been assigned; the same holds
            // for the other three parts.
            get
            {
                return this.Version.Major.ToString();
            }
        }

        /// <summary>
        /// Gets the "minor" version of the update, f.e. "2" for the second of a three-part version "1.2.0"
        /// </summary>
        public string VersionMinor
        {
            // Minor is always set, so "1.2" gives "2", and "1" cannot be parsed into a Version at
            // all.
            get
            {
                return this.Version.Minor.ToString();
            }
        }

        /// <summary>
        /// Gets the "build" version of the update, f.e. "0" for the third of a three-part version "1.2.0"
        /// </summary>
        public string VersionBuild
        {
            // Version.Build is -1 when the version was built from only two parts, so this returns
            // "-1" for "1.2".
            get
            {
                return this.Version.Build.ToString();
            }
        }

        /// <summary>
        /// Gets the "revision" version of the update, f.e. "15" for the fourth of a four-part version "1.2.0.15"
        /// </summary>
        public string VersionRevision
        {
            // Version.Revision is -1 for versions with fewer than four parts, so "1.2.0" gives
            // "-1" rather than "0".
            get
            {
                return this.Version.Revision.ToString();
            }
        }

        /// <summary>
        /// Gets the release date of the update
        /// </summary>
        public DateTime ReleaseDate { get => _releaseDate; set => _releaseDate = value; }

        /// <summary>
        /// The release date under the name the update controller uses
        /// </summary>
        public DateTime PublishDate { get => _releaseDate; set => _releaseDate = value; }

        /// <summary>
        /// Gets the download link of the update file
        /// </summary>
        public string DownloadUrl { get; set; }

        /// <summary>
        /// Gets the link of the release notes
        /// </summary>
        public string ReleaseNotesUrl { get; set; }

        /// <summary>
        /// Gets the version as the appcast writes it
        /// </summary>
        public string PublicVersion { get; set; }

        /// <summary>
        /// Gets the name of the release
        /// </summary>
        public string ReleaseName { get => _releaseName; set => _releaseName = value; }

        /// <summary>
        /// Gets the product name of the release
        /// </summary>
        public string ProductName { get => _productName; set => _productName = value; }

        /// <summary>
        /// Gets the release type, which can be Normal, Alpha, or Beta (more to be added in the future)
        /// </summary>
        public ReleaseTypeEnum ReleaseType { get => _releaseType; set => _releaseType = value; }

        /// <summary>
        /// Gets the minimum required OS version for this release, or an empty string if not specified
        /// </summary>
        public string MinimumRequiredOS { get => _minimumRequiredOS; set => _minimumRequiredOS = value; }

        /// <summary>
        /// Gets the version (readable format, such as 1.0.0.0)
        /// </summary>
        public Version Version { get => _version; set => _version = value; }
    }
}
