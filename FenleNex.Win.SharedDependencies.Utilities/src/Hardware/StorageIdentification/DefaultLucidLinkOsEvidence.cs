/*
 * Chooses an evidence provider by the running operating system and returns its result; when no
 * platform matches or the chosen provider finds nothing, it returns false with a record whose
 * mount path and source are empty.
 */
using System;
using System.Runtime.Versioning;
using Sentry;

namespace FenleNex.Win.SharedDependencies.Utilities.Hardware.StorageIdentification;

/// <summary>Windows first, then Mac.</summary>
internal sealed class DefaultLucidLinkOsEvidence : ILucidLinkOsEvidence
{
    private readonly ILucidLinkOsEvidence _windowsEvidence;
    private readonly ILucidLinkOsEvidence _macEvidence;

    public bool TryGetEvidence(string planPath, out LucidLinkOsEvidence evidence)
    {
        // The && short-circuits, so each provider is asked only on its own platform, and a Windows
        // miss falls through to the final return.
        if (OperatingSystem.IsWindows() && _windowsEvidence.TryGetEvidence(planPath, out evidence!))
            return true;
        if (OperatingSystem.IsMacOS() && _macEvidence.TryGetEvidence(planPath, out evidence!))
            return true;
        // The out parameter must be set on every path, so callers should go by the returned
        // boolean rather than this record.
        evidence = new LucidLinkOsEvidence(string.Empty, string.Empty, LucidLinkOsEvidenceConfidence.Confirmed);
        return false;
    }
}
