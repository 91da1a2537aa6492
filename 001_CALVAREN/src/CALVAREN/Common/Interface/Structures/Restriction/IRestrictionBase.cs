/*
 * Declares what every restriction shares: flags for alphanumerical, numerical and empty input,
 * Validate on a string, accepted values and fields with their count, ways to add values at a
 * position, a random pick, and a refresh of values from a master file's accepted fields.
 */
using CALVAREN.Common.CommonStructures;
using System.Collections.Generic;

namespace CALVAREN.Common.Interface.Structures.Restriction
{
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
