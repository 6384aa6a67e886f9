/*
 * Holds an SMB2 negotiate outcome; factories pair Identified with a server GUID and failures with
 * detail text.
 */
namespace FenleNex.Win.SharedDependencies.Utilities.Hardware.StorageIdentification;

using System;

internal sealed record Smb2NegotiateResult(
    IdentificationOutcome Outcome,
    Guid? ServerGuid,
    string? Detail)
{
    public static Smb2NegotiateResult Identified(Guid serverGuid) =>
        new(IdentificationOutcome.Identified, serverGuid, null);

    public static Smb2NegotiateResult NotApplicable() =>
        new(IdentificationOutcome.NotApplicable, null, null);

    /// <summary>
    /// Failures map to the Unreachable outcome, leaving ServerGuid null.
    /// </summary>
    public static Smb2NegotiateResult Failed(string? detail) =>
        new(IdentificationOutcome.Unreachable, null, detail);
}
