/*
 * A group of flexi fields attached to a master file. It has its own table, select query, key
 * columns, operation and error flag, plus lookups by field name and validations.
 */
using System.Collections.Generic;
using CALVAREN.Common;

namespace CALVAREN.Definition.Structures
{
    [Implement("CALVAREN.Internal.Implementation.FlexiField.FlexiGroup", "CALVAREN.Internal")]
    public interface IFlexiGroup
    {
        string DisplayName { get; }
        string FlexiGroupName { get; set; }
        string TableName { get; set; }
        bool HasError { get; set; }
        bool AllowDuplicates { get; }
        List<IFlexiField> FlexiFields { get; set; }
        IMasterFile OwnerMasterFile { get; set; }
        string Id { get; }
        string SelectQuery { get; set; }
        Operation? Operation { get; set; }
        IEnumerable<string> KeyColumns { get; set; }

        void ValidateRelatedMasterFileNotRepeated();
        IFlexiGroup ShallowClone();
        /// <summary>
        /// GetFlexiFieldValue returns text, while GetFieldValue&lt;T&gt; returns the typed value.
        /// </summary>
        string GetFlexiFieldValue(string fieldName);
        T GetFieldValue<T>(string fieldName);
        bool FieldExists(string fieldName);
        void ValidateParentChildRelations();
    }
}
