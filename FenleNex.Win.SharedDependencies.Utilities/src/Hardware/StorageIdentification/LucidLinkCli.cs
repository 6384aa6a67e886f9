/*
 * Declares an internal contract that runs with an argument list and a cancellation token and
 * yields a LucidLinkCliResult, plus four run outcomes.
 */
using FenleNex.Win.SharedDependencies.Utilities.Option;
using FenleNex.Win.SharedDependencies.Utilities.Result;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace FenleNex.Win.SharedDependencies.Utilities.Hardware.StorageIdentification;

internal interface ILucidLinkCli
{
    Task<LucidLinkCliResult> RunAsync(IReadOnlyList<string> arguments, CancellationToken ct);
}

internal enum LucidLinkCliOutcome
{
    /// <summary>
    /// Success is zero, so it is the default value.
    /// </summary>
    Success, Missing, Timeout, Failed
}
