/*
 * Checks NetSparkle appcast feeds for updates, opens the update dialog, and decides whether the
 * running build may keep running. Initialize stores the feed URLs, key, release channel and
 * minimum version, and the entry assembly, so it has to run before the other instance methods.
 * GetSparkleUpdater builds a fresh updater for each request. GetVersionsFromAppcast probes a feed,
 * falls back to a local or embedded appcast, and turns its items into SparkleVersionInformation.
 * GetVersions merges both feeds, and EvaluateVersions derives the latest, rollback and
 * allowed-to-run results from that list.
 */
using System.Net.Http.Headers;
using System.Reflection;
using NetSparkleUpdater;
using NetSparkleUpdater.Downloaders;
using NetSparkleUpdater.Enums;
using NetSparkleUpdater.Interfaces;
using NetSparkleUpdater.SignatureVerifiers;
using FenleNex.Win.SharedDependencies.Utilities.Logging.Interfaces;
using FenleNex.Win.SharedDependencies.Utilities.StringExtensions;
using FenleNex.Win.SharedDependencies.UpdateController.Interfaces;
using FenleNex.Win.SharedDependencies.UpdateController.Types;

namespace FenleNex.Win.SharedDependencies.UpdateController;

public class UpdateController : Interfaces.IUpdateController
{
    private readonly IAbstractLogger _logger;
    public UpdateController()
    {
        _logger = FenleNex.Win.SharedDependencies.Utilities.Factories.LoggingLibraryFactory.GetLoggingLibrary("SFA");
    }

    // Default values for appcast and validation sources
    private string _appcastUpdates;
    private string _appcastValidation;

    // Fixed values
    private string _publicKey;
    private Assembly _assembly;

    // Other values
    private SecurityMode _securityMode;
    private Version _applicationVersion, _minimumVersion;
    private ReleaseTypeEnum _releaseType;
    private IUpdateUIFactory? _updateUIFactory;
    private Interfaces.IUpdateUI? _updateUI;
    private Utilities.Settings.Interfaces.ISettingsProvider? _settingsProvider;
    private string? _windowsWebView2UserDataFolder;
    /// <summary>
    /// Shared single instance: ??= in InitUpdateController creates it on the first call, and every
    /// later call returns the same object.
    /// </summary>
    private static IUpdateController? _updateController;

    // Singleton pattern
    public static IUpdateController InitUpdateController()
    {
        // Make sure the controller runs only once.
        _updateController ??= new UpdateController();

        return _updateController;
    }

    /// <summary>
    /// Each access goes through InitUpdateController, so the first access creates the instance.
    /// </summary>
    public static IUpdateController Instance => InitUpdateController();

    /// <summary>
    /// Repeated calls overwrite every setting except the settings provider, which keeps the first
    /// non-null value because of ??=.
    /// </summary>
    public void Initialize(string applicationName, ReleaseTypeEnum releaseType, string appcastUpdates, string appcastValidation,
        string publicKey, Version minimumVersion, Utilities.Settings.Interfaces.ISettingsProvider? settingsProvider = null,
        IUpdateUIFactory? updateUIFactory = null, SecurityMode securityMode = SecurityMode.OnlyVerifySoftwareDownloads,
        string? windowsWebView2UserDataFolder = null)
    {
        _releaseType = releaseType;
        _minimumVersion = minimumVersion;
        _publicKey = publicKey;
        _securityMode = securityMode;
        // The startup assembly supplies the running version for EvaluateVersions and the path
        // handed to each updater.
        _assembly = Assembly.GetEntryAssembly();
        _applicationVersion = _assembly.GetName().Version;
        _updateUIFactory = updateUIFactory;
        _settingsProvider ??= settingsProvider;
        _appcastUpdates = appcastUpdates;
        _appcastValidation = appcastValidation;
        _windowsWebView2UserDataFolder = windowsWebView2UserDataFolder;
    }

    /// <summary>
    /// Does nothing when no UI factory was given; the updater then shows its UI and always fetches
    /// the update feed over the network.
    /// </summary>
    public async Task OpenUpdateDialog(bool resetSkipThisVersion = false)
    {
        if (_updateUIFactory != null)
        {
            await _updateUIFactory.InvokeOnUIThreadAsync(async () =>
            {
                var updater = GetSparkleUpdater(_appcastUpdates, true, false);
                // Clears a version the user chose to skip, so this check can offer it again.
                if (resetSkipThisVersion) updater.UIFactory?.ResetSkipThisVersion();

                await updater.CheckForUpdatesAtUserRequest();
            });
        }
    }

