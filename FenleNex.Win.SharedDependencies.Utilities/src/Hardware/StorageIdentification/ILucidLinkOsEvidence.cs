namespace FenleNex.Win.SharedDependencies.Utilities.Hardware.StorageIdentification;

/// <summary>
/// Confidence assigned to Windows-side evidence for a possible LucidLink volume.
/// </summary>
internal enum LucidLinkOsEvidenceConfidence
{
    /// <summary>
    /// Confirmed is the first member and therefore the default value.
    /// </summary>
    Confirmed,
    Possible
}

internal interface ILucidLinkOsEvidence
{
    /// <summary>
    /// Follows the Try pattern: returns false when no evidence is found for the path.
    /// </summary>
    bool TryGetEvidence(string path, out LucidLinkOsEvidence evidence);
}
