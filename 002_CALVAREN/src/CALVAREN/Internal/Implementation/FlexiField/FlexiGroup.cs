/*
 * Holds one group of flexi field values belonging to an owning master file, and answers key, value
 * and error questions about that group. Field values are looked up by name in the FlexiFields
 * list, and key fields from that list are compared against sibling groups on the same owner to
 * detect repeated relations. Parent–child rules come from the group's definition in
 * CalvarenContext.FlexiFields, keyed by FlexiGroupName, so that name must be set before
 * validating. Both validation methods log their failures to the report instead of throwing.
 * KeyColumns and SelectQuery are built on first read and cached in private fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Agresso.Types;
using CALVAREN.Common;
using CALVAREN.Common.Context;
using CALVAREN.Common.Context.Structure;
using CALVAREN.Common.Exceptions.Base;
using CALVAREN.Common.Exceptions.Types;
using CALVAREN.Common.Helpers;
using CALVAREN.Common.Log;
using CALVAREN.Definition.Structures;

namespace CALVAREN.Internal.Implementation.FlexiField
{
    internal sealed class FlexiGroup : IFlexiGroup
    {
        /// <summary>
        /// Cached query text; null or empty means it is rebuilt on the next SelectQuery read.
        /// </summary>
        private string _selectQuery = null;
        private IEnumerable<string> _keyColumns = null;
        private bool _hasError = false;

        public FlexiGroup()
        {
        }
        /// <summary>
        /// Read from the group's context definition, so FlexiGroupName must name an entry in
        /// CalvarenContext.FlexiFields or the lookup fails.
        /// </summary>
        public bool AllowDuplicates => CalvarenContext.FlexiFields[FlexiGroupName].IsTable;
        public Operation? Operation
        {
            get => OwnerMasterFile?.Operation;

            set { throw new Exception("Can't set the operation here"); }
        }
        public IEnumerable<string> KeyColumns
        {
            get
            {
                // Computed once and cached: if OwnerMasterFile is still null on the first read,
                // the single "dim_value" column is stored and kept even after an owner is
                // assigned.
                if (_keyColumns == null)
                {
                    // Owners named "Attribute" or "Account" are keyed by value plus period start,
                    // so the same dim_value can appear once per period.
                    if (this.OwnerMasterFile != null
                        && (this.OwnerMasterFile.MasterFileName == "Attribute" || this.OwnerMasterFile.MasterFileName == "Account"))
                    {
                        _keyColumns = new string[] { "dim_value", "period_from" };
                        return _keyColumns;
                    }

                    _keyColumns = new string[] { "dim_value" };
                }

                return _keyColumns;
            }
            set => _keyColumns = value;
        }

        public bool HasError
        {
            get
            {
                // True if the group itself was flagged or if any contained field reports an error,
                // so clearing the flag alone does not clear field errors.
                if (_hasError)
                    return true;

                return this.FlexiFields.Any(ff => ff.HasError);
            }
            set => _hasError = value;
        }

        public string TableName { get; set; }

        public string SelectQuery
        {
            get
            {
                if (string.IsNullOrEmpty(_selectQuery))
                {
                    // Client and attribute id pass through EscapeSqlValue, which doubles single
                    // quotes, e.g. a'b becomes a''b inside the literal; TableName and
                    // OwnerMasterFile.Attribute must be set before the first read.
                    _selectQuery = $"SELECT * FROM {TableName} WHERE client = '{EscapeSqlValue(Agresso.Foundation.AppContext.Session.Client)}' " +
                            $"AND attribute_id ='{EscapeSqlValue(AttributeHelper.GetAttributeId(OwnerMasterFile.Attribute))}' ";
                }

                return _selectQuery;
            }
            set => _selectQuery = value;
        }

        public string GetFlexiFieldValue(string fieldName)
        {
            // A missing field name passes null to the helper, so the result for unknown names
            // depends on how InternalHelper handles null.
            return Helper.InternalHelper.GetFieldValue(this.FlexiFields.FirstOrDefault(x => x.FieldName == fieldName));
        }

        public IMasterFile OwnerMasterFile { get; set; }

        /// <summary>
        /// Requires OwnerMasterFile; reading Id on an unowned group throws.
        /// </summary>
        public string Id => OwnerMasterFile.Id;

        public IFlexiGroup ShallowClone()
        {
            // The clone gets only the name and cached query; its FlexiFields list starts empty and
            // OwnerMasterFile stays null, so KeyColumns and Id must be set up separately.
            var clone = new FlexiGroup()
            {
                FlexiGroupName = this.FlexiGroupName
            };

            clone._selectQuery = _selectQuery;

            return clone;
        }

        public string FlexiGroupName { get; set; }

        public string DisplayName => FlexiGroupName;

        public List<IFlexiField> FlexiFields { get; set; } = new List<IFlexiField>();

        public T GetFieldValue<T>(string fieldName)
        {
            if (FieldExists(fieldName))
            {
                return this.FlexiFields.First(x => x.FieldName == fieldName).GetValue<T>();
            }

            // Missing date bounds default to the widest range, so a group without DateFrom/DateTo
            // is treated as open-ended rather than getting default(T).
            if (fieldName == "DateFrom") return (T)(object)TDate.Min;
            if (fieldName == "DateTo") return (T)(object)TDate.Max;

            return default(T);
        }

        public bool FieldExists(string fieldName)
        {
            return this.FlexiFields.FirstOrDefault(x => x.FieldName == fieldName) != null;
        }

        public void ValidateRelatedMasterFileNotRepeated()
        {
            try
            {
                if (this.OwnerMasterFile == null)
                    return;

                // Only error-free key fields count; if every key field has an error, the repeat
                // check is skipped.
                var flexiFieldsHasKeyFields = this.FlexiFields.Any(f => f.KeyField && !f.HasError);

                if (flexiFieldsHasKeyFields)
                {
                    var currentKeyFieldValues = GetCurrentFlexiGroupKeyFieldValues();

                    // The sibling list includes this group itself, so a count of 1 is the normal
                    // case and only 2 or more means another group with the same display name has
                    // identical key values in the same order.
                    if (GetAllFlexiGroupKeyFieldValues().Count(x => x.SequenceEqual(currentKeyFieldValues)) > 1)
                    {
                        var keyOwnerFlexiFields = FlexiFields.Where(x => x.KeyField).ToArray();

                        throw new RepeatedRelationException(
                            Id,
                            DisplayName,
                            keyOwnerFlexiFields.Select(f => f.DisplayName),
                            keyOwnerFlexiFields.Select(f => f.GetStringValue()));
                    }
                }
            }
            catch (RepeatedRelationException e)
            {
                // The repeat is reported but not rethrown, so callers continue processing.
                Logger.Instance.LogToReport(e);
            }
        }

        public void ValidateParentChildRelations()
        {
            // Setting SkipAttributeValidation disables all parent–child checks.
            if (SettingsManager.GetSettings().SkipAttributeValidation)
                return;

            try
            {
                // Only relation-type definitions (R, T, H, G) are checked; each links an owner
                // field (Owner) to a dependent field (FieldName).
                var @fields = CalvarenContext.FlexiFields[FlexiGroupName].Fields
                                        .Where(fdef => fdef.Type == "R"
                                                    || fdef.Type == "T"
                                                    || fdef.Type == "H"
                                                    || fdef.Type == "G")
                                        .ToList();

                foreach (var ffDefinition in fields)
                {
                    var currentFlexiField = FlexiFields.FirstOrDefault(ff => ff.FieldName == ffDefinition.Owner);
                    var relatedFlexiField = FlexiFields.FirstOrDefault(ff => ff.FieldName == ffDefinition.FieldName);

                    var relatedFlexiFieldValue = relatedFlexiField?.GetStringValue();

                    // A definition whose dependent field is absent or empty is skipped entirely,
                    // including the owner-value lookup below.
                    if (!string.IsNullOrEmpty(relatedFlexiFieldValue))
                    {
                        if (!string.IsNullOrEmpty(relatedFlexiField.GetStringValue()))
                        {
                            // A dependent value with no owner value is an error; because the catch
                            // sits outside the loop, the first exception ends validation of the
                            // remaining definitions.
                            if (string.IsNullOrEmpty(currentFlexiField?.GetStringValue()))
                                throw new EmptyOwnerFlexiFieldRelationException(Id, DisplayName,
                                                                            relatedFlexiField.DisplayName,
                                                                            ffDefinition.Owner);
                        }

                        var ffDefinition2 = CalvarenContext.FlexiFields[FlexiGroupName].Fields
                                                .Single(x => x.FieldName == currentFlexiField?.FieldName);

                        // If the owner value is not found, value is null and no relation check is
                        // made for this definition.
                        AttributeValueStructure value = AttributeHelper.GetStatusIndependentAttributeValue(ffDefinition2.Attribute, currentFlexiField.Value);

                        if (value != null)
                        {
                            if (ffDefinition.Type == "H"
                                || ffDefinition.Type == "G")
                            {
                                // For H and G the allowed values come from the owner value's own
                                // relations; if none match the dependent value, including when
                                // there are no relations at all, All returns true and the value is
                                // reported invalid.
                                var relationValues = value.Relations.Where(r => r.RelatedAttribute == ffDefinition.Attribute);
                                var ok = relationValues.All(r => r.Value != relatedFlexiField.Value);

                                if (ok)
                                    throw new InvalidValueException(Id, DisplayName,
                                                            relatedFlexiField.DisplayName,
                                                            relatedFlexiField.Value);
                            }
                            else
                            {
                                // For R and T the allowed values are fetched by relation from the
                                // owner value; an empty result likewise makes the dependent value
                                // invalid.
                                List<AttributeValueStructure> valueRelated = AttributeHelper.GetAttributeValuesByRelation(ffDefinition.Attribute,
                                                                                                ffDefinition2.Attribute,
                                                                                                currentFlexiField.Value);

                                var areValid = valueRelated.All(a => a.Value != relatedFlexiField.Value);

                                if (areValid)
                                    throw new InvalidValueException(Id, DisplayName,
                                                                    relatedFlexiField.DisplayName,
                                                                    relatedFlexiField.Value);
                            }
                        }
                    }
                }
            }
            catch (CalvarenExceptionBase e)
            {
                Logger.Instance.LogToReport(e);
            }
        }

        private IEnumerable<string> GetCurrentFlexiGroupKeyFieldValues()
        {
            var allKeyFields = this.FlexiFields
                                    .Where(f => f.KeyField && !f.HasError);

            // Order follows FlexiFields, which matters because the caller compares with the
            // order-sensitive SequenceEqual.
            return allKeyFields.Select(f => (string)f.Value.ToString()).ToList();
        }

        private IEnumerable<List<string>> GetAllFlexiGroupKeyFieldValues()
        {
            // Siblings are matched by DisplayName, which equals FlexiGroupName here.
            var flexiGroupsWithSameName = OwnerMasterFile.FlexiGroups
                                        .Where(flexiGroups => flexiGroups.DisplayName == this.DisplayName);

            return flexiGroupsWithSameName.Select(flexiGroups =>
            {
                return flexiGroups.FlexiFields
                                .Where(f => f.KeyField && !f.HasError)
                                .Select(x => (string)x.Value.ToString())
                                .ToList();
            })
            .ToList();
        }

        private static string EscapeSqlValue(object value)
        {
            // A null value yields null instead of an escaped string.
            return value?.ToString().Replace("'", "''");
        }
    }
}
