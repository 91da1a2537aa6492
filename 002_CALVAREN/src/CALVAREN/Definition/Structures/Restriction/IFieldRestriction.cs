/*
 * A restriction naming a field and a master file by FieldName and MasterFileName.
 * FillAcceptedValues takes an attribute id.
 */
using System.Collections.Generic;
using CALVAREN.Common;
using CALVAREN.Common.CommonStructures;

namespace CALVAREN.Definition.Structures.Restriction
{
    [Implement("CALVAREN.Internal.Implementation.Restriction.FieldRestriction", "CALVAREN.Internal")]
    public interface IFieldRestriction : IRestrictionBase
    {
        string FieldName { get; set; }
        string MasterFileName { get; set; }
        void FillAcceptedValues(string attributeId);
    }
}
