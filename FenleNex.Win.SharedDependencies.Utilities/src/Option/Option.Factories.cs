/*
 * Factory methods for options; Some checks for null first, so Some<string>(null) yields
 * None<string>.
 */
namespace FenleNex.Win.SharedDependencies.Utilities.Option;

public static class Option
{
  public static Option<T> None<T>() => new None<T>();

  public static Option<T> Some<T>(T content)
  {
    if (content is null)
      return None<T>();

    return new Some<T>(content);
  }
}
