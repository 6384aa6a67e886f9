/*
 * An IEqualityComparer whose equality test is the delegate held in cmp, so cmp must be set before
 * Equals is called. GetHashCode uses the object's own hash, so values that cmp treats as equal
 * must also share a hash code, or hash-based collections will not match them.
 */
using System;
using System.Collections.Generic;

namespace FenleNex.Win.SharedDependencies.Utilities.Comparers
{
    public class InlineEqualityComparer<T> : IEqualityComparer<T>
    {
        private Func<T, T, bool> m_Cmp;

        public bool Equals(T x, T y)
        {
            return cmp(x, y);
        }

        public int GetHashCode(T obj)
        {
            return obj.GetHashCode();
        }

        public Func<T, T, bool> cmp
        {
            get
            {
                return m_Cmp;
            }
            set
            {
                m_Cmp = value;
            }
        }
    }
}
