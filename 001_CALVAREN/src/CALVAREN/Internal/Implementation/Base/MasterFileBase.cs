/*
 * Holds a master file's table names, key columns, field list and error flag, and answers lookups
 * on that list by exact field name. Error status joins the object's own flag with the state of
 * each field, date values go through a chain of parses, and a default select statement is built
 * from the table name. Subclasses supply the attribute, prefix, combined flag and operation.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CALVAREN.Common.Interface.Structures;

namespace CALVAREN.Internal.Implementation.Base
{
    abstract class MasterFileBase : IMasterFileBase
    {
        private string _selectQuery;
        private bool _hasError = false;
        private List<String> _keyColumns = new List<string>();
        private String _dataSetTableName;
        protected internal List<IField> Fields = new List<IField>();

        protected MasterFileBase()
        {
        }

        protected internal virtual string Id { get; set; }

        public virtual bool HasError
        {
            // The setter stores only the object's own flag, but the getter also returns true when
            // any field has an error, so setting false does not clear field errors.
            get
            {
                return MasterfileHasError();
            }
            set { _hasError = value; }
        }

        protected internal virtual bool MasterfileHasError()
        {
            return Fields.Any(f => f.HasError) || _hasError;
        }

        public string DataSetTableName
        {
            get
            {
                // An unset or empty override falls back to TableName.
                if (!string.IsNullOrEmpty(_dataSetTableName))
                    return _dataSetTableName;
                else
                {
                    return TableName;
                }
            }
            set { _dataSetTableName = value; }
        }

        public string SelectQuery
        {
            get
            {
                // The query is built from TableName on the first read while empty and then cached,
                // so renaming the table later does not change it.
                if (string.IsNullOrEmpty(_selectQuery))
                    _selectQuery = "select * from " + this.TableName + " A where A." + this.TableName;
                return _selectQuery;
            }
            set { _selectQuery = value; }
        }

        public string GetFieldValue(string fieldName)
        {
            // If no field has that exact name, null is passed to the formatter.
            return FieldValueFormatter.FormatFieldValue(Fields.FirstOrDefault(x => x.FieldName == fieldName));
        }

        public DateTime GetDateFieldValue(string fieldName)
        {
            var field = Fields?.FirstOrDefault(x => x.FieldName == fieldName);
            if (field?.FieldType == typeof(DateTime))
            {
                if (field.Value is DateTime)
                    return field.Value;
                else if (field.Value is string)
                {
                    DateTime dateTime;
                    DateTimeOffset dateTimeOffset;
                    // A string is first tried against the rules' exact format in the invariant
                    // culture, then parsed with an offset, keeping its local clock time. Last,
                    // only its first 19 characters are parsed, which throws on shorter text.
                    if (!DateTime.TryParseExact(field.Value, MasterFileRules.GetDateTimeFormat(), CultureInfo.InvariantCulture,
                        DateTimeStyles.None, out dateTime))
                    {
                        if (DateTimeOffset.TryParse(field.Value, out dateTimeOffset))
                        {
                            return dateTimeOffset.DateTime;
                        }
                        return (DateTime)DateTime.Parse(field.Value.Substring(0, 19));
                    }
                    return dateTime;
                }

            }
            // This is reached when the field is missing, is not declared as DateTime, or holds
            // neither a DateTime nor a string.
            throw new Exception("This method is only meant for date time fields.");
        }

        public bool FieldHasError(string fieldName)
        {
            return Fields?.FirstOrDefault(x => x.FieldName == fieldName)?.HasError == true;
        }

        public bool FieldExists(string fieldName)
        {
            return Fields?.FirstOrDefault(x => x.FieldName == fieldName) != null;
        }

        /// <summary>
        /// Fields, Id, Operation, Prefix and CombinedMasterFile are not copied into the new
        /// MasterFile. Reading SelectQuery here fixes the default query into the copy.
        /// </summary>
        public virtual IMasterFileBase ShallowClone()
        {
            return new MasterFile
            {
                Attribute = this.Attribute,
                MasterFileName = this.MasterFileName,
                DisplayName = this.DisplayName,
                KeyColumns = this.KeyColumns,
                TableName = this.TableName,
                SelectQuery = this.SelectQuery
            };
        }

        public string MasterFileName { get; set; }

        public virtual string DisplayName { get; set; }

        public string TableName { get; set; }

        public IEnumerable<string> KeyColumns
        {
            get { return _keyColumns; }
            // The sequence is copied into a new list, so later changes to the caller's collection
            // do not show here. A null value throws.
            set { _keyColumns = value.ToList(); }
        }

        List<IField> IMasterFileBase.Fields { get { return Fields; } set { Fields = value; } }
        string IMasterFileBase.Id => Id;

        public abstract bool CombinedMasterFile { get; set; }
        public abstract string Prefix { get; set; }
        public abstract string Attribute { get; set; }

        string IMasterFileBase.Attribute { get { return Attribute; } set { Attribute = value; } }

        public abstract OperationType? Operation { get; set; }
    }
}
