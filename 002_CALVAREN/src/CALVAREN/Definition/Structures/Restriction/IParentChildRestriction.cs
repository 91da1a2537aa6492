/*
 * A restriction linking a flexi field's attribute to its owner attribute. IsChild tells which side
 * the field is on, and it has a Mandatory flag.
 */
using System.Collections.Generic;
using CALVAREN.Common;
using CALVAREN.Common.CommonStructures;

namespace CALVAREN.Definition.Structures.Restriction
{
    [Implement("CALVAREN.Internal.Implementation.Restriction.ParentChildRestriction", "CALVAREN.Internal")]
    public interface IParentChildRestriction : IRestrictionBase
    {
        string OwnerAttribute { get; set; }
        string FlexiFieldAttribute { get; set; }
        bool IsChild { get; set; }
        bool Mandatory { get; set; }
    }
}
