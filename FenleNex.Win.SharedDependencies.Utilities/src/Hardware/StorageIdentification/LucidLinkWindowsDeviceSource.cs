/*
 * Rates a Windows device name string, which may hold several names, as Confirmed or Possible
 * evidence. The value is split into trimmed parts, and the Confirmed test is applied before the
 * Possible test.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace FenleNex.Win.SharedDependencies.Utilities.Hardware.StorageIdentification;

internal static partial class LucidLinkWindowsDeviceSource
{
    private static readonly Regex LucidDeviceNamePattern = new(@"^LUCID\d+$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
    private static readonly Regex VolumeGuidDeviceNamePattern = new(@"^Volume\{[0-9A-Fa-f-]+\}[/\\]$", RegexOptions.IgnoreCase | RegexOptions.Compiled);

    public static bool GetDeviceSourceConfidence(string? deviceName, out LucidLinkOsEvidenceConfidence confidence)
    {
        // On a false return, confidence still holds Confirmed, so callers must check the return
        // value first.
        confidence = LucidLinkOsEvidenceConfidence.Confirmed;

        // The result is materialised so that the lazy split is enumerated once, not again for each
        // Any call.
        var candidates = Split(deviceName).ToArray();
        if (candidates.Length == 0)
            return false;

        // Confirmed is checked first, so a list with both kinds of name reports Confirmed.
        if (candidates.Any(IsConfirmedCandidate))
        {
            confidence = LucidLinkOsEvidenceConfidence.Confirmed;
            return true;
        }

        if (candidates.Any(IsPossibleCandidate))
        {
            confidence = LucidLinkOsEvidenceConfidence.Possible;
            return true;
        }

        return false;
    }

    private static IEnumerable<string> Split(string? value)
    {
        if (string.IsNullOrWhiteSpace(value))
            return Array.Empty<string>();

        // "A; B\0" gives "A" and "B"; parts that are only whitespace become empty after trimming
        // and are dropped.
        return value.Split(new[] { ';', '\0' }, StringSplitOptions.RemoveEmptyEntries)
            .Select(part => part.Trim())
            .Where(part => part.Length > 0);
    }
}
