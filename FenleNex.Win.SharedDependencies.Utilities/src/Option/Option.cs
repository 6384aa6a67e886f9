/*
 * Base contract for an optional value: mapping, filtering, chaining lookups that may themselves be
 * empty, and reducing to a plain value.
 */
using System;

namespace FenleNex.Win.SharedDependencies.Utilities.Option;

public abstract record Option<T>
{
  public abstract T Reduce(T fallback);

  public abstract Option<TResult> MapOptional<TResult>(Func<T, Option<TResult>> map);

  public abstract T Reduce(Func<T> fallback);

  public abstract Option<T> Where(Func<T, bool> predicate);

  public abstract Option<TResult> Map<TResult>(Func<T, TResult> map);

  public bool IsSome => this is Some<T>;

  public bool IsNone => this is None<T>;

  /// <summary>
  /// The content; read it only when IsSome.
  /// </summary>
  public T Reduce() => ((Some<T>)this).Content;
}
