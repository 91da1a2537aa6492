/*
 * Field lookups by name over Fields in text, typed and date form, with error checks and a shallow
 * clone. IMasterFile and IRelatedMasterFile both extend this interface, so code written against it
 * serves either.
 */
using System;
using System.Collections.Generic;
using CALVAREN.Common;

namespace CALVAREN.Definition.Structures
{
    /// <summary>
    /// What a master file and a related master file share: fields, keys, table and errors.
    /// </summary>
    public interface IMasterFileBase
    {
        string Id { get; }
        string MasterFileName { get; set; }
        string DisplayName { get; set; }
        string Attribute { get; set; }
        string AttributeId { get; }
        Operation? Operation { get; set; }
        bool HasError { get; set; }
        bool HasWarning { get; set; }
        List<IField> Fields { get; set; }
        string TableName { get; set; }
        string DataSetTableName { get; set; }
        string SelectQuery { get; set; }
        IEnumerable<string> KeyColumns { get; set; }

        string GetFieldValue(string fieldName);
        T GetFieldValue<T>(string fieldName);
        string GetFieldDisplayName(string fieldName);
        bool HasFieldWithValue(string fieldName);
        DateTime GetDateFieldValue(string fieldName);
        bool FieldHasError(string fieldName);
        /// <summary>
        /// checkValue is true when the caller leaves it out.
        /// </summary>
        bool FieldExists(string fieldName, bool checkValue = true);
        IMasterFileBase ShallowClone();
    }
}
