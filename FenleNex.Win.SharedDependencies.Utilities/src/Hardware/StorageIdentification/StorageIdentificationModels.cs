/*
 * Defines an internal provider contract whose CanHandle tests a path and whose IdentifyAsync
 * returns a StorageIdentityResult, plus public enums grading outcome, confidence and scope.
 */
namespace FenleNex.Win.SharedDependencies.Utilities.Hardware.StorageIdentification;

using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Identifies paths belonging to one kind of storage.
/// </summary>
internal interface IStorageIdentityProvider
{
    bool CanHandle(string path);

    Task<StorageIdentityResult> IdentifyAsync(string path, CancellationToken ct);
}

public enum IdentificationOutcome
{
    /// <summary>
    /// Identified is zero, so an unset outcome reads as identified.
    /// </summary>
    Identified,
    NotApplicable,
    Unreachable
}

public enum IdentityConfidence
{
    Strong,
    Medium,
    Weak
}

public enum IdentityScope
{
    HostLocal,
    CrossPlatformMedia,
    ProviderGlobal,
    SmbShare
}
