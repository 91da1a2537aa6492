/*
 * Accepts the system values registered under SystemValueParameter.
 */
namespace CALVAREN.Internal.Implementation.Restriction
{
    using System.Collections.Generic;
    using Base;
    using Common.CommonStructures;
    using Common.Context;
    using Common.Interface.Structures.Restriction;
    
    internal sealed class SystemValueRestriction : RestrictionBase, ISystemValueRestriction
    {
        public string SystemValueParameter { get; set; }

        protected override IEnumerable<ValueDescriptionStructure> GetValues()
        {
            // A parameter with no registered entry yields an empty list, so Validate rejects every
            // value unless values were added directly.
            return AttributeRegistry.SystemValues.ContainsKey(SystemValueParameter) 
                       ? AttributeRegistry.SystemValues[SystemValueParameter] 
                       : new List<ValueDescriptionStructure>();
        }
    }
}
