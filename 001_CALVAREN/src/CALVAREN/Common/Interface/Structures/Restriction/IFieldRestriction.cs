/*
 * Declares a restriction that refers to a field of another master file by name, filling its
 * accepted values for a given attribute id.
 */
namespace CALVAREN.Common.Interface.Structures.Restriction
{
    [CALVARENComponent("CALVAREN.Internal.Implementation.Restriction.FieldRestriction", "CALVAREN.Internal")]
    public interface IFieldRestriction : IRestrictionBase
    {
        string FieldName { get; set; }
        string MasterFileName { get; set; }
        void FillAcceptedValues(string attributeId);
    }
}
