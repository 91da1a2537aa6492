/*
 * Builds the accepted values for a parent/child attribute pair for display, since Validate accepts
 * every value. When IsChild is set, the values of FlexiFieldAttribute that have a relation to
 * OwnerAttribute are listed by their own code. Otherwise, the relations that OwnerAttribute's
 * values hold to FlexiFieldAttribute supply the value and description.
 */
namespace CALVAREN.Internal.Implementation.Restriction
{
    using System.Collections.Generic;
    using System.Linq;
    using Base;
    using Common;
    using Common.CommonStructures;
    using Common.Context;
    using Common.Helpers;
    using Common.Interface.Structures.Restriction;

    internal sealed class ParentChildRestriction : RestrictionBase, IParentChildRestriction
    {
        public string OwnerAttribute { get; set; }

        public string FlexiFieldAttribute { get; set; }

        public bool IsChild { get; set; }
        
        public bool Mandatory { get; set; }

        protected override IEnumerable<ValueDescriptionStructure> GetValues()
        {
            var results = new List<ValueDescriptionStructure>();
            // With accepted values ignored, one placeholder entry with an empty code is returned
            // and no attribute lookups happen.
            if (AppSettings.Default.IgnoreAcceptedValues)
            {
                results.Add(new ValueDescriptionStructure(string.Empty, "<*PARENT CHILD*>"));
                return results;
            }

            // An optional field gets an empty code as its first entry.
            if(!Mandatory)
                results.Add(new ValueDescriptionStructure(string.Empty, "<EMPTY>"));

            if (IsChild)
            {
                // Attributes whose value count reaches the configured maximum are not loaded, and
                // a placeholder with an empty code is returned instead. For example, with a
                // maximum of 500, an attribute with 499 values is loaded, but one with 500 gets
                // the placeholder.
                if (AttributeRegistry.AttributeInfos[FlexiFieldAttribute].ValuesCount < AppSettings.Default.MaxAttributeValueCount)
                {
                    results.AddRange(AttributeHelper.GetStatusIndependentAttributeValues(FlexiFieldAttribute)
                        .Where(a => a.Relations.Any(r => r.RelatedAttribute == OwnerAttribute))
                        .Select(r => new ValueDescriptionStructure(r.Code, r.GetDescription())));
                }
                else
                {
                    results.Add(new ValueDescriptionStructure(string.Empty, "<Too many values>"));
                }
            }
            else if (AttributeRegistry.AttributeInfos[OwnerAttribute].ValuesCount < AppSettings.Default.MaxAttributeValueCount)
            {
                results.AddRange(AttributeHelper.GetStatusIndependentAttributeValues(OwnerAttribute)
                    .SelectMany(a => a.Relations
                        .Where(r => r.RelatedAttribute == FlexiFieldAttribute)
                        .Select(r => new ValueDescriptionStructure(r.Value, r.Description))));
            }
            else
            {
                results.Add(new ValueDescriptionStructure(string.Empty, "<Too many values>"));
            }
            return results;
        }

        public override bool Validate(string value)
        {
            return true;
        }
    }
}
