namespace FenleNex.Win.SharedDependencies.Utilities.Formatting;

public static class DurationFormatting
{
    /// <summary>
    /// Formats a duration placing the emphasis on making the number readable to users.
    /// Only the largest non-zero unit of the duration is returned.
    /// </summary>
    public static string GetReadableDuration(TimeSpan timeSpan)
    {
        // Each check reads one component, not a total, so 1 day 5 hours gives "1day" and the hours
        // are dropped. Negative spans fail every check.
        if (timeSpan.Days > 0)
        {
            return $"{timeSpan.Days}day{(timeSpan.Days > 1 ? "s" : string.Empty)}";
        }

        if (timeSpan.Hours > 0)
        {
            return $"{timeSpan.Hours}hr{(timeSpan.Hours > 1 ? "s" : string.Empty)}";
        }

        if (timeSpan.Minutes > 0)
        {
            return $"{timeSpan.Minutes}min{(timeSpan.Minutes > 1 ? "s" : string.Empty)}";
        }

        if (timeSpan.Seconds > 0)
        {
            return $"{timeSpan.Seconds}sec{(timeSpan.Seconds > 1 ? "s" : string.Empty)}";
        }

        if (timeSpan.Milliseconds > 0)
        {
            return $"{timeSpan.Milliseconds}ms";
        }

        // A zero span, or one under a millisecond, yields an empty string.
        return string.Empty;
    }
}
