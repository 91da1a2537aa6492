/*
 * Drives the filter grid of a data-retrieve screen, where each row of a form data table holds a
 * master file, a field, an operator, a value and a read-only flag. Most methods read the static
 * CurrentUiMasterFile without a null check, so it must be set before they run. Names are resolved
 * against it in a fixed order: the current master file, then its related master files, then its
 * flexi groups. The SetList overloads fill each column's drop-down, either replacing a form list
 * or adding to an event's list, and each column's choices depend on the value picked in the column
 * before it. GetFilters turns filled rows into Filter objects, ValidateFilters checks their values
 * against the field type, and ApplyTemplate writes filters back as rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using ACT.Common.Data;
using Agresso.Interface.TopGenExtension;
using CALVAREN.Common;
using CALVAREN.Common.CommonStructures;
using CALVAREN.Common.Context;
using CALVAREN.Common.Helpers;
using CALVAREN.Definition.Structures.UI;

// ReSharper disable once CheckNamespace
namespace CALVAREN.ACT.Screen.Generate.Controls
{
    public class MasterFileFilter
    {
        #region Constants

        public const string FilterSectionName = "FilterSection";
        public const string FilterTableName = "filter_table";
        public const string ColumnMasterFileName = "masterfile";
        public const string ColumnField = "field";
        public const string ColumnOperator = "operator";
        public const string ColumnValue = "value";
        /// <summary>
        /// Holds the string "1" when the row's operator takes no value (True, False, Empty,
        /// NotEmpty), otherwise "0"; see ApplyTemplate.
        /// </summary>
        public const string ColumnReadOnly = "readonly";

        #endregion

        #region Fields

        /// <summary>
        /// Shared by every form because it is static; its fields, related master files and flexi
        /// groups decide every list and lookup below.
        /// </summary>
        public static IUiMasterFile CurrentUiMasterFile;

        #endregion

        #region	Methods

        /// <summary>
        /// Removes every filter row but keeps the table and its columns.
        /// </summary>
        public static void Clean(IForm parentForm)
        {
            parentForm.Data.Tables[FilterTableName].Clear();
        }

        /// <summary>
        /// Drops the old rows because they name fields of the previous master file. A read-only
        /// section also makes GetFilters return an empty list.
        /// </summary>
        public static void RefreshMasterFile(IForm parentForm, IUiMasterFile selectedMasterFile)
        {
            Clean(parentForm);
            parentForm.GetSection(FilterSectionName).IsReadOnly = !selectedMasterFile.AllowRetrieve;
        }

        /// <summary>
        /// The row is already attached to the table when returned, so the caller's assignments edit
        /// a live row.
        /// </summary>
        public static DataRow AddRow(IForm parentForm)
        {
            var newRow = parentForm.Data.Tables[FilterTableName].NewRow();
            parentForm.Data.Tables[FilterTableName].Rows.Add(newRow);
            return newRow;
        }

        public static void SetListForColumnMasterfileInFilterTable(IForm form)
        {
            IValueDescriptionList masterFileList;

            // Candidates in lookup order: the current master file, then its related master files,
            // then its flexi groups.
            var masterFiles = new List<IUiMasterFileBase> { CurrentUiMasterFile };
            masterFiles.AddRange(CurrentUiMasterFile.RelatedMasterFiles);
            masterFiles.AddRange(CurrentUiMasterFile.FlexiGroups);

            masterFileList = ValueDescriptionListFactory.Create<string>();

            // Only master files with at least one ShowInDataRetrieve field are offered, so a
            // choice here never leads to an empty field list; the key is MasterFileName and the
            // label is DisplayName.
            foreach (var (masterFileName, displayName) in masterFiles.Where(m => m.Fields.Any(f => f.ShowInDataRetrieve)).Select(m => (m.MasterFileName, m.DisplayName)))
            {
                masterFileList.Add(masterFileName, displayName);
            }

            // Replaces whatever list the master file column had before.
            form.SetList(FilterTableName, ColumnMasterFileName, masterFileList);
        }

        /// <summary>
        /// Same candidate set as the form overload, but appended to the list supplied by a
        /// value-list event; entries already in e.List stay.
        /// </summary>
        public static void SetListForColumnMasterfileInFilterTable(ValueListEventArgs e)
        {
            var masterFiles = new List<IUiMasterFileBase> { CurrentUiMasterFile };
            masterFiles.AddRange(CurrentUiMasterFile.RelatedMasterFiles);
            masterFiles.AddRange(CurrentUiMasterFile.FlexiGroups);

            foreach (var (masterFileName, displayName) in masterFiles.Where(m => m.Fields.Any(f => f.ShowInDataRetrieve)).Select(m => (m.MasterFileName, m.DisplayName)))
            {
                e.List.Add(masterFileName, displayName);
            }
        }

        /// <summary>
        /// Lists the selected master file's ShowInDataRetrieve fields; an unknown name leaves the
        /// column's current list untouched.
        /// </summary>
        public static void SetListForColumnFieldInFilterTable(IForm form, string selectedMfStr)
        {
            var masterFile = GetUiMasterFileByMasterFileName(selectedMfStr);

            if (masterFile != null)
            {
                var fieldList = ValueDescriptionListFactory.Create<string>();

                foreach (var f in masterFile.Fields)
                    if (f.ShowInDataRetrieve)
                        fieldList.Add(f.FieldName, f.DisplayName);

                form.SetList(FilterTableName, ColumnField, fieldList);
            }
        }

        /// <summary>
        /// Event variant; an unknown master file name adds nothing to e.List.
        /// </summary>
        public static void SetListForColumnFieldInFilterTable(ValueListEventArgs e, string selectedMfStr)
        {
            var masterFile = GetUiMasterFileByMasterFileName(selectedMfStr);

            if (masterFile != null)
            {
                foreach (var f in masterFile.Fields)
                    if (f.ShowInDataRetrieve)
                        e.List.Add(f.FieldName, f.DisplayName);
            }
        }

        /// <summary>
        /// Picks the operators offered for the field's type. An unknown master file throws on the
        /// null result, and an unknown field makes First throw.
        /// </summary>
        public static void SetListForColumnOperatorInFilterTable(IForm form, string selectedMfStr, string selectedFieldStr)
        {
            // Type is compared in lower case, so "String" or "DateTime" match the cases below;
            // anything else, such as "Int32", takes the default set with Between and InList.
            var fieldType = GetUiMasterFileByMasterFileName(selectedMfStr).Fields
                .First(f => f.FieldName == selectedFieldStr)
                .Type.ToLower();

            var operators = fieldType switch
            {
                "string" => new[] { "Like", "NotLike", "InList", "NotInList", "Empty", "NotEmpty" },
                "boolean" => new[] { "True", "False", "Empty", "NotEmpty" },
                "datetime" => new[] { "Equal", "NotEqual", "GreaterThan", "GreaterThanOrEqualTo", "LessThan", "LessThanOrEqualTo" },
                _ => new[] { "Equal", "NotEqual", "Between", "NotBetween", "GreaterThan", "GreaterThanOrEqualTo", "LessThan", "LessThanOrEqualTo", "InList", "NotInList", "Empty", "NotEmpty" }
            };

            var operatorList = ValueDescriptionListFactory.Create<string>();
            foreach (var o in operators)
            {
                // Keys are the SqlOperator member names so GetOperatorByName can read them back;
                // labels come from the string overload, for example "NotInList" gives "Not in
                // list".
                operatorList.Add(o, GetValueFromEnumOperatorName(o));
            }

            form.SetList(FilterTableName, ColumnOperator, operatorList);
        }

        /// <summary>
        /// Event variant of the operator list, with the same type switch and the same throws on an
        /// unknown master file or field.
        /// </summary>
        public static void SetListForColumnOperatorInFilterTable(ValueListEventArgs e, string selectedMfStr, string selectedFieldStr)
        {
            var fieldType = GetUiMasterFileByMasterFileName(selectedMfStr).Fields
                .First(f => f.FieldName == selectedFieldStr)
                .Type.ToLower();

            var operators = fieldType switch
            {
                "string" => new[] { "Like", "NotLike", "InList", "NotInList", "Empty", "NotEmpty" },
                "boolean" => new[] { "True", "False", "Empty", "NotEmpty" },
                "datetime" => new[] { "Equal", "NotEqual", "GreaterThan", "GreaterThanOrEqualTo", "LessThan", "LessThanOrEqualTo" },
                _ => new[] { "Equal", "NotEqual", "Between", "NotBetween", "GreaterThan", "GreaterThanOrEqualTo", "LessThan", "LessThanOrEqualTo", "InList", "NotInList", "Empty", "NotEmpty" },
            };

            foreach (var o in operators)
            {
                e.List.Add(o, GetValueFromEnumOperatorName(o));
            }
        }

        /// <summary>
        /// Runs on a value edit: clears the value of a read-only row, then for numeric-type fields
        /// clears any value that is not made of digits, dots and commas.
        /// </summary>
        public static void SetFilterColumnValue(FieldDataEventArgs e)
        {
            // The cell is compared as an object against the string "1", so only a string "1"
            // counts; DBNull gives false.
            if (e.Row[ColumnReadOnly].Equals("1"))
            {
                e.Row[ColumnValue] = string.Empty;
            }

            // Null-conditional steps make an unknown master file or field yield null, which ends
            // the check early.
            var fieldType = GetUiMasterFileByMasterFileName(e.Row[ColumnMasterFileName].ToString())
                ?.Fields.FirstOrDefault(f => f.FieldName == e.Row[ColumnField].ToString())
                ?.Type.ToLower();

            if (fieldType == null)
                return;

            switch (fieldType)
            {
                case "string": // do nothing, it's ok to input string if the filter is a string type
                    break;
                case "boolean":
                    break;
                case "datetime":
                    break;
                default:
                    // The pattern matches any single character other than a digit, '.' or ','. For
                    // example "12,5" is kept, while "-3" and "1e5" are cleared because '-' and 'e'
                    // match.
                    if (new System.Text.RegularExpressions.Regex(@"([^\d\.\,])").Match(e.Row[ColumnValue].ToString()).Success)
                    {
                        e.Row[ColumnValue] = string.Empty;
                    }

                    break;
            }
        }

        /// <summary>
        /// Yields nothing while the filter section is read-only. Otherwise a row counts when its
        /// value is non-empty or its read-only flag is "1" (operators without a value), and only if
        /// it converts to a Filter; rows that fail conversion are silently dropped.
        /// </summary>
        public static IEnumerable<Filter> GetFilters(IForm parentForm)
        {
            var filterSectionIsEditable = !parentForm.GetSection(FilterSectionName).IsReadOnly;
            var filterTable = parentForm.Data.Tables[FilterTableName];

            if (filterSectionIsEditable)
            {
                List<Filter> filters = new();

                for (var i = 0; i < filterTable.Rows.Count; i++)
                {
                    var value = filterTable.Rows[i][ColumnValue].ToString();
                    var isReadonly = filterTable.Rows[i][ColumnReadOnly];
                    if ((!string.IsNullOrEmpty(value) || isReadonly.Equals("1")) && GetFilterFromDataRow(filterTable.Rows[i]) is { } filter)
                        filters.Add(filter);
                }

                return filters;
            }

            return new List<Filter>();
        }

        /// <summary>
        /// Collects one message per bad value instead of stopping at the first. Filters whose field
        /// cannot be resolved are skipped.
        /// </summary>
        public static IEnumerable<string> ValidateFilters(IForm parentForm)
        {
            var validationErrors = new List<string>();

            foreach (var f in GetFilters(parentForm))
            {
                var f2 = GetField(f);

                if (f2 == null)
                    continue;

                // Builds a framework type from the field's type name, for example "Int32" gives
                // System.Int32; a name that matches no System type gives null, and
                // ValidateFilterValue then checks nothing.
                var type = Type.GetType("System." + f2.Type);

                switch (f.Operator)
                {
                    case SqlOperator.Like:
                    case SqlOperator.NotLike:
                    case SqlOperator.Equal:
                    case SqlOperator.NotEqual:
                    case SqlOperator.GreaterThan:
                    case SqlOperator.GreaterThanOrEqualTo:
                    case SqlOperator.LessThan:
                    case SqlOperator.LessThanOrEqualTo:
                        ValidateFilterValue(type, f.Value, f2.DisplayName, ref validationErrors);
                        break;
                    case SqlOperator.Between:
                    case SqlOperator.NotBetween:
                    case SqlOperator.InList:
                    case SqlOperator.NotInList:
                        // Range and list operators need a comma-separated value. For example
                        // Between with "10,20" validates "10" and "20" separately, while "10"
                        // alone gets one error and no further checks.
                        if (!f.Value.Contains(","))
                        {
                            validationErrors.Add("Invalid filter value " + f.Value + " for field " + f2.DisplayName + ". It must contain a \",\" as a separator");
                            break;
                        }

                        foreach (var subValue in f.Value.Split(','))
                        {
                            ValidateFilterValue(type, subValue.Trim(), f2.DisplayName, ref validationErrors);
                        }

                        break;
                    // These operators carry no value to check.
                    case SqlOperator.Empty:
                        break;
                    case SqlOperator.NotEmpty:
                        break;
                    case SqlOperator.True:
                        break;
                    case SqlOperator.False:
                        break;
                    default:
                        // Reached only for SqlOperator values not listed above.
                        throw new ArgumentOutOfRangeException();
                }
            }

            return validationErrors;
        }

        /// <summary>
        /// Looks in the same order as GetUiMasterFileByMasterFileName, but matches flexi groups by
        /// FlexiGroupName and reads their FlexiFields. Returns null when nothing matches.
        /// </summary>
        private static IUiField GetField(Filter filter)
        {
            if (filter.MasterFileName == CurrentUiMasterFile.MasterFileName)
                return CurrentUiMasterFile.Fields.FirstOrDefault(r => r.FieldName == filter.FieldName);

            var relatedMasterFile = CurrentUiMasterFile.RelatedMasterFiles.FirstOrDefault(r => r.MasterFileName == filter.MasterFileName);

            if (relatedMasterFile != null)
                return relatedMasterFile.Fields.FirstOrDefault(r => r.FieldName == filter.FieldName);

            var flexiGroup = CurrentUiMasterFile.FlexiGroups.FirstOrDefault(r => r.FlexiGroupName == filter.MasterFileName);

            return flexiGroup?.FlexiFields.FirstOrDefault(r => r.FieldName == filter.FieldName);
        }

        /// <summary>
        /// Reverses the operator keys used in the column lists. An unknown name throws, which
        /// GetFilterFromDataRow turns into a null filter.
        /// </summary>
        public static SqlOperator GetOperatorByName(string operatorName)
        {
            return operatorName switch
            {
                "Like" => SqlOperator.Like,
                "NotLike" => SqlOperator.NotLike,
                "Equal" => SqlOperator.Equal,
                "NotEqual" => SqlOperator.NotEqual,
                "Between" => SqlOperator.Between,
                "NotBetween" => SqlOperator.NotBetween,
                "GreaterThan" => SqlOperator.GreaterThan,
                "GreaterThanOrEqualTo" => SqlOperator.GreaterThanOrEqualTo,
                "LessThan" => SqlOperator.LessThan,
                "LessThanOrEqualTo" => SqlOperator.LessThanOrEqualTo,
                "InList" => SqlOperator.InList,
                "NotInList" => SqlOperator.NotInList,
                "Empty" => SqlOperator.Empty,
                "NotEmpty" => SqlOperator.NotEmpty,
                "True" => SqlOperator.True,
                "False" => SqlOperator.False,
                _ => throw new Exception("Operator not defined")
            };
        }

        /// <summary>
        /// Label for an enum operator, used by ApplyTemplate; an undefined value throws.
        /// </summary>
        private static string GetValueFromEnumOperatorName(SqlOperator name)
        {
            return name switch
            {
                SqlOperator.Like => "Like",
                SqlOperator.NotLike => "Not like",
                SqlOperator.Equal => "Equal",
                SqlOperator.NotEqual => "Not equal",
                SqlOperator.Between => "Between",
                SqlOperator.NotBetween => "Not between",
                SqlOperator.GreaterThan => "Greater than",
                SqlOperator.GreaterThanOrEqualTo => "Greater than or equal to",
                SqlOperator.LessThan => "Less than",
                SqlOperator.LessThanOrEqualTo => "Less than or equal to",
                SqlOperator.InList => "In list",
                SqlOperator.NotInList => "Not in list",
                SqlOperator.Empty => "Empty",
                SqlOperator.NotEmpty => "Not empty",
                SqlOperator.True => "True",
                SqlOperator.False => "False",
                _ => throw new Exception("Operator not defined")
            };
        }

        /// <summary>
        /// Label for an operator key; unlike the enum overload, an unknown name is returned
        /// unchanged rather than throwing.
        /// </summary>
        private static string GetValueFromEnumOperatorName(string name)
        {
            return name switch
            {
                "Like" => "Like",
                "NotLike" => "Not like",
                "Equal" => "Equal",
                "NotEqual" => "Not equal",
                "Between" => "Between",
                "NotBetween" => "Not between",
                "GreaterThan" => "Greater than",
                "GreaterThanOrEqualTo" => "Greater than or equal to",
                "LessThan" => "Less than",
                "LessThanOrEqualTo" => "Less than or equal to",
                "InList" => "In list",
                "NotInList" => "Not in list",
                "Empty" => "Empty",
                "NotEmpty" => "Not empty",
                "True" => "True",
                "False" => "False",
                _ => name
            };
        }

        /// <summary>
        /// Any failure yields null, which GetFilters skips: a DBNull cell fails the string cast, an
        /// unknown master file fails on the null lookup, a missing field fails in First, and an
        /// unknown operator throws in GetOperatorByName.
        /// </summary>
        private static Filter GetFilterFromDataRow(DataRow row)
        {
            try
            {
                var filter = new Filter
                {
                    MasterFileName = GetUiMasterFileByMasterFileName((string)row[ColumnMasterFileName]).MasterFileName,
                    FieldName = GetUiMasterFileByMasterFileName((string)row[ColumnMasterFileName]).Fields.First(f => f.FieldName == (string)row[ColumnField]).FieldName,
                    Operator = GetOperatorByName((string)row[ColumnOperator]),
                    Value = GetValueFromDataRow(row)
                };

                return filter;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the first match in lookup order, or null when no master file has that name; some
        /// callers check for null and others do not.
        /// </summary>
        private static IUiMasterFileBase GetUiMasterFileByMasterFileName(string masterFileName)
        {
            IUiMasterFileBase masterFile = null;

            if (CurrentUiMasterFile.MasterFileName == masterFileName)
            {
                masterFile = CurrentUiMasterFile;
            }
            else if (CurrentUiMasterFile.RelatedMasterFiles.Any(r => r.MasterFileName == masterFileName))
            {
                masterFile = CurrentUiMasterFile.RelatedMasterFiles.First(r => r.MasterFileName == masterFileName);
            }
            else if (CurrentUiMasterFile.FlexiGroups.Any(r => r.MasterFileName == masterFileName))
            {
                masterFile = CurrentUiMasterFile.FlexiGroups.First(r => r.MasterFileName == masterFileName);
            }

            return masterFile;
        }

        /// <summary>
        /// For the field "RelAttr", a value that is a key of the attribute definitions is replaced
        /// by the id from AttributeHelper. Every other value is returned as typed.
        /// </summary>
        private static string GetValueFromDataRow(DataRow row)
        {
            var fieldName = GetUiMasterFileByMasterFileName((string)row[ColumnMasterFileName])
                .Fields.First(f => f.FieldName == (string)row[ColumnField])
                .FieldName;
            var value = (string)row[ColumnValue];

            if (fieldName == "RelAttr" && CalvarenContext.AttributeDefinitions.ContainsKey(value))
                return AttributeHelper.GetAttributeId((string)row[ColumnValue]);

            return value;
        }

        /// <summary>
        /// Appends rows without clearing the table first, so callers wanting only the template's
        /// filters should call Clean beforehand. An unknown master file or field throws partway
        /// through, leaving the rows added so far in place.
        /// </summary>
        public static void ApplyTemplate(IForm form, IEnumerable<Filter> filters)
        {
            foreach (var filter in filters)
            {
                var newRow = AddRow(form);
                var masterFile = GetUiMasterFileByMasterFileName(filter.MasterFileName);
                var field = masterFile.Fields.First(f => f.FieldName == filter.FieldName);

                newRow[ColumnMasterFileName] = filter.MasterFileName;
                // The description columns are filled here as well, since the grid shows labels
                // rather than keys.
                newRow["masterfile_descr"] = masterFile.DisplayName;
                newRow[ColumnField] = filter.FieldName;
                newRow["field_descr"] = field.DisplayName;
                // Stores the enum value itself, while SetList keys are member names; how it lands
                // depends on the column's data type.
                newRow[ColumnOperator] = filter.Operator;
                newRow["operator_descr"] = GetValueFromEnumOperatorName(filter.Operator);
                // A null value becomes an empty string so the cell is never DBNull.
                newRow[ColumnValue] = string.IsNullOrEmpty(filter.Value) ? "" : filter.Value;
                // Same four valueless operators that GetFilters and SetFilterColumnValue recognise
                // through the "1" flag.
                newRow[ColumnReadOnly] = filter.Operator.Equals(SqlOperator.True) ||
                                           filter.Operator.Equals(SqlOperator.False) ||
                                           filter.Operator.Equals(SqlOperator.Empty) ||
                                           filter.Operator.Equals(SqlOperator.NotEmpty)
                                               ? "1"
                                               : "0";
            }
        }

        /// <summary>
        /// Appends to the caller's list instead of throwing. Numbers are parsed with the current
        /// culture, dates with the configured format in the invariant culture, and other types such
        /// as String or Boolean, or a null type, pass unchecked.
        /// </summary>
        private static void ValidateFilterValue(Type type, string valueToTest, string fieldDisplayName, ref List<string> validationErrors)
        {
            if ((type == typeof(float) && !float.TryParse(valueToTest, out _))
                || (type == typeof(double) && !double.TryParse(valueToTest, out _))
                || (type == typeof(int) && !int.TryParse(valueToTest, out _))
                || (type == typeof(long) && !long.TryParse(valueToTest, out _)))
            {
                validationErrors.Add("Invalid filter value " + valueToTest + " for field " + fieldDisplayName);
            }

            if (type == typeof(DateTime))
            {
                if (!DateTime.TryParseExact(valueToTest, CommonHelper.GetConfigurationDateFormat(), CultureInfo.InvariantCulture, DateTimeStyles.None, out _))
                {
                    // The message names the expected date format taken from the settings.
                    validationErrors.Add("Invalid filter value " + valueToTest + " for field " + fieldDisplayName + ". Date must be " + ((DateFormat)SettingsManager.GetSettings().DateFormat).DescriptionAttr());
                }
            }
        }

        #endregion
    }
}
