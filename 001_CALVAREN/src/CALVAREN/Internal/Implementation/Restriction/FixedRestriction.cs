/*
 * Supplies a fixed list of accepted values, set through SetFixedValues and returned by GetValues.
 */
namespace CALVAREN.Internal.Implementation.Restriction
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Serialization;
    using Base;
    using Common.CommonStructures;
    using Common.Interface.Structures.Restriction;
    
    internal sealed class FixedRestriction : RestrictionBase, IFixedRestriction
    {
        private IEnumerable<ValueDescriptionStructure> FixedValues { get; set; }

        public void SetFixedValues(IEnumerable<ValueDescriptionStructure> fixedValues)
        {
            // ToList enumerates the caller's sequence once, here, into a new list.
            FixedValues = fixedValues.ToList();
        }

        protected override IEnumerable<ValueDescriptionStructure> GetValues()
        {
            return FixedValues;
        }
    }
}
