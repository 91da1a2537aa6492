/*
 * Holds the flexi fields of one group that belongs to an owning master file, and builds the
 * group's table name, select query, key columns and display name from that owner and the group
 * name. Operation, Prefix and CombinedMasterFile are read from the owner, and their setters throw.
 * HasError combines the group's own flag with the errors of its fields. The two validation methods
 * check for sibling groups with repeated key values and for owner/related field values that do not
 * match the attribute registry; business errors from either are shown as warnings instead of being
 * thrown. OwnerMasterFile and FlexiGroupName must be set before SelectQuery, Id or either
 * validation is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALVAREN.Common.Context.Structure;
using CALVAREN.Common.Exceptions;
using CALVAREN.Common.Exceptions.Types;
using CALVAREN.Common.Helpers;
using CALVAREN.Common.Interface.Structures;
using CALVAREN.Common.Types;

namespace CALVAREN.Internal.Implementation.FlexiField
{
    internal sealed class FlexiGroup : IFlexiGroup
    {
        /// <summary>
        /// Cached query text; a null or empty value makes SelectQuery build it again on the next
        /// read.
        /// </summary>
        private string        _selectQuery;
        /// <summary>
        /// Stays null until KeyColumns is first read or set; setting it back to null brings the
        /// default columns back on the next read.
        /// </summary>
        private IEnumerable<string> _keyColumns;
        /// <summary>
        /// The group's own error flag; HasError also looks at each field's error.
        /// </summary>
        private bool          _hasError;

        public         List<IFlexiField> FlexiFields { get; set; } = new List<IFlexiField>();

        public bool AllowDuplicates
        {
            get
            {
                // The registry definition is looked up by FlexiGroupName, so the name has to be
                // set and match a registered group.
                var flexiGroupDefinition = AttributeRegistry.GetFlexiGroupDefinition();

                return flexiGroupDefinition[FlexiGroupName].IsTable;
            }
        }

        public OperationType? Operation
        {
            get
            {
                return OwnerMasterFile?.Operation;
            }
            set
            {
                throw new Exception("Operation cannot be set for FlexiGroup.");
            }
        }

        public string Prefix
        {
            get
            {
                return OwnerMasterFile?.Prefix;
            }
            set
            {
                throw new Exception("Prefix cannot be set for FlexiGroup.");
            }
        }

        public IEnumerable<string> KeyColumns
        {
            get
            {
                // Worked out once and then cached: a CardHolders or PersonalCards owner gives two
                // key columns, any other owner or no owner gives only OwnerTableOwnerId.
                if (_keyColumns == null)
                {
                    if (OwnerMasterFile != null)
                    {
                        if (OwnerMasterFile.MasterFileName == MasterFileNames.CardHolders ||
                            OwnerMasterFile.MasterFileName == MasterFileNames.PersonalCards)
                        {
                            _keyColumns = new[] { ColumnNames.OwnerTableOwnerId, ColumnNames.IdOwnerTableIdValue };
                        }
                        else
                        {
                            _keyColumns = new[] { ColumnNames.OwnerTableOwnerId };
                        }
                    }
                    else
                    {
                        _keyColumns = new[] { ColumnNames.OwnerTableOwnerId };
                    }
                }

                return _keyColumns;
            }
            set
            {
                _keyColumns = value;
            }
        }

        public bool HasError
        {
            get
            {
                // A stored true flag wins; otherwise the result is true if any field has an error,
                // and false when FlexiFields is empty, so setting false does not clear field
                // errors.
                if (!_hasError)
                {
                    return FlexiFields.Any(ff => ff.HasError);
                }

                return true;
            }
            set
            {
                _hasError = value;
            }
        }

        public string TableName
        {
            get
            {
                // The group name is lower-cased and appended to the fixed flexi table prefix.
                return TableNames.FlexiTableNamePrefix + FlexiGroupName.ToLower();
            }
        }

        public string SelectQuery
        {
            get
            {
                // Built only once. It reads OwnerMasterFile.Attribute, so it throws if no owner is
                // set, and it keeps only rows for this owner's attribute id whose delete reference
                // is null.
                if (string.IsNullOrEmpty(_selectQuery))
                {
                    _selectQuery = "SELECT * FROM " + TableName + " " + AppSettings.GetInstance().GetCustomSqlJoinStatement() + " WHERE " + ColumnNames.OwnerTablesOwner + " = " + AttributeHelper.GetAttributeId(OwnerMasterFile.Attribute) + " AND " + ColumnNames.DeleteReference + " IS NULL";
                }

                return _selectQuery;
            }
            set
            {
                _selectQuery = value;
            }
        }

        public string GetFlexiFieldValue(string fieldName)
        {
            // Uses the first field with a matching name; when none matches, null is passed to the
            // formatter.
            return FieldValueFormatter.FormatFieldValue(FlexiFields.FirstOrDefault(x => x.FieldName == fieldName));
        }

        public IMasterFile OwnerMasterFile
        {
            get;
            set;
        }

        public string Id
        {
            get
            {
                // Throws NullReferenceException when no owner is set.
                return OwnerMasterFile.Id;
            }
        }

        public IFlexiGroup ShallowClone()
        {
            // Copies only the name and the cached query; the clone starts with no fields, no
            // owner, no error flag and default key columns.
            return new FlexiGroup()
            {
                FlexiGroupName = FlexiGroupName,
                _selectQuery = _selectQuery
            };
        }

        public bool CombinedMasterFile
        {
            get
            {
                // Without an owner the group counts as not combined.
                return OwnerMasterFile?.CombinedMasterFile ?? false;
            }

            set
            {
                throw new Exception("CombinedMasterFile cannot be set for FlexiGroup.");
            }
        }

        public string FlexiGroupName
        {
            get;
            set;
        }

        public string DisplayName
        {
            get
            {
                // For example, Prefix "P" and name "G" give "P.G". Duplicate checks compare this
                // value, so groups are matched per prefix only for combined master files.
                if (CombinedMasterFile)
                {
                    return Prefix + '.' + FlexiGroupName;
                }

                return FlexiGroupName;
            }
        }

        public void ValidateRelatedMasterFileNotRepeated()
        {
            try
            {
                if (OwnerMasterFile != null)
                {
                    // Skipped unless at least one key field has no error, since only such fields
                    // take part in the comparison.
                    if (FlexiFields.Any(f => f.KeyField && !f.HasError))
                    {
                        var listOfFlexiGroupKeyValues = GetAllFlexiGroupKeyFieldValues();

                        var currentFlexiGroupKeyValues = GetCurrentFlexiGroupKeyFieldValues();

                        // SequenceEqual depends on order, so values are compared in field order.
                        // The count must be above one because this group, when it is listed in its
                        // owner's FlexiGroups, matches itself; two groups that both hold ["1","A"]
                        // give a count of two.
                        if (listOfFlexiGroupKeyValues.Count(x => x.SequenceEqual(currentFlexiGroupKeyValues)) > 1)
                        {
                            var keyFields = FlexiFields.Where(x => x.KeyField).ToArray();

                            throw new ArgumentListException(Id, DisplayName, keyFields.Select(f => f.DisplayName), keyFields.Select(f => f.GetStringValue()));
                        }
                    }
                }

            }
            catch (ArgumentListException de)
            {
                // Only this exception is turned into a warning; any other exception propagates to
                // the caller.
                ErrorLogger.DisplayWarning(de);
            }
        }

        public void ValidateParentChildRelations()
        {
            // Application settings can turn off this whole check.
            if (AppSettings.GetInstance().DisableParentChildValidation())
            {
                return;
            }

            try
            {
                var flexiGroupDefinition = AttributeRegistry.GetFlexiGroupDefinition();

                // Only fields with one of the four owner-selected or parent-child validation types
                // are checked.
                foreach (var ffDefinition in 
                    flexiGroupDefinition[FlexiGroupName].Fields
                    .Where(fdef => fdef.Type == MasterFileValidationTypes.ValidationOwnerSelected || fdef.Type == MasterFileValidationTypes.ValidationParentChild
                    || fdef.Type == MasterFileValidationTypes.ValidationMasterFileOwnerSelected || fdef.Type == MasterFileValidationTypes.ValidationMasterFileParentChild)
                    .ToList())
                {
                    CALVAREN.Common.Context.Structure.AttributeValueStructure ownerAvaluStructure;
                    var ownerFlexiField = FlexiFields.FirstOrDefault(ff => ff.FieldName == ffDefinition.Owner);

                    var relatedFlexiField = FlexiFields.FirstOrDefault(ff => ff.FieldName == ffDefinition.FieldName);
                    
                    // A related field that is missing or empty is not checked against its owner.
                    if (!string.IsNullOrEmpty(relatedFlexiField?.GetStringValue()))
                    {
                        if (!string.IsNullOrEmpty(relatedFlexiField.GetStringValue()))
                        {
                            // A filled related field with an empty owner is an error. The catch
                            // below then returns, so no further definitions are checked after the
                            // first failure.
                            if (string.IsNullOrEmpty(ownerFlexiField?.GetStringValue()))
                            {
                                throw new EmptyOwnerFlexiFieldRelationException(Id, DisplayName, relatedFlexiField.DisplayName, ffDefinition.Owner);
                            }
                        }

                        // Single throws unless exactly one definition has the owner field's name.
                        var ownerDefinition = flexiGroupDefinition[FlexiGroupName].Fields.Single(ff => ff.FieldName == ownerFlexiField?.FieldName);

                        ownerAvaluStructure = AttributeHelper.GetAttributeValueById(ownerDefinition.Attribute, ownerFlexiField?.Value);

                        if (ownerAvaluStructure != null)
                        {
                            // Owner-selected types require the related value to appear among the
                            // owner value's relations to the related attribute. If there are no
                            // such relations, All is true and the value is rejected.
                            if (ffDefinition.Type == MasterFileValidationTypes.ValidationOwnerSelected ||
                                ffDefinition.Type == MasterFileValidationTypes.ValidationMasterFileOwnerSelected)
                            {
                                if (ownerAvaluStructure.Relations.Where(r => r.RelatedAttribute == ffDefinition.Attribute).All(r => r.Value != relatedFlexiField.Value))
                                {
                                    throw new InvalidValueException(Id, DisplayName, relatedFlexiField.DisplayName, relatedFlexiField.Value);
                                }
                            }
                            else
                            {
                                // Parent-child types require the related value to be the code of
                                // some status-independent value of the related attribute that has
                                // a relation to the owner's attribute and value; with no such
                                // values the check also fails.
                                if (AttributeHelper.GetStatusIndependentAttributeValues(ffDefinition.Attribute)
                                    .Where(
                                    a =>
                                        a.Relations.Any(
                                            r =>
                                                r.RelatedAttribute == ownerDefinition.Attribute &&
                                                r.Value == ownerFlexiField?.Value))
                                    .All(a => a.Code != relatedFlexiField.Value))
                                {
                                    throw new InvalidValueException(Id, DisplayName, relatedFlexiField.DisplayName, relatedFlexiField.Value);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Business errors become warnings and end the validation. Anything else is
                // rethrown with throw, which keeps its stack trace.
                if (exception is BusinessException)
                {
                    ErrorLogger.DisplayWarning(exception);
                    return;
                }

                throw;
            }
        }

        private IEnumerable<string> GetCurrentFlexiGroupKeyFieldValues()
        {
            // Collects the string form of each valid key field's value, in FlexiFields order, to
            // match the lists built below.
            var list = (from f in FlexiFields
                        where f.KeyField && !f.HasError
                        select (string)f.Value.ToString()).ToList<string>();

            return list;
        }


        private IEnumerable<List<string>> GetAllFlexiGroupKeyFieldValues()
        {
            // Builds one key-value list for each owner group that has the same display name, using
            // the same filter and order as the current group's list.
            var list = (from flexiGroups in OwnerMasterFile.FlexiGroups
                        where flexiGroups.DisplayName == DisplayName
                        select (from f in flexiGroups.FlexiFields
                                where f.KeyField && !f.HasError
                                select (string)f.Value.ToString()).ToList<string>()).ToList();
            return list;

        }
    }
}
