/*
 * Absent case of the option: Map, MapOptional and Where return empty options without calling their
 * delegates, while Reduce always yields the fallback.
 */
using System;

namespace FenleNex.Win.SharedDependencies.Utilities.Option;

public sealed record None<T> : Option<T>
{
  public override T Reduce(Func<T> fallback)
  {
    // The fallback function runs only here, once per call.
    return fallback();
  }

  public override Option<T> Where(Func<T, bool> predicate)
  {
    return this;
  }

  public override T Reduce(T fallback)
  {
    return fallback;
  }

  public override Option<TResult> MapOptional<TResult>(Func<T, Option<TResult>> map)
  {
    return Option.None<TResult>();
  }

  public override Option<TResult> Map<TResult>(Func<T, TResult> map)
  {
    return Option.None<TResult>();
  }
}
