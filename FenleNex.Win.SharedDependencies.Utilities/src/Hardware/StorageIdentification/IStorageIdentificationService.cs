using FenleNex.Win.SharedDependencies.Utilities.Option;
using FenleNex.Win.SharedDependencies.Utilities.Result;
using System.Threading;
using System.Threading.Tasks;

namespace FenleNex.Win.SharedDependencies.Utilities.Hardware.StorageIdentification;

/// <summary>
/// Resolves a storage identity for a path.
/// </summary>
public interface IStorageIdentificationService
{
    /// <summary>
    /// Returns a result rather than throwing for a path, and the token defaults to none.
    /// </summary>
    Task<StorageIdentityResult> IdentifyAsync(string path, CancellationToken ct = default);
}
