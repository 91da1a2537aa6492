/*
 * Restricts a field to a caller-supplied list of values. SetFixedValues stores them, and GetValues
 * hands them to the base, which appends them after any added values on the first read of
 * AcceptedValues.
 */
using System.Collections.Generic;
using System.Linq;
using CALVAREN.Common.CommonStructures;
using CALVAREN.Definition.Structures;
using CALVAREN.Definition.Structures.Restriction;
using CALVAREN.Internal.Implementation.Restriction.Base;

namespace CALVAREN.Internal.Implementation.Restriction
{
    /// <summary>
    /// <see cref="IFixedRestriction"/>
    /// </summary>
    internal sealed class FixedRestriction : RestrictionBase, IFixedRestriction
    {
        private IEnumerable<ValueDescriptionStructure> _values;

        private IEnumerable<ValueDescriptionStructure> FixedValues { get { return _values; } set { _values = value; } }

        /// <summary>
        /// <see cref="IFixedRestriction.SetFixedValues"/>
        /// </summary>
        public void SetFixedValues(IEnumerable<ValueDescriptionStructure> fixedValues)
        {
            // ToList copies the sequence, so later changes to the caller's source are not seen
            // here.
            FixedValues = fixedValues.ToList();
        }

        protected override IEnumerable<ValueDescriptionStructure> GetValues()
        {
            return FixedValues;
        }
    }
}
