/*
 * Builds the list of allowed values for a flexi field that is linked to an owner attribute through
 * attribute relations. GetValues either returns a single placeholder when the settings turn off
 * attribute validation, or starts with an optional empty entry and adds related values read
 * through AttributeHelper, with IsChild choosing the direction of the lookup. Validate accepts
 * every value.
 */
using System.Collections.Generic;
using System.Linq;

using CALVAREN.Common.CommonStructures;
using CALVAREN.Common.Context;
using CALVAREN.Common.Helpers;
using CALVAREN.Definition.Structures.Restriction;
using CALVAREN.Internal.Implementation.Restriction.Base;

namespace CALVAREN.Internal.Implementation.Restriction;

internal sealed class ParentChildRestriction : RestrictionBase, IParentChildRestriction
{
    /// <summary>
    /// The flexi attribute name that must match between child and its parent (related flexi id)
    /// </summary>
    public string OwnerAttribute { get; set; }

    public string FlexiFieldAttribute { get; set; }

    public bool IsChild { get; set; }
    public bool Mandatory { get; set; }

    protected override IEnumerable<ValueDescriptionStructure> GetValues()
    {
        var values = new List<ValueDescriptionStructure>();

        // When this setting is on, no relation lookup runs and the list holds only this
        // placeholder entry with an empty value.
        if (SettingsManager.GetSettings().SkipAttributeValidation)
        {
            values.Add(new ValueDescriptionStructure("", "Skip attribute validation"));
            return values;
        }

        if (Mandatory == false)
            values.Add(new ValueDescriptionStructure("", "Empty"));

        // An attribute with more than 1,000,000 values is not expanded; a single empty-valued
        // placeholder is added instead, after the optional empty entry.
        if (CalvarenContext.AttributeDefinitions[FlexiFieldAttribute].ValuesCount <= 1000000)
        {
            // A child keeps those of its own values that carry a relation to the owner attribute,
            // while a parent walks each owner value and takes the value and description of every
            // relation pointing at FlexiFieldAttribute.
            if (IsChild)
                values.AddRange(AttributeHelper
                    .GetStatusIndependentAttributeValues(FlexiFieldAttribute)
                    .Where(a => a.Relations.Any(r => r.RelatedAttribute == OwnerAttribute))
                    .Select(r => new ValueDescriptionStructure(r.Value, r.Description)));
            else
                values.AddRange(AttributeHelper.GetStatusIndependentAttributeValues(OwnerAttribute).SelectMany(a =>
                    a.Relations.Where(r => r.RelatedAttribute == FlexiFieldAttribute)
                        .Select(r => new ValueDescriptionStructure(r.Value, r.Description))));
        }
        else
            values.Add(new ValueDescriptionStructure("", "Too many values"));

        return values;
    }

    public override bool Validate(string value)
    {
        return true;
    }
}
