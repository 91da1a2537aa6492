/*
 * A restriction whose accepted values are set directly through SetFixedValues, as value and
 * description pairs.
 */
using System.Collections.Generic;
using CALVAREN.Common;
using CALVAREN.Common.CommonStructures;

namespace CALVAREN.Definition.Structures.Restriction
{
    [Implement("CALVAREN.Internal.Implementation.Restriction.FixedRestriction", "CALVAREN.Internal")]
    public interface IFixedRestriction : IRestrictionBase
    {
        void SetFixedValues(IEnumerable<ValueDescriptionStructure> fixedValues);
    }
}
