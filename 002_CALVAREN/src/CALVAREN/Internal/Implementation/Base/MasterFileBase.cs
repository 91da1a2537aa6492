/*
 * Holds the shared state of a master file: its name and table metadata, a key-column list and a
 * list of fields that all value lookups search by field name, taking the first match. Lookups of
 * values, errors and display names read that list, and the error state combines a stored flag with
 * the fields' own flags. The select query and data-set table name fall back to values derived from
 * TableName when none is set. ShallowClone copies only metadata into a new MasterFile.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CALVAREN.Common;
using CALVAREN.Common.Helpers;
using CALVAREN.Definition.Structures;

namespace CALVAREN.Internal.Implementation.Base
{
    internal abstract class MasterFileBase : IMasterFileBase
    {
        private string _selectQuery;
        private string id;
        private bool _hasError;
        private bool hasWarning;
        private string _dataSetTableName;
        private string masterFileName;
        private string displayName;
        private string tableName;

        public abstract string Attribute { get; set; }
        public abstract Operation? Operation { get; set; }

        private List<string> _keyColumns = new List<string>();
        protected internal List<IField> Fields = new List<IField>();
        
        protected MasterFileBase()
        {

        }
        
        protected internal virtual string Id
        {
            get => id;
            set => id = value;
        }

        /// <summary>
        /// Derived on every read from the current Attribute, so it follows later changes to
        /// Attribute.
        /// </summary>
        public string AttributeId => AttributeHelper.GetAttributeId(this.Attribute);

        /// <summary>
        /// The getter reports an error if any field has one, so setting false clears only the
        /// stored flag and cannot hide field errors.
        /// </summary>
        public virtual bool HasError
        {
            get => MasterfileHasError();
            set => _hasError = value;
        }

        public virtual bool HasWarning { get => hasWarning; set => hasWarning = value; }

        protected internal virtual bool MasterfileHasError()
        {
            return (Fields.Any(f => f.HasError) || _hasError);
        }

        public string DataSetTableName
        {
            // Null or empty falls back to TableName, so a table named "Orders" is also the
            // data-set table "Orders" until a different name is set.
            get => string.IsNullOrEmpty(_dataSetTableName) ? this.TableName : _dataSetTableName;
            set => _dataSetTableName = value;
        }

        public string SelectQuery
        {
            get
            {
                // Built once and cached: with TableName "Orders" this gives "SELECT Orders.* FROM
                // Orders". Later TableName changes are not reflected unless the query is set to
                // null or empty first.
                if (string.IsNullOrEmpty(_selectQuery))
                {
                    _selectQuery = "SELECT " + this.TableName + ".* FROM " + this.TableName;
                }
                return _selectQuery;
            }
            set { _selectQuery = value; }
        }

        public string GetFieldValue(string fieldName)
        {
            // A missing field gives null, as the validators that sort and compare by optional
            // fields (LineNo, SequenceNo, RelAttr) expect.
            return Fields
                .FirstOrDefault(x => x.FieldName == fieldName)
                ?.GetStringValue();
        }

        public T GetFieldValue<T>(string fieldName)
        {
            var field = Fields
                .FirstOrDefault(x => x.FieldName == fieldName);

            if (field != null && field.Value != null)
            {
                return field.GetValue<T>();
            }

            // Used when the field is absent or its value is null. Only for T exactly DateTime do
            // DateFrom and DateTo get the open range 1900-01-01 to 2099-12-31; a nullable DateTime
            // or any other type gets default.
            switch (fieldName)
            {
                case "DateFrom":
                    return (typeof(T) == typeof(DateTime)) ? (T) (object) new DateTime(1900, 1, 1) : default;
                case "DateTo":
                    return (typeof(T) == typeof(DateTime)) ? (T) (object) new DateTime(2099, 12, 31) : default;
                default:
                    return default;
            }
        }

        public string GetFieldDisplayName(string fieldName)
        {
            // Passes false so a field whose value is null still has a display name.
            if (!FieldExists(fieldName, false))
            {
                throw new Exception("Field " + fieldName + " does not exist!");
            }

            return Fields
                .First(x => x.FieldName == fieldName)
                .DisplayName;
        }

        public bool HasFieldWithValue(string fieldName)
        {
            // Every field with the name is checked, and an empty string counts the same as no
            // value.
            return Fields
                .Where(y => y.FieldName == fieldName)
                .Any(y => !string.IsNullOrEmpty(y.GetStringValue()));
        }

        public DateTime GetDateFieldValue(string fieldName)
        {
            var field = Fields
                .FirstOrDefault(x => x.FieldName == fieldName);

            // Also false when the field is missing, which leads to the exception below.
            if (field?.FieldType == typeof(DateTime))
            {
                if (field.Value is DateTime)
                {
                    return (DateTime)field.Value;
                }

                if (field.Value is string)
                {
                    // Tries the configured exact format first, then a general offset parse whose
                    // local clock time is kept, and last parses the first 19 characters of the
                    // string.
                    if (DateTime.TryParseExact((string)field.Value, CommonHelper.GetConfigurationDateFormat(), CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime result))
                    {
                        return result;
                    }
                    else
                    {
                        if (DateTimeOffset.TryParse((string)field.Value, out DateTimeOffset offsetResult))
                        {
                            return offsetResult.DateTime;
                        }
                        else
                        {
                            return (DateTime) DateTime.Parse(((string) field.Value).Substring(0, 19));
                        }
                    }
                }
            }

            throw new Exception("Field does not exists or is not a DateTime type");
        }

        public bool FieldHasError(string fieldName)
        {
            // A missing field reads as having no error.
            return (Fields
                        .FirstOrDefault(x => x.FieldName == fieldName) 
                    ?.HasError) ?? false;
        }

        public bool FieldExists(string fieldName, bool checkValue = true)
        {
            var field = Fields
                .FirstOrDefault(x => x.FieldName == fieldName);

            // With the default checkValue, a field that exists but holds null counts as missing.
            return field != null && (!checkValue || field.Value != null);
        }

        public virtual IMasterFileBase ShallowClone()
        {
            // The initializer sets neither Fields nor Id, and KeyColumns is handed over as the
            // same sequence.
            var masterFile = new MasterFile
            {
                Attribute = this.Attribute,
                MasterFileName = this.MasterFileName,
                DisplayName = this.DisplayName,
                KeyColumns = this.KeyColumns,
                TableName = this.TableName,
                SelectQuery = this.SelectQuery
            };

            return masterFile;
        }

        public string MasterFileName { get => masterFileName; set => masterFileName = value; }
        public virtual string DisplayName { get => displayName; set => displayName = value; }
        public string TableName { get => tableName; set => tableName = value; }
        /// <summary>
        /// The setter copies the incoming sequence into a new list.
        /// </summary>
        public IEnumerable<string> KeyColumns { get => _keyColumns; set => _keyColumns = value.ToList(); }

        /// <summary>
        /// Setting through the interface replaces the whole list that every lookup above searches.
        /// </summary>
        List<IField> IMasterFileBase.Fields { get => Fields; set => Fields = value; }
        string IMasterFileBase.Id => this.Id;
        string IMasterFileBase.Attribute { get => this.Attribute; set => this.Attribute = value; }
    }
}
