/*
 * Enumerates metric client kinds, and None is the zero default.
 */
namespace FenleNex.Win.SharedDependencies.Utilities.Metrics
{
    public enum MetricClientType
    {
        None,
        PostHog,
        Local
    }
}
