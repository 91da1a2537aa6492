/*
 * Base contract that the restriction interfaces extend. It has flags for alphanumeric, numeric and
 * empty input and a Validate check on text. Its list of accepted values can be added to at a
 * position or refreshed from the accepted fields of a record.
 */
using System.Collections.Generic;
using CALVAREN.Common.CommonStructures;

namespace CALVAREN.Definition.Structures.Restriction
{
    /// <summary>
    /// The values a field accepts.
    /// </summary>
    public interface IRestrictionBase
    {
        bool AcceptsAlphanumerical { get; set; }
        bool AcceptsNumerical { get; set; }
        bool AcceptsEmpty { get; set; }
        bool Validate(string value);
        IEnumerable<ValueDescriptionStructure> AcceptedValues { get; }
        int Count { get; }
        IEnumerable<AcceptedField> AcceptedFields { get; }
        void AddAcceptedValue(int position, ValueDescriptionStructure acceptedValue);
        void AddAcceptedValues(int position, IEnumerable<ValueDescriptionStructure> acceptedValue);
        void AddAcceptedFields(IEnumerable<AcceptedField> acceptedFields);
        ValueDescriptionStructure GetRandomAcceptedValue();
        void RefreshAcceptedValuesWithAcceptedFields(IMasterFileBase masterFile);
    }
}