    /// <summary>
    /// Probes the feed with a 2 second timeout; when the probe fails, the updater reads a local or
    /// embedded appcast instead of the URL.
    /// </summary>
    public async Task<List<SparkleVersionInformation>> GetVersionsFromAppcast(string appcastUrl)
    {
        List<SparkleVersionInformation> allowedVersions = new();

        // Without a reachable appcast the local appcast file is used
        bool useLocalAppcast = !await InternetAvailableAsync(appcastUrl, 2000);

        // Setup SparkleUpdater
        using var sparkleUpdater = GetSparkleUpdater(appcastUrl, false, useLocalAppcast);
        var result = await sparkleUpdater.CheckForUpdatesQuietly();

        // Now parse data
        if (result == null) return allowedVersions;

        if (result.Updates != null)
        {
            foreach (AppCastItem appCastItem in result.Updates)
            {
                allowedVersions.Add(new SparkleVersionInformation
                {
                    DownloadUrl = appCastItem.DownloadLink,
                    ReleaseNotesUrl = appCastItem.ReleaseNotesLink,
                    Version = new Version(appCastItem.Version),
                    PublicVersion = appCastItem.Version,
                    PublishDate = appCastItem.PublicationDate,
                    ReleaseType = DetermineReleaseType(appCastItem)
                });
            }
        }

        return allowedVersions;
    }

    public async Task<VersionInformation> EvaluateVersions(VersionInformation? allowedVersion, DateTime? updatesUntil, string[] closedBeta)
    {
        allowedVersion ??= new VersionInformation();

        SparkleVersionInformation runningVersion = new SparkleVersionInformation
        {
            Version = _applicationVersion,
            ReleaseType = _releaseType,
            DownloadUrl = string.Empty,
            PublicVersion = string.Empty,
            ReleaseNotesUrl = string.Empty
        };

        allowedVersion.RunningVersion = runningVersion.Version;

        // Closed beta builds of the prerelease channels are always allowed to run
        if (_releaseType != ReleaseTypeEnum.RELEASE
            && closedBeta.Contains(runningVersion.Version.Revision.ToString())
            && (_releaseType is ReleaseTypeEnum.BETA or ReleaseTypeEnum.SUPPORT))
        {
            allowedVersion.RunningVersionAllowedToRun = true;
            return allowedVersion;
        }

        // Both feeds returned nothing.
        var versions = await GetVersions();
        // No feed answered: the verdict of the last evaluation stays.
        if (versions.Count == 0) return allowedVersion;

        // Determining the target version to prepare
        var latestVersion = versions
            .Where(x => x.ReleaseType == _releaseType)
            .OrderBy(x => x.Version)
            .LastOrDefault();

        // Candidates are releases or builds of the own channel, published strictly before the
        // cutoff when one is given.
        var rollbackVersion = versions
            .Where(x => (x.ReleaseType == ReleaseTypeEnum.RELEASE || x.ReleaseType == _releaseType)
                        && (!updatesUntil.HasValue || x.PublishDate < updatesUntil))
            .OrderBy(x => x.Version)
            .ToList()
            .LastOrDefault();

        // Exact match on the configured minimum; GetVersions removes duplicate versions, so at
        // most one entry qualifies.
        var minVersion = versions
            .Where(x => x.ReleaseType == ReleaseTypeEnum.RELEASE && x.Version == _minimumVersion)
            .OrderBy(x => x.Version)
            .FirstOrDefault();

        // A missing candidate keeps the value already in allowedVersion, so results of an earlier
        // evaluation carry over.
        allowedVersion.LatestVersion = latestVersion ?? allowedVersion.LatestVersion;
        allowedVersion.RollbackVersion = rollbackVersion ?? allowedVersion.RollbackVersion;

        // Adjusting rollback version number to consider preferred / minimum version
        allowedVersion.RollbackVersion = allowedVersion.RollbackVersion?.Version < minVersion?.Version
            ? minVersion ?? allowedVersion.RollbackVersion
            : allowedVersion.RollbackVersion;

        // Determine if running version is allowed to run
        bool systemversionIncluded = versions.Exists((x) => x.Version.Equals(_applicationVersion));
        // The running build must be listed in the merged feeds and must not be newer than the
        // rollback target.
        allowedVersion.RunningVersionAllowedToRun = systemversionIncluded && allowedVersion.RunningVersion <= allowedVersion.RollbackVersion.Version;

        return allowedVersion;
    }

    /// <summary>
    /// Unlike GetVersionsFromAppcast, an unreachable feed simply yields false, with no local
    /// fallback.
    /// </summary>
    public async Task<bool> CheckForUpdateAvailable()
    {
        if (!await InternetAvailableAsync(_appcastUpdates, 2000)) return false;

        using var sparkleUpdater = GetSparkleUpdater(_appcastUpdates, false, false);

        // Send request to appcast
        var result = await sparkleUpdater.CheckForUpdatesQuietly();

        return result.Status == UpdateStatus.UpdateAvailable;
    }

