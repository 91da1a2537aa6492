/*
 * A restriction tied to a relation through AttributeId. It adds no other members to
 * IRestrictionBase.
 */
using System.Collections.Generic;
using CALVAREN.Common;
using CALVAREN.Common.CommonStructures;

namespace CALVAREN.Definition.Structures.Restriction
{
    [Implement("CALVAREN.Internal.Implementation.Restriction.RelationRestriction", "CALVAREN.Internal")]
    public interface IRelationRestriction : IRestrictionBase
    {
        string AttributeId { get; set; }
    }
}
