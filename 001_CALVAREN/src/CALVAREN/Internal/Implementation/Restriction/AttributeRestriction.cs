/*
 * Limits the values an editor accepts to those of the attribute named by AttributeId, which is
 * resolved through AttributeHelper on every access. GetValues offers the attribute's active values
 * with their descriptions when its value list is in use, and otherwise a single entry with an
 * empty code that explains the absence of a restriction. Validate defers to the base check when
 * the value list is used, and otherwise asks AttributeHelper whether an active value exists. Count
 * returns the registry's ActiveValuesCount, or zero when the attribute is unknown.
 */
using System.Collections.Generic;
using System.Linq;
using CALVAREN.Common.CommonStructures;
using CALVAREN.Common.Interface.Structures.Restriction;
using CALVAREN.Internal.Implementation.Restriction.Base;

namespace CALVAREN.Internal.Implementation.Restriction
{
    internal sealed class AttributeRestriction : RestrictionBase, IAttributeRestriction
    {
        private string Attribute => Common.Helpers.AttributeHelper.GetAttributeById(AttributeId);

        #region IAttributeRestriction Members

        public string AttributeId { get; set; }

        protected override IEnumerable<ValueDescriptionStructure> GetValues()
        {
            var values = new List<ValueDescriptionStructure>();
            // Under this application setting, the lookup is skipped entirely and only an
            // explanatory entry is returned.
            if (AppSettings.GetApplication().IsDRAVAREL())
            {
                values.Add(new ValueDescriptionStructure(string.Empty, "The value does not have to be filled in case the master file contains the value in a subalternate field"));
                return values;
            }

            if (!string.IsNullOrEmpty(Attribute) && Common.Helpers.AttributeHelper.AttributeValueListShouldBeUsed(Attribute))
            {
                // When AttributeId is empty, values stays as an empty list.
                if (!string.IsNullOrEmpty(AttributeId) && !string.IsNullOrEmpty(Attribute))
                {
                    values = Common.Helpers.AttributeHelper.GetActiveAttributeValues(Attribute)
                        .Select(x => new ValueDescriptionStructure(x.Code, x.GetDescription())).ToList();
                }
            }
            else
            {
                values.Add(new ValueDescriptionStructure(string.Empty, "No restrictions set by attribute"));
            }

            return values;
        }

        #endregion

        #region IEditorRestriction Members

        public override int Count
        {
            get
            {
                // Count returns zero instead of throwing when the attribute cannot be resolved or
                // is not registered.
                if (string.IsNullOrEmpty(Attribute) || !AttributeRegistry.GetAttributes().ContainsKey(Attribute))
                    return 0;
                return AttributeRegistry.GetAttributes()[Attribute].ActiveValuesCount;
            }
        }

        #endregion

        #region IRestrictionBase Members

        public override bool Validate(string value)
        {
            if (Common.Helpers.AttributeHelper.AttributeValueListShouldBeUsed(Attribute))
                return base.Validate(value);
            return Common.Helpers.AttributeHelper.ActiveValueExists(Attribute, value);
        }

        #endregion
    }
}
