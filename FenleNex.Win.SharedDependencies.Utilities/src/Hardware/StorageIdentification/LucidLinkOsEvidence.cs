namespace FenleNex.Win.SharedDependencies.Utilities.Hardware.StorageIdentification;

/// <summary>
/// Evidence that a plan path lies on a mounted volume, with the mount path, where it was found, how
/// sure that is, and the mount's mode when known.
/// </summary>
internal sealed record LucidLinkOsEvidence(string MountPath, string Source, LucidLinkOsEvidenceConfidence Confidence, string? Mode = null)
{
    /// <summary>
    /// Confirmed evidence identifies the volume on its own; Possible evidence needs the CLI.
    /// </summary>
    public bool AuthoritativeAlone => Confidence == LucidLinkOsEvidenceConfidence.Confirmed;
}
