/*
 * Returns the preloaded system value list that CalvarenContext stores under SystemValueParameter,
 * or a new empty list when that parameter has no entry.
 */
using System.Collections.Generic;

using CALVAREN.Common.CommonStructures;
using CALVAREN.Common.Context;
using CALVAREN.Definition.Structures.Restriction;
using CALVAREN.Internal.Implementation.Restriction.Base;

namespace CALVAREN.Internal.Implementation.Restriction;

internal sealed class SystemValueRestriction : RestrictionBase, ISystemValueRestriction
{
    public string SystemValueParameter { get; set; }

    protected override IEnumerable<ValueDescriptionStructure> GetValues()
    {
        return CalvarenContext.SystemValues.ContainsKey(SystemValueParameter)
            ? CalvarenContext.SystemValues[SystemValueParameter]
            : new List<ValueDescriptionStructure>();
    }
}
