/*
 * Finds what kind of storage backs a path by asking a fixed chain of providers in turn. It stops
 * at the first provider that identifies the path or reports it unreachable. Evidence from
 * providers that do not identify the path is merged under keys prefixed with the provider's type
 * name.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace FenleNex.Win.SharedDependencies.Utilities.Hardware.StorageIdentification;

/// <summary>
/// Default <see cref="IStorageIdentificationService"/> implementation. Providers are
/// evaluated in a fixed order.
/// </summary>
public sealed class StorageIdentificationService : IStorageIdentificationService
{
    /// <summary>
    /// The order sets precedence: the local volume check only runs when neither SMB nor LucidLink
    /// identified the path.
    /// </summary>
    private static readonly IReadOnlyList<IStorageIdentityProvider> Providers =
        new IStorageIdentityProvider[]
        {
            new SmbShareProvider(),
            new LucidLinkProvider(),
            new LocalVolumeProvider()
        };

    /// <inheritdoc />
    public async Task<StorageIdentityResult> IdentifyAsync(string path, CancellationToken ct = default)
    {
        if (string.IsNullOrWhiteSpace(path))
        {
            return new StorageIdentityResult(IdentificationOutcome.NotApplicable, null, null, new Dictionary<string, string>());
        }

        var evidence = new Dictionary<string, string>();

        foreach (var provider in Providers)
        {
            string providerName = provider.GetType().Name;
            var result = await provider.IdentifyAsync(path, ct).ConfigureAwait(false);

            if (result.Outcome == IdentificationOutcome.Identified)
            {
                // Evidence gathered from earlier providers is dropped here, because the winning
                // provider's result is returned unchanged.
                return result;
            }

            foreach (var entry in result.Evidence ?? new Dictionary<string, string>())
            {
                // For example, key "Share" from SmbShareProvider becomes "SmbShareProvider.Share".
                evidence[$"{providerName}.{entry.Key}"] = entry.Value;
            }

            if (result.Outcome == IdentificationOutcome.Unreachable)
            {
                // Later providers are skipped, and the returned evidence includes this provider's
                // entries.
                return result with { Evidence = evidence };
            }
        }

        // No provider identified the path.
        return new StorageIdentityResult(IdentificationOutcome.NotApplicable, null, null, evidence);
    }
}
