/*
 * Lazily filters Option sequences down to their present values, and resolves one Option from its
 * own value or, when it is empty, by awaiting a fallback.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FenleNex.Win.SharedDependencies.Utilities.Option;

public static class OptionExtensions {
    public static IEnumerable<T> Choose<T>(this IEnumerable<Option<T>> options) {
        foreach (var option in options) {
            if (option.IsSome) {
                yield return option.Reduce();
            }
        }
    }

    public static async Task<T> ReduceAsync<T>(this Option<T> option, Func<Task<T>> fallback) {
        if (option.IsNone) {
            // The fallback is invoked only here, so a present value never starts its work.
            return await fallback().ConfigureAwait(false);
        }
        return option.Reduce();
    }
}
