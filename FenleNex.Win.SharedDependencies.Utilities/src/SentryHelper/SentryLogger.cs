/*
 * Acts as Sentry's diagnostic logger: every level counts as enabled, and each message is formatted
 * with its arguments and then discarded.
 */
using Sentry;
using Sentry.Extensibility;

namespace FenleNex.Win.SharedDependencies.Utilities.SentryHelper;

public class SentryLogger : IDiagnosticLogger
{
    bool IDiagnosticLogger.IsEnabled(SentryLevel level)
    {
        return true;
    }

    void IDiagnosticLogger.Log(SentryLevel level, string message, Exception? exception, params object?[]? args)
    {
        _ = string.Format(message, args);
    }
}
