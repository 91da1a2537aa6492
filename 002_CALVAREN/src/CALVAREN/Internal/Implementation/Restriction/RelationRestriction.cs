/*
 * Lists the attributes related to one attribute as its allowed values.
 */
using System.Collections.Generic;

using CALVAREN.Common.CommonStructures;
using CALVAREN.Common.Context;
using CALVAREN.Common.Helpers;
using CALVAREN.Definition.Structures.Restriction;
using CALVAREN.Internal.Implementation.Restriction.Base;

namespace CALVAREN.Internal.Implementation.Restriction;

internal sealed class RelationRestriction : RestrictionBase, IRelationRestriction
{
    public string AttributeId { get; set; }

    /// <summary>
    /// The name is looked up from AttributeId again on every access, so each GetValues call repeats
    /// that lookup.
    /// </summary>
    private string Attribute => AttributeHelper.GetAttributeById(AttributeId);

    protected override IEnumerable<ValueDescriptionStructure> GetValues()
    {
        var list = new List<ValueDescriptionStructure>();

        CalvarenContext.AttributeDefinitions[Attribute].Relations.ForEach(r =>
        {
            // The related attribute name serves as both value and description, so a relation to X
            // produces one entry with value X and description X.
            var structure = new ValueDescriptionStructure { Description = r.Attribute, Value = r.Attribute };
            list.Add(structure);
        });

        return list;
    }
}
