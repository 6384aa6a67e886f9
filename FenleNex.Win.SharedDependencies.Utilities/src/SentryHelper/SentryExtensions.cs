/*
 * Adds read-only properties to SentryEvent that build a subject line and message body from the
 * event's exception, SDK name or formatted message, and that expose the user's email and name.
 */
using Sentry;

namespace FenleNex.Win.SharedDependencies.Utilities.SentryHelper;

internal static class SentryExtensions
{
    extension(SentryEvent sentryEvent)
    {
        public string? UserEmail => sentryEvent.User?.Email;

        public string? UserName => sentryEvent.User?.Username;

        public string Subject
        {
            get
            {
                string subject;

                try
                {
                    if (sentryEvent.OriginalException is not null &&
                        !string.IsNullOrEmpty(sentryEvent.OriginalException.Message))
                    {
                        subject = sentryEvent.OriginalException.Message;
                    }
                    else
                    {
                        // Without a non-empty exception message, the subject falls back in turn to
                        // the SDK name, the formatted message, then a fixed text.
                        subject = sentryEvent.Sdk.Name ?? sentryEvent.Message?.Formatted ?? "An error has occurred";
                    }
                }
                catch (Exception e)
                {
                    // An exception while reading the event becomes the subject instead of
                    // propagating.
                    subject = e.Message ?? "An error has occurred";
                }

                return subject;
            }
        }

        public string Message
        {
            get
            {
                // The exception's own message is used only when ExceptionValuesContainEvent is
                // false and there is no MessageFromException tag.
                if (!(sentryEvent.ExceptionValuesContainEvent() || sentryEvent.Tags.ContainsKey("MessageFromException")))
                {
                    if (sentryEvent.OriginalException is not null)
                    {
                        return sentryEvent.OriginalException.Message;
                    }
                }

                return sentryEvent.Message?.Formatted ?? "No message";
            }
        }
    }
}
