/*
 * Declares a restriction whose accepted values are a fixed set, supplied through SetFixedValues as
 * value-description pairs.
 */
using System.Collections.Generic;
using CALVAREN.Common.CommonStructures;

namespace CALVAREN.Common.Interface.Structures.Restriction
{
    [CALVARENComponent("CALVAREN.Internal.Implementation.Restriction.FixedRestriction", "CALVAREN.Internal")]
    public interface IFixedRestriction : IRestrictionBase
    {
        void SetFixedValues(IEnumerable<ValueDescriptionStructure> fixedValues);
    }
}