    /// <summary>
    /// Keeps only strictly newer versions and preserves the input order.
    /// </summary>
    public static List<SparkleVersionInformation> GetNewerVersions(Version currentVersion, bool releaseOnly, List<SparkleVersionInformation> versions)
    {
        if (releaseOnly)
        {
            return versions
                .Where(x => x.Version > currentVersion && x.ReleaseType == ReleaseTypeEnum.RELEASE)
                .ToList();
        }

        // Without releaseOnly, newer builds of every release type are returned.
        return versions
            .Where(x => x.Version > currentVersion)
            .ToList();
    }

    /// <summary>
    /// The newer versions to offer: releases only, or every newer build once beta updates are enabled.
    /// </summary>
    public static List<SparkleVersionInformation> GetNewVersions(Version currentVersion, List<SparkleVersionInformation> versions, bool betaUpdatesEnabled)
    {
        // Beta updates enabled means releaseOnly is false, so newer builds of every type are
        // returned.
        return GetNewerVersions(currentVersion, !betaUpdatesEnabled, versions);
    }

    /// <summary>
    /// Each call builds a new updater that checks signatures with the configured security mode and
    /// public key; callers that use it quietly dispose it.
    /// </summary>
    protected SparkleUpdater? GetSparkleUpdater(string appcastUrl, bool launchUi = true, bool useLocalAppcast = true)
    {
        var signatureVerifier = new DSAChecker(_securityMode, _publicKey, null);
        // Overwrites the UI kept from any earlier call, and sets it to null when launchUi is
        // false.
        _updateUI = launchUi ? _updateUIFactory?.CreateUpdateUIFactory(_windowsWebView2UserDataFolder) : null;
        var sparkleUpdater = new CustomSparkleUpdater(appcastUrl, signatureVerifier, _assembly.Location)
        {
            LogWriter = new LogWriter(LogWriterOutputMode.Console | LogWriterOutputMode.Trace),
            // Assign custom UI
            UIFactory = _updateUI
        };

        // With this flag set (the appcast is not reachable over HTTP), appcast data comes from a
        // local file through LocalFileAppCastDownloader when the URL is a file, else from the copy
        // embedded in this assembly.
        if (useLocalAppcast) sparkleUpdater.AppCastDataDownloader = new Uri(appcastUrl).IsFile
            ? new LocalFileAppCastDownloader()
            : new EmbeddedResourceAppCastDownloader();

        return sparkleUpdater;
    }

    /// <summary>
    /// The update feed is listed first, and DistinctBy keeps the first entry per version, so its
    /// entry wins over a validation entry with the same version. The result is sorted newest first.
    /// </summary>
    public async Task<List<SparkleVersionInformation>> GetVersions()
    {
        var updateVersions = await GetVersionsFromAppcast(_appcastUpdates);
        var validationVersions = await GetVersionsFromAppcast(_appcastValidation);

        return updateVersions
            .Concat(validationVersions)
            .DistinctBy(x => x.Version)
            .OrderByDescending(x => x.Version)
            .ToList();
    }

    /// <summary>
    /// Requests only the first byte via a Range header. Any exception returns false, including a
    /// timeout, a name lookup failure or a non-HTTP URI such as a file path; a file feed is
    /// therefore always read through the local fallback.
    /// </summary>
    private async Task<bool> InternetAvailableAsync(string fileUrl, int timeout = 10000)
    {
        using var client = new HttpClient() { Timeout = TimeSpan.FromMilliseconds(timeout) };

        try
        {
            var request = new HttpRequestMessage(HttpMethod.Get, fileUrl);
            request.Headers.Range = new RangeHeaderValue(0, 0);

            var response = await client.SendAsync(request);
            return response.IsSuccessStatusCode || response.StatusCode == System.Net.HttpStatusCode.PartialContent;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// The beta words are tested first, so "App 3.0 beta restricted" is BETA and "App 3.0
    /// restricted" is SUPPORT. Titles with none of the words count as RELEASE.
    /// </summary>
    public static ReleaseTypeEnum DetermineReleaseType(AppCastItem appCastItem)
    {
        if (appCastItem.Title.ContainsAny(StringComparison.InvariantCultureIgnoreCase, "beta", "alpha", "prerelease"))
        {
            return ReleaseTypeEnum.BETA;
        }
        else if (appCastItem.Title.ContainsAny(StringComparison.OrdinalIgnoreCase, "restricted"))
        {
            return ReleaseTypeEnum.SUPPORT;
        }
        else
        {
            return ReleaseTypeEnum.RELEASE;
        }
    }
}
