/*
 * Members shared by every field: database and display names, a typed Value with text conversion,
 * key, default and mandatory settings, the restriction on accepted values, and a link back to the
 * owning master file. It carries no Implement attribute, so Factory creates fields through IField.
 */
using CALVAREN.Common;

namespace CALVAREN.Definition.Structures
{
    public interface IFieldBase
    {
        string DatabaseName { get; set; }
        string FieldName { get; set; }
        string DefaultValue { get; set; }
        /// <summary>
        /// Typed value; SetValue and GetStringValue convert to and from text.
        /// </summary>
        dynamic Value { get; set; }
        bool KeyField { get; set; }
        bool AcceptDefault { get; set; }
        bool DisplayAllDecimals { get; set; }
        bool HasError { get; set; }
        Restriction.IRestrictionBase Restriction { get; set; }
        string DisplayName { get; set; }
        int Length { get; set; }
        int? Max { get; set; }
        int? Min { get; set; }
        System.Type FieldType { get; set; }
        Mandatory Mandatory { get; set; }
        IMasterFileBase OwnerMasterFile { get; set; }
        string Id { get; }
        bool AutoNumberingKeyField { get; set; }

        void SetValue(string value);
        T GetValue<T>();
        bool HasValue();
        /// <summary>
        /// ShallowClone returns IField, not IFieldBase.
        /// </summary>
        IField ShallowClone();
        string GetStringValue();
        bool IsRelatedIdOrMainIdField();
    }
}
