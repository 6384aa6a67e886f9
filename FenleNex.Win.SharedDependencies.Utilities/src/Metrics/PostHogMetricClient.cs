/*
 * Sends metric events to PostHog, capturing each one under the user id the client holds, with the
 * given properties passed as they are.
 */
using PostHog;
using System.Collections.Generic;
using System.Text.Json;

namespace FenleNex.Win.SharedDependencies.Utilities.Metrics
{
    public class PostHogMetricClient : IMetricClient
    {
        private readonly IPostHogClient _client;
        private readonly string _userId;

        private void CaptureEvent(string eventName, Dictionary<string, object> properties)
        {
            _client.Capture(_userId, eventName, properties);
        }
    }
}
