using System.Collections.Generic;
using System.Linq;
using CALVAREN.Common.CommonStructures;
using CALVAREN.Common.Context;
using CALVAREN.Common.Helpers;
using CALVAREN.Definition.Structures.Restriction;
using CALVAREN.Internal.Implementation.Restriction.Base;

namespace CALVAREN.Internal.Implementation.Restriction
{
    /// <summary>
    /// <see cref="IAttributeRestriction"/>
    /// </summary>
    internal sealed class AttributeRestriction : RestrictionBase, IAttributeRestriction
    {
        private string _attributeId;

        /// <summary>
        /// Resolved again on every read from the id, so changing AttributeId takes effect at once.
        /// </summary>
        private string Attribute { get { return AttributeHelper.GetAttributeById(AttributeId); } }

        public string AttributeId
        {
            get { return _attributeId; }
            set { _attributeId = value; }
        }

        /// <summary>
        /// A maximum number of values in memory allowed. If exceed, Agresso's session will get overloaded. CALVAREN needs to reserve around 1M.
        /// For a smaller footprint in code, we hardcode the number of the maximum values allowed in memory to 1M (1 000 000).
        /// </summary>
        private const int MaxValuesInMemory = 1000000;

        /// <summary>
        /// Gets the accepted values based on the attribute. If the numbers of values is bigger than 1 000 000 then a message will be returned.
        /// </summary>
        /// <returns>A data source of accepted values</returns>
        protected override IEnumerable<ValueDescriptionStructure> GetValues()
        {
            var acceptedValues = new List<ValueDescriptionStructure>();
            // With the skip setting on, a single placeholder with an empty value is the whole
            // list.
            if (SettingsManager.GetSettings().SkipAttributeValidation)
            {
                acceptedValues.Add(new ValueDescriptionStructure("", "Skip attribute validation"));
                return acceptedValues;
            }

            // Above the limit the list holds only a placeholder; Validate checks the database
            // instead of this list.
            if (CalvarenContext.AttributeDefinitions[Attribute].ActiveValuesCount > MaxValuesInMemory)
            {
                acceptedValues.Add(new ValueDescriptionStructure("", "Too many values"));
                return acceptedValues;
            }
            return AttributeHelper.GetActiveAttributeValues(Attribute).ToList();
        }

        /// <summary>
        /// <see cref="IRestrictionBase.Count"/>
        /// </summary>
        public override int Count
        {
            get
            {
                // Zero for an empty or unknown attribute, so Count does not throw where GetValues
                // and Validate would.
                if (string.IsNullOrEmpty(Attribute) || !CalvarenContext.AttributeDefinitions.ContainsKey(Attribute))
                    return 0;
                return CalvarenContext.AttributeDefinitions[Attribute].ActiveValuesCount;
            }
        }

        /// <summary>
        /// We need to overwrite the Validate here asuming it's executed at runtime and get the data strait from database.
        /// </summary>
        public override bool Validate(string value)
        {
            // Must use the same limit as GetValues: above it the cached list is only the
            // placeholder, so values are checked one by one in the database.
            if (CalvarenContext.AttributeDefinitions[Attribute].ActiveValuesCount > MaxValuesInMemory)
            {
                return AttributeHelper.ActiveValueExists(Attribute, value);
            }
            return base.Validate(value);
        }
    }
}
