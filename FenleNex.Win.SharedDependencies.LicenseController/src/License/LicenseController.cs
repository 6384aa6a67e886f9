using System.ComponentModel;
using System.Reflection;
using System.Windows.Controls;
using log4net;
using Settings;
using FenleNex.Win.SharedDependencies.LicenseController.License.Types;
using FenleNex.Win.SharedDependencies.UpdateController;

namespace FenleNex.Win.SharedDependencies.LicenseController.License
{
    /// <summary>
    /// Asked whether a licence error was shown to the user, with the product key in question.
    /// </summary>
    public delegate bool ShowLicenseErrorEventHandler(object sender, string productKey);

    /// <summary>
    /// This machine's licence: checks, activates and deactivates it, leases a floating licence and runs
    /// trials through the licence server (LicenseServerClient), and keeps the versions the licence allows.
    /// </summary>
    public class LicenseController
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly Lazy<LicenseController> _instance = new Lazy<LicenseController>(() => new LicenseController());

        public static LicenseController Instance => _instance.Value;

        /// <summary>
        /// Raised after the licence was checked, and after a licence, lease or trial was granted or given back.
        /// It may come on any thread.
        /// </summary>
        public event EventHandler LicenseChangedEvent;

        /// <summary>
        /// Raised for each change of LicenseInformation.
        /// </summary>
        public event PropertyChangedEventHandler LicenseInformationChanged;

        /// <summary>
        /// Raised when the check of the licence at start fails with an error that no caller reports.
        /// </summary>
        public event ShowLicenseErrorEventHandler ShowLicenseError;

        public LicenseInformation LicenseInformation { get; } = new LicenseInformation();

        /// <summary>
        /// The latest version and the version to go back to that the licence allows (filled by the update
        /// controller); the running version until then.
        /// </summary>
        public VersionInformation AllowedVersion { get; private set; }

        public ValidationRule ProductKeyValidation => new ProductKeyValidationRule();

        public LicenseActivationMode LicenseActivationMode => SettingProvider.Instance.GetSetting("License").GetValue<LicenseActivationMode>("Type");

        /// <summary>
        /// The licensing address, or the self-hosted licence server that setting License names (an IPv6
        /// address in brackets).
        /// </summary>
        public string LicenseServerAddress => LicenseActivationMode == LicenseActivationMode.SelfHostedLicenseServer
            ? new UriBuilder(Uri.UriSchemeHttp, SettingProvider.Instance.GetSetting("License").GetValue<string>("LocalServerAddress"), SettingProvider.Instance.GetSetting("License").GetValue<ushort>("LocalServerPort")).Uri.ToString()
            : LicenseServerClient.LICENSE_SERVER_ADDRESS;

        private LicenseController()
        {
            var runningVersion = new SparkleVersionInformation { Version = Assembly.GetEntryAssembly()?.GetName().Version, DownloadUrl = string.Empty };
            AllowedVersion = new VersionInformation { RollbackVersion = runningVersion, LatestVersion = runningVersion };
            LicenseInformation.PropertyChanged += (sender, e) => LicenseInformationChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// Asks the licence server for this machine's licence; without one the machine is not activated.
        /// </summary>
        public async Task CheckLicense()
        {
            string productKey = LicenseInformation.ProductKey;
            if (!await RequestAsync("check", new Dictionary<string, object>(), false))
            {
                LicenseInformation.Update(new LicenseInformation { Error = LicenseInformation.Error });
                if (LicenseInformation.Error != LicenseError.None && ShowLicenseError?.Invoke(this, productKey) != true)
                {
                    _logger.Warn($"Licence error not shown: {LicenseInformation.Error}");
                }
                await EvaluateAllowedVersionAsync();
            }
            LicenseChangedEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Activates the licence of a product key.
        /// </summary>
        public Task<bool> ActivateLicense(string key)
        {
            return RequestAsync("activate", new Dictionary<string, object> { ["key"] = key }, true);
        }

        /// <summary>
        /// Leases a floating licence from the licence server.
        /// </summary>
        public Task<bool> ActivateLicense()
        {
            return RequestAsync("lease", new Dictionary<string, object>(), true);
        }

        public Task<bool> DeactivateLicense()
        {
            return DeactivateLicense(false, false);
        }

        /// <summary>
        /// Gives the licence or lease back.
        /// </summary>
        /// <param name="force">Asks the server to give it back even when it has expired.</param>
        /// <param name="silent">Raises no LicenseChangedEvent: the caller goes on by itself.</param>
        public Task<bool> DeactivateLicense(bool force, bool silent)
        {
            return RequestAsync("deactivate", new Dictionary<string, object> { ["key"] = LicenseInformation.ProductKey, ["force"] = force }, !silent);
        }

        /// <summary>
        /// Activates the trial that was requested for an e-mail address.
        /// </summary>
        /// <param name="force">Asks the server to activate it even when this machine had a trial.</param>
        /// <param name="silent">Raises no LicenseChangedEvent: the caller goes on by itself.</param>
        public Task<bool> ActivateTrial(string email, bool force, bool silent)
        {
            return RequestAsync("trial-activate", new Dictionary<string, object> { ["email"] = email, ["force"] = force }, !silent);
        }

        /// <summary>
        /// Asks for a trial; the server mails the link that activates it (firstname, lastname, email, source).
        /// </summary>
        public Task<bool> RequestTrialMail(Dictionary<string, string> metaData)
        {
            return RequestAsync("trial-request", new Dictionary<string, object> { ["metadata"] = metaData }, false);
        }

        private async Task<bool> RequestAsync(string action, Dictionary<string, object> request, bool raiseLicenseChanged)
        {
            var (granted, error, license) = await LicenseServerClient.SendAsync(LicenseServerAddress, action, request);
            if (license != null)
            {
                LicenseInformation.Update(license);
                await EvaluateAllowedVersionAsync();
            }
            LicenseInformation.Error = error;
            if (granted && raiseLicenseChanged)
            {
                LicenseChangedEvent?.Invoke(this, EventArgs.Empty);
            }
            return granted;
        }

        private async Task EvaluateAllowedVersionAsync()
        {
            try
            {
                AllowedVersion = await UpdateController.UpdateController.Instance.EvaluateVersions(AllowedVersion, LicenseInformation.UpdatesUntil, Array.Empty<string>());
            }
            catch (Exception e)
            {
                // Without the update feeds the versions stay as they were.
                _logger.Warn("Allowed versions not evaluated", e);
            }
        }
    }
}
