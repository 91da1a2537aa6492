/*
 * Declares one field of a master file: database and display names, a dynamic value, default
 * handling, a restriction on accepted values, type and size limits, mandatory mode, and a back
 * reference to the owning master file.
 */
namespace CALVAREN.Common.Interface.Structures
{
    public interface IFieldBase
    {
        string DatabaseName { get; set; }
        string FieldName { get; set; }
        string DefaultValue { get; set; }
        /// <summary>
        /// Value is dynamic, so member access on it is resolved at run time; SetValue takes a
        /// string and GetStringValue returns one.
        /// </summary>
        dynamic Value { get; set; }
        bool KeyField { get; set; }
        bool AcceptDefault { get; set; }
        bool DisplayAllDecimals { get; set; }
        bool HasError { get; set; }
        bool ForceEmpty { get; set; }
        Restriction.IRestrictionBase Restriction { get; set; }
        string DisplayName { get; set; }

        int Length { get; set; }

        int? Max { get; set; }

        int? Min { get; set; }

        System.Type FieldType { get; set; }

        MandatoryMode Mandatory { get; set; }

        IMasterFileBase OwnerMasterFile { get; set; }
        string SheetName { get; }
        string Id { get; }
        bool AutoNumberingKeyField { get; set; }

        void SetValue(string value);

        /// <summary>
        /// ShallowClone returns IField, not IFieldBase.
        /// </summary>
        IField ShallowClone();

        string GetStringValue();
        bool IsRelatedIdOrMainIdField();
    }
}
