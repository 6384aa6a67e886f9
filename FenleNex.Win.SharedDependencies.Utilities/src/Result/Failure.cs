/*
 * Failure case of a result record, carrying one error value; Match always invokes the failure
 * callback with that error and ignores onSuccess.
 */
using FenleNex.Win.SharedDependencies.Utilities.Result;

namespace FenleNex.Win.SharedDependencies.Utilities.Result;

public sealed record Failure<TValue, TError>(TError Error) : Result<TValue, TError>
{
    public bool Equals(Failure<TValue, TError>? other) => ReferenceEquals(this, other)
                                                           || base.Equals(other) && EqualityComparer<TError>.Default.Equals(Error, other.Error);

    /// <summary>
    /// Unchecked lets the multiply-and-add wrap on overflow instead of throwing, so the hash
    /// combines the base state with the error's hash.
    /// </summary>
    public override int GetHashCode() => unchecked(base.GetHashCode() * -1521134295 + EqualityComparer<TError>.Default.GetHashCode(Error));

    public override TResult Match<TResult>(Func<TValue, TResult> onSuccess, Func<TError, TResult> onFailure) => onFailure(Error);
}
