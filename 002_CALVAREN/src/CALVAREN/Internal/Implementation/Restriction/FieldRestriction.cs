/*
 * Restricts a field to an attribute's active values, which are loaded by an explicit
 * FillAcceptedValues call rather than through GetValues, which yields nothing. The values go into
 * the base's AdditionalValues, the same list that AcceptedValues returns, so they count whether
 * they are loaded before or after its first read. Validate decides from that list, or asks the
 * database directly when the attribute has over a million active values.
 */
using System.Collections.Generic;
using CALVAREN.Common.CommonStructures;
using CALVAREN.Common.Context;
using CALVAREN.Definition.Structures.Restriction;
using CALVAREN.Internal.Implementation.Restriction.Base;
using CALVAREN.Common.Helpers;
using CALVAREN.Common.Context.Structure;

namespace CALVAREN.Internal.Implementation.Restriction
{
    /// <summary>
    /// <see cref="IFieldRestriction"/>
    /// </summary>
    internal sealed class FieldRestriction : RestrictionBase, IFieldRestriction
    {
        private string _fieldName;
        private string _masterFileName;

        private string _attribute;

        /// <summary>
        /// <see cref="IFieldRestriction.FieldName"/>
        /// </summary>
        public string FieldName
        {
            get { return _fieldName; }
            set { _fieldName = value; }
        }

        /// <summary>
        /// <see cref="IFieldRestriction.MasterFileName"/>
        /// </summary>
        public string MasterFileName { get { return _masterFileName; } set { _masterFileName = value; } }

        /// <summary>
        /// <see cref="IFieldRestriction.FillAcceptedValues"/>
        /// </summary>
        public void FillAcceptedValues(string attributeId)
        {
            // When validation is skipped, _attribute stays null, so Validate accepts any value.
            if (SettingsManager.GetSettings().SkipAttributeValidation)
            {
                return;
            }

            _attribute = AttributeHelper.GetAttributeById(attributeId);

            // Above a million active values nothing is loaded, and Validate checks each value
            // against the database instead.
            if (CalvarenContext.AttributeDefinitions[_attribute].ActiveValuesCount > 1000000) return;

            AdditionalValues.AddRange(AttributeHelper.GetActiveAttributeValues(_attribute));
        }

        /// <summary>
        /// Returns an empty collection
        /// </summary>
        protected override IEnumerable<ValueDescriptionStructure> GetValues()
        {
            return new List<ValueDescriptionStructure>();
        }

        /// <summary>
        /// We need to overwrite the Validate here asuming it's executed at runtime and get the data strait from database.
        /// </summary>
        public override bool Validate(string value)
        {
            // A null attribute means FillAcceptedValues was never run or skipped validation, so
            // every value passes.
            if (_attribute is null) return true;

            if (CalvarenContext.AttributeDefinitions[_attribute].ActiveValuesCount > 1000000)
            {
                return AttributeHelper.ActiveValueExists(_attribute, value);
            }
            return base.Validate(value);
        }
    }
}
