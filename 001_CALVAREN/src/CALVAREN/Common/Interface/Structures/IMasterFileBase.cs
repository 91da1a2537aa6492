/*
 * Declares what master files and related master files share: an id, names, prefix, attribute, an
 * optional operation, an error flag, the field list, table and dataset table names, a select query
 * and key columns, plus field lookups by name and a shallow clone.
 */
using System;
using System.Collections.Generic;

namespace CALVAREN.Common.Interface.Structures
{
    public interface IMasterFileBase
    {
        string Id { get; }
        string MasterFileName { get; set; }
        string DisplayName { get; set; }
        string Prefix { get; set; }
        string Attribute { get; set; }
        /// <summary>
        /// Operation is nullable, so a master file can carry no operation at all.
        /// </summary>
        OperationType? Operation { get; set; }
        bool HasError { get; set; }
        List<IField> Fields { get; set; }
        string TableName { get; set; }
        string DataSetTableName { get; set; }
        string SelectQuery { get; set; }
        IEnumerable<string> KeyColumns { get; set; }
        bool CombinedMasterFile { get; set; }

        string GetFieldValue(string fieldName);
        DateTime GetDateFieldValue(string fieldName);
        bool FieldHasError(string fieldName);
        bool FieldExists(string fieldName);
        IMasterFileBase ShallowClone();
    }
}
