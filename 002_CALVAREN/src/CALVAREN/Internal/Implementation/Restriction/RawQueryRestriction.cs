/*
 * Supplies allowed values by running the Query text unchanged through ServiceCaller and copying
 * the result into a list, with no caching or filtering.
 */
using System.Collections.Generic;
using System.Linq;

using CALVAREN.Common.CommonStructures;
using CALVAREN.Definition.Structures.Restriction;
using CALVAREN.Internal.Implementation.Restriction.Base;

namespace CALVAREN.Internal.Implementation.Restriction;

internal class RawQueryRestriction : RestrictionBase, IRawQueryRestriction
{
    public string Query { get; set; }

    protected override IEnumerable<ValueDescriptionStructure> GetValues()
    {
        return ServiceCaller.ExecuteRawQuery(Query).ToList();
    }
}
