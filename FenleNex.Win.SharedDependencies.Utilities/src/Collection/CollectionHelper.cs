/*
 * Adds In, which tests whether a value equals any listed argument, as in 3.In(1, 3).
 */
using System.Linq;

namespace FenleNex.Win.SharedDependencies.Utilities.Collection
{
    public static class CollectionHelper
    {
        public static bool In<T>(this T obj, params T[] @set)
        {
            return @set.Contains(obj);
        }
    }
}
