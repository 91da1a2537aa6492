/*
 * Composite key of attribute id and dimension value with value equality, so two separately built
 * keys holding the same strings find the same cache entry.
 */
using System.Collections.Generic;

namespace CALVAREN.Common.Context.Structure
{
    public class AttributeValueKey
    {
        public AttributeValueKey(string attributeId, string dimValue)
        {
            AttributeId = attributeId;
            DimValue = dimValue;
        }

        /// <summary>
        /// Both parts are mutable and feed the hash; changing either after the key is stored in a
        /// dictionary leaves that entry unreachable.
        /// </summary>
        public string AttributeId { get; set; }
        public string DimValue { get; set; }

        private static readonly IEqualityComparer<AttributeValueKey> KeyComparer = new AttributeIdDimValueEqualityComparer();

        public override bool Equals(object obj) => KeyComparer.Equals(this, obj as AttributeValueKey);

        public override int GetHashCode() => KeyComparer.GetHashCode(this);

        private sealed class AttributeIdDimValueEqualityComparer : IEqualityComparer<AttributeValueKey>
        {
            public bool Equals(AttributeValueKey x, AttributeValueKey y)
            {
                if (ReferenceEquals(x, y))
                    return true;

                if (ReferenceEquals(x, null) || ReferenceEquals(y, null))
                    return false;

                // The runtime types must also match, so a subclass instance never equals a base
                // instance even when both strings agree.
                return x.GetType() == y.GetType() && x.AttributeId == y.AttributeId && x.DimValue == y.DimValue;
            }

            public int GetHashCode(AttributeValueKey obj)
            {
                unchecked
                {
                    // Combines the two hashes with multiplier 397 inside unchecked, so overflow
                    // wraps instead of throwing; a null part counts as 0, and two null parts give
                    // 0.
                    return ((obj.AttributeId?.GetHashCode() ?? 0) * 397) ^ (obj.DimValue?.GetHashCode() ?? 0);
                }
            }
        }
    }
}
