/*
 * Records how one lucid command-line run ended; the factory methods fix each outcome's shape, so
 * only Success carries output and only Failed carries a detail message.
 */
namespace FenleNex.Win.SharedDependencies.Utilities.Hardware.StorageIdentification;

/// <summary>Result of one <c>lucid</c> CLI invocation.</summary>
internal sealed record LucidLinkCliResult(LucidLinkCliOutcome Outcome, string Output, string? Detail)
{
    public static LucidLinkCliResult Succeeded(string output) =>
        new LucidLinkCliResult(LucidLinkCliOutcome.Success, output, null);

    public static LucidLinkCliResult Failed(string detail) =>
        new LucidLinkCliResult(LucidLinkCliOutcome.Failed, string.Empty, detail);

    /// <summary>
    /// Timeout and Missing carry neither output nor detail, so callers tell them apart by Outcome
    /// alone.
    /// </summary>
    public static LucidLinkCliResult TimedOut() =>
        new LucidLinkCliResult(LucidLinkCliOutcome.Timeout, string.Empty, null);

    public static LucidLinkCliResult Missing() =>
        new LucidLinkCliResult(LucidLinkCliOutcome.Missing, string.Empty, null);
}
