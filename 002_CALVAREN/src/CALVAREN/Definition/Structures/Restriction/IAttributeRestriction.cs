/*
 * A restriction tied to an attribute by AttributeId. Factory creates it from the name in the
 * Implement attribute.
 */
using System.Collections.Generic;
using CALVAREN.Common;
using CALVAREN.Common.CommonStructures;

namespace CALVAREN.Definition.Structures.Restriction
{
    [Implement("CALVAREN.Internal.Implementation.Restriction.AttributeRestriction", "CALVAREN.Internal")]
    public interface IAttributeRestriction : IRestrictionBase
    {
        string AttributeId { get; set; }
    }
}
