using System.Management;
using System.Text.Json.Serialization;
using FenleNex.Win.SharedDependencies.Utilities.FileAndDirectory;
using FenleNex.Win.SharedDependencies.Utilities.Formatting;

namespace FenleNex.Win.SharedDependencies.Utilities.Hardware.StorageIdentification;

/// <summary>
/// Derived stable storage identity DTO.
/// </summary>
public sealed record StorageIdentity(
    string Identifier,
    IdentityConfidence Confidence,
    IdentityScope Scope,
    string Method,
    IReadOnlyDictionary<string, string>? Evidence = null);

/// <summary>
/// Identifier resolution result.
/// </summary>
public sealed record StorageIdentityResult(
    IdentificationOutcome Outcome,
    StorageIdentity? Identity = null,
    string? Detail = null,
    IReadOnlyDictionary<string, string>? Evidence = null);
