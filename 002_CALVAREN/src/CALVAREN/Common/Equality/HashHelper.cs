/*
 * Builds hash codes by the multiply-by-31-and-add pattern, either over fixed arguments or over
 * sequences. Arithmetic is unchecked, so overflow wraps instead of throwing.
 */
using System.Collections.Generic;

namespace CALVAREN.Common.Equality
{
    public static class HashHelper
    {
        /// <summary>
        /// For two ints the result is 31*arg1 + arg2, e.g. (1, 2) gives 33. A null reference
        /// argument throws when GetHashCode is called on it.
        /// </summary>
        public static int GetHashCode<T1, T2>(T1 arg1, T2 arg2)
        {
            unchecked
            {
                return 31*arg1.GetHashCode() + arg2.GetHashCode();
            }
        }

        public static int GetHashCode<T1, T2, T3>(T1 arg1, T2 arg2, T3 arg3)
        {
            unchecked
            {
                int hash = arg1.GetHashCode();
                hash = 31*hash + arg2.GetHashCode();
                return 31*hash + arg3.GetHashCode();
            }
        }

        public static int GetHashCode<T1, T2, T3, T4>(T1 arg1, T2 arg2, T3 arg3, T4 arg4)
        {
            unchecked
            {
                int hash = arg1.GetHashCode();
                hash = 31*hash + arg2.GetHashCode();
                hash = 31*hash + arg3.GetHashCode();
                return 31*hash + arg4.GetHashCode();
            }
        }

        /// <summary>
        /// Order matters here: [1, 2] gives 31*1+2 = 33, while [2, 1] gives 63. An empty sequence
        /// gives 0.
        /// </summary>
        public static int GetHashCode<T>(IEnumerable<T> list)
        {
            unchecked
            {
                int hash = 0;
                foreach (T e in list)
                    hash = 31*hash + e.GetHashCode();
                return hash;
            }
        }

        /// <summary>
        /// Sums element hashes, so order does not matter, then mixes in the count: [1, 2] and [2,
        /// 1] both give 31*3+2 = 95.
        /// </summary>
        public static int GetHashCodeForOrderNoMatterCollection<T>(IEnumerable<T> list)
        {
            unchecked
            {
                int hash = 0, c = 0;
                foreach (T e in list)
                {
                    hash += e.GetHashCode();
                    c++;
                }

                return 31*hash + c.GetHashCode();
            }
        }

        /// <summary>
        /// Extension for chaining onto an existing hash. It has no unchecked block, so overflow
        /// behaviour follows the project's arithmetic setting.
        /// </summary>
        public static int CombineHashCode<T>(this int hashCode, T arg)
        {
            return 31 * hashCode + arg.GetHashCode();
        }

    }
}
