/*
 * Represents an option that holds a value: Map wraps the function's result, Where keeps this or
 * gives None, and both Reduce overloads ignore the fallback.
 */
namespace FenleNex.Win.SharedDependencies.Utilities.Option;

public sealed record Some<T>(T Content) : Option<T>
{
    public override Option<TResult> Map<TResult>(Func<T, TResult> map) =>
        Option.Some(map(Content));

    /// <summary>
    /// The result is returned unwrapped, so no nested option is built.
    /// </summary>
    public override Option<TResult> MapOptional<TResult>(Func<T, Option<TResult>> map) => map(Content);

    public void Deconstruct(out T content) => content = Content;

    public override Option<T> Where(Func<T, bool> predicate) =>
        predicate(Content) ? this : Option.None<T>();

    public override T Reduce(Func<T> fallback) => Content;

    public override T Reduce(T fallback) => Content;
}
