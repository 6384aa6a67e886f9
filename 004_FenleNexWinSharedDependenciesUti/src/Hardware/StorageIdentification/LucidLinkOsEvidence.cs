namespace FenleNex.Win.SharedDependencies.Utilities.Hardware.StorageIdentification;

/// <summary>
/// Evidence that a plan path lies on a mounted volume, with the mount path, where it was found, and
/// how sure that is.
/// </summary>
internal sealed record LucidLinkOsEvidence(string MountPath, string Source, LucidLinkOsEvidenceConfidence Confidence);
