/*
 * Restricts a field to the values of an attribute looked up by id. FillAcceptedValues stores that
 * attribute and, when its value list is used, appends its active values to AdditionalValues, which
 * GetValues leaves as the only source. Validate then checks that list, or asks AttributeHelper
 * whether the value exists as an active value.
 */
namespace CALVAREN.Internal.Implementation.Restriction
{
    using System.Collections.Generic;
    using Base;
    using Common;
    using Common.CommonStructures;
    using Common.Helpers;
    using Common.Interface.Structures.Restriction;
    
    internal sealed class FieldRestriction : RestrictionBase, IFieldRestriction
    {
        private string _attribute;

        #region Implementation of IFieldRestriction

        public string FieldName { get; set; }

        public string MasterFileName { get; set; }

        public void FillAcceptedValues(string attributeId)
        {
            if (AppSettings.Default.IgnoreAcceptedValues)
            {
                return;
            }
            _attribute = AttributeHelper.GetAttributeById(attributeId);
            if (AttributeHelper.AttributeValueListShouldBeUsed(_attribute))
                AdditionalValues.AddRange(AttributeHelper.GetActiveAttributeValues(_attribute));
        }

        #endregion

        protected override IEnumerable<ValueDescriptionStructure> GetValues()
        {
            return new List<ValueDescriptionStructure>();
        }

        public override bool Validate(string value)
        {
            // Null when FillAcceptedValues was never called or returned early because accepted
            // values are ignored, so every value passes.
            if (_attribute == null)
            {
                return true;
            }

            if (AttributeHelper.AttributeValueListShouldBeUsed(_attribute))
            {
                return base.Validate(value);
            }

            return AttributeHelper.ActiveValueExists(_attribute, value);
        }
    }
}
