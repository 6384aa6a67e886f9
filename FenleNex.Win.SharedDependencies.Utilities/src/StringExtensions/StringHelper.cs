namespace FenleNex.Win.SharedDependencies.Utilities.StringExtensions;

public static class StringHelper
{
    /// <summary>
    /// True when text contains at least one of the values under the given comparison.
    /// </summary>
    public static bool ContainsAny(this string text, StringComparison comparison, params string[] values)
    {
        return values.Any(value => text.Contains(value, comparison));
    }
}
