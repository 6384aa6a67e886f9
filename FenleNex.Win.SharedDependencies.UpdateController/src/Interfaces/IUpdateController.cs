/*
 * Declares the update service contract: setup through Initialize with the application name,
 * release channel, two appcast addresses, a public key and a minimum version, then asynchronous
 * members that check for an update, open the update dialog, list the feed's versions and evaluate
 * them into a VersionInformation.
 */
using NetSparkleUpdater.Enums;
using FenleNex.Win.SharedDependencies.UpdateController.Types;
using FenleNex.Win.SharedDependencies.Utilities.Settings.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FenleNex.Win.SharedDependencies.UpdateController.Interfaces
{
    public interface IUpdateController
    {
        /// <summary>
        /// Only the first six parameters are required; settings provider, UI factory and WebView2
        /// folder default to null, and security mode defaults to verifying software downloads only.
        /// </summary>
        void Initialize(string applicationName, ReleaseTypeEnum releaseType, string appcastUpdates, string appcastValidation, string publicKey, Version minimumVersion, ISettingsProvider settingsProvider = null, IUpdateUIFactory updateUIFactory = null, SecurityMode securityMode = SecurityMode.OnlyVerifySoftwareDownloads, string windowsWebView2UserDataFolder = null);

        Task<bool> CheckForUpdateAvailable();

        Task OpenUpdateDialog(bool resetSkipThisVersion = false);

        Task<List<SparkleVersionInformation>> GetVersions();

        Task<VersionInformation> EvaluateVersions(VersionInformation allowedVersion, DateTime? updatesUntil, string[] closedBeta);
    }
}
