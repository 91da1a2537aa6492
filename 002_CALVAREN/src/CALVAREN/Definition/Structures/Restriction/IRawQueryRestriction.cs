/*
 * A restriction defined by a single query string instead of table, column and filter settings.
 */
using System.Collections.Generic;
using CALVAREN.Common;
using CALVAREN.Common.CommonStructures;

namespace CALVAREN.Definition.Structures.Restriction
{
    [Implement("CALVAREN.Internal.Implementation.Restriction.RawQueryRestriction", "CALVAREN.Internal")]
    public interface IRawQueryRestriction : IRestrictionBase
    {
        string Query { get; set; }
    }
}
