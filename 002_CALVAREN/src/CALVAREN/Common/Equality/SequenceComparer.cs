/*
 * Equality comparer for whole sequences: elements must match in the same order. The hash ignores
 * order, so sequences that are equal always hash alike.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALVAREN.Common.Equality
{
    public class SequenceComparer<T> : IEqualityComparer<IEnumerable<T>>
    {
        #region IEqualityComparer<IEnumerable<T>> Members

        public bool Equals(IEnumerable<T> seq1, IEnumerable<T> seq2)
        {
            return seq1.SequenceEqual(seq2);
        }

        /// <summary>
        /// Reordered sequences share a hash, but Equals still tells them apart.
        /// </summary>
        public int GetHashCode(IEnumerable<T> seq)
        {
            return HashHelper.GetHashCodeForOrderNoMatterCollection(seq);
        }

        #endregion
    }
}
