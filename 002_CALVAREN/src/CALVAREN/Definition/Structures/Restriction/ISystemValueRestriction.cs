/*
 * A restriction tied to a system value, named by the SystemValueParameter string.
 */
using System.Collections.Generic;
using CALVAREN.Common;
using CALVAREN.Common.CommonStructures;

namespace CALVAREN.Definition.Structures.Restriction
{
    [Implement("CALVAREN.Internal.Implementation.Restriction.SystemValueRestriction", "CALVAREN.Internal")]
    public interface ISystemValueRestriction : IRestrictionBase
    {
        string SystemValueParameter { get; set; }
    }
}
