/*
 * Accepts the names of the attributes related to the attribute resolved from AttributeId.
 */
namespace CALVAREN.Internal.Implementation.Restriction
{
    using System.Collections.Generic;
    using Base;
    using Common.CommonStructures;
    using Common.Context;
    using Common.Helpers;
    using Common.Interface.Structures.Restriction;

    internal sealed class RelationRestriction : RestrictionBase, IRelationRestriction
    {
        private string Attribute
        {
            // Resolved again from the current AttributeId on every read.
            get { return AttributeHelper.GetAttributeById(AttributeId); }
        }

        /// <summary>
        /// Gets or sets the attribute id the restriction applies on.
        /// </summary>
        /// <value>
        /// The attribute id.
        /// </value>
        public string AttributeId { get; set; }

        protected override IEnumerable<ValueDescriptionStructure> GetValues()
        {
            List<ValueDescriptionStructure> list = new List<ValueDescriptionStructure>();
            // Each relation's attribute becomes the code and is also passed to SetDescription, so
            // base Validate compares a value with these related attribute names.
            AttributeRegistry.AttributeInfos[Attribute].Relations.ForEach(r =>
                {
                    var description = new ValueDescriptionStructure();
                    description.SetDescription(r.Attribute);
                    description.Code = r.Attribute;
                    list.Add(description);
                });
            return list;
        }
    }
}
