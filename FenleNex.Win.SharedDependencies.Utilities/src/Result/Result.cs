/*
 * Models an outcome as records whose factories return the base type, so callers consume it through
 * Match instead of testing the concrete case.
 */
using System;

namespace FenleNex.Win.SharedDependencies.Utilities.Result
{
    public abstract record Result<TValue, TError>
    {
        public static Result<TValue, TError> Success(TValue value) => new Success<TValue, TError>(value);
        public static Result<TValue, TError> Failure(TError error) => new Failure<TValue, TError>(error);
        public abstract TResult Match<TResult>(Func<TValue, TResult> onSuccess, Func<TError, TResult> onFailure);
    }

    public sealed record Success<TValue, TError>(TValue Value) : Result<TValue, TError>
    {
        /// <summary>
        /// Always runs onSuccess with the stored value; onFailure is never invoked here.
        /// </summary>
        public override TResult Match<TResult>(Func<TValue, TResult> onSuccess, Func<TError, TResult> onFailure) => onSuccess(Value);
        /// <summary>
        /// Lets callers take the value out with a positional pattern such as Success(var v).
        /// </summary>
        public void Deconstruct(out TValue Value) => Value = this.Value;
    }
}
