using Meziantou.Framework.Win32;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using FenleNex.Win.SharedDependencies.Net.ResolversHelper;
using FenleNex.Win.SharedDependencies.Utilities.Hardware;
using FenleNex.Win.SharedDependencies.Utilities.Logging;
using FenleNex.Win.SharedDependencies.Utilities.Logging.Interfaces;

namespace FenleNex.Win.SharedDependencies.Utilities.Metrics
{
    /// <summary>
    /// Helper class for managing metric clients and sending events to PostHog or the local log
    /// </summary>
    public class MetricHelper
    {
        private IAbstractLogger _logger;
        private IMetricClient _metricClient;
        private MetricClientType _clientType;
        private static MetricHelper _instance;
        private static readonly object _instanceLock = new();

        private string _appName;
        private string _appVersion;
        private string _platform;
        private Guid _userId;
        private readonly TaskCompletionSource<bool> _initializationComplete = new();
        protected string _server;

        /// <summary>
        /// Checks if analytics are currently enabled via the server and initializes appropriate metric client if needed
        /// </summary>
        private async Task<IMetricClient> CheckAnalyticsFeatureAndInitializeClient()
        {
            try
            {
                // The two-second timeout bounds how long initialization can wait on the server; a
                // timeout throws and lands in the catch below, which falls back to local logging.
                using var httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(2) };
                var response = await httpClient.GetAsync(_server);

                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    var service_response = JToken.Parse(content);

                    // A body that is not an object, or has no "features" array, falls through to
                    // return null, so no client is set and SendMetric drops every event.
                    var featuresArray = service_response["features"] as JArray;
                    if (featuresArray != null)
                    {
                        var analyticsFeature = featuresArray
                            .FirstOrDefault(f => f["name"]?.ToString() == "ANALYTICS");

                        // Only a case-insensitive "true" on the first feature named "ANALYTICS"
                        // enables PostHog; a missing feature, missing flag or any other value
                        // selects local logging.
                        if (analyticsFeature?["isEnabled"]?.ToString().ToLower() == "true")
                        {
                            _logger.Info($"Analytics service is Enabled for {_server}");
                            _clientType = MetricClientType.PostHog;
                            // The whole server response is handed on, so the PostHog client
                            // configures itself from the same payload that enabled it.
                            return CreatePostHogClient(service_response);
                        }
                        else
                        {
                            _logger.Info($"Analytics is Disabled for {_server} - using local logging");
                            _clientType = MetricClientType.Local;
                            return new LocalLogMetricClient();
                        }
                    }

                    return null;
                }
                else
                {
                    _logger.Warn($"Failed to fetch analytics feature flags {_server}: {response.StatusCode}");
                    _clientType = MetricClientType.Local;
                    return new LocalLogMetricClient();
                }
            }
            catch (Exception ex)
            {
                _logger.Warn($"Error checking analytics feature {_server}: {ex.Message}");
                _clientType = MetricClientType.Local;
                return new LocalLogMetricClient();
            }
        }

        /// <summary>
        /// Singleton instance of MetricHelper.  This ensures only one MetricHelper instance 
        /// exists in the application, avoiding issues from multiple concurrent analytic pipelines.
        /// </summary>
        public static MetricHelper Instance
        {
            get
            {
                // The lock makes concurrent first calls share one instance; later calls still take
                // the lock and return the same object.
                lock (_instanceLock)
                {
                    if (_instance == null)
                    {
                        _instance = new MetricHelper();
                    }
                    return _instance;
                }
            }
        }

        /// <summary>
        /// Initializes the singleton instance and checks whether analytics are enabled from the FenleNex server.
        /// </summary>
        /// <param name="appName">Name of the application </param>
        /// <param name="appVersion">Version of the application</param>
        /// <param name="server">Environment (e.g., "beta", "prod", "dev")(Check config.json)</param>
        public async Task InitializeAnalyticsClient(string appName, string appVersion, string server, IAbstractLogger logger)
        {

            _appName = appName;
            _appVersion = appVersion;

            ExtendedSystemInfo machine;
            machine = SystemInformation.GetHardWareInformation();
            _platform = machine?.Platform;
            // A missing hardware record leaves the platform null and the identifier Guid.Empty
            // instead of failing initialization.
            _userId = machine?.Guid ?? Guid.Empty;

            _server = server;
            // The logger must be set before the server check, which logs on every path.
            _logger = logger;

            _metricClient = await CheckAnalyticsFeatureAndInitializeClient();

            // TrySetResult keeps a second call to this method from throwing; the fields are still
            // overwritten by that call.
            _initializationComplete.TrySetResult(true);
        }

        private IMetricClient CreatePostHogClient(JToken service_response)
        {
            return new PostHogMetricClient(service_response, _logger);
        }

        /// <summary>
        /// Sends a metric event if a metric client is available
        /// </summary>
        /// <param name="eventName">Name of the metric to track</param>
        /// <param name="metadata">Metric-specific properties</param>
        public void SendMetric(string eventName, Dictionary<string, object> metadata)
        {
            // Events sent before initialization finishes, or after it returned no client, are
            // silently dropped.
            _metricClient?.SendEvent(eventName, metadata);
        }
    }
}
