/*
 * Holds one master file record together with its related master files and flexi groups, and checks
 * that record against the definitions in AttributeRegistry. Most validation methods wrap their
 * check in try/catch. A failed check throws a specific exception, which is caught at once; the
 * method then sets HasError and passes the exception to ErrorLogger, so failures build up on the
 * object instead of reaching the caller. MasterfileHasError then reports an error found on the
 * record itself, on any related master file or on any flexi group.
 * ValidateMandatoryRelationsAreSet passes its relation entries on to ValidateRelationDates, which
 * compares the latest relation DateTo against this record's own DateTo.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using CALVAREN.Common.Context.Structure;
using CALVAREN.Common.Helpers;
using CALVAREN.Common.Interface.Structures;
using CALVAREN.Common.Parser;
using CALVAREN.Internal.Implementation.Base;
using CALVAREN.Common.Exceptions.Types;
// ReSharper disable PossibleMultipleEnumeration

#endregion

namespace CALVAREN.Internal.Implementation
{
    /// <summary>
    /// Represents a master file.
    /// </summary>
    internal sealed class MasterFile : MasterFileBase, IMasterFile
    {
        /// <summary>The ending of the name of a master file's own relations file (e.g. Account_Relation).</summary>
        internal const string RelatedMasterFileNamePostfix = "_Relation";

        public List<IRelatedMasterFile> RelatedMasterFiles { get; set; } = new List<IRelatedMasterFile>();
        public List<IFlexiGroup> FlexiGroups { get; set; } = new List<IFlexiGroup>();
        public IEnumerable<Version> CompatibleVersions { get; set; } = new List<Version>();

        /// <summary>
        /// First throws when no field passes IsRelatedIdOrMainIdField. Inside the validation
        /// methods, that exception is caught and logged like a validation failure.
        /// </summary>
        protected internal override string Id => (string) Fields.First(x => x.IsRelatedIdOrMainIdField()).Value.ToString();

        /// <summary>
        /// Stores the relation table's key column names.
        /// </summary>
        public IEnumerable<string> RelationKeyColumns { get; set; }

        /// <summary>
        /// Name of the table of the relations of the records in the master file with other master files.
        /// </summary>
        public string RelationTableName { get; set; }

        /// <summary>
        /// Is this master file a combined one?
        /// </summary>
        public override bool CombinedMasterFile { get; set; }

        /// <summary>
        /// Stores the prefix of a combined master file.
        /// </summary>
        public override string Prefix { get; set; }

        /// <summary>
        /// Attribute the master file belongs to.
        /// </summary>
        public override string Attribute { get; set; }

        /// <summary>
        /// Operation the master file is used by.
        /// </summary>
        public override OperationType? Operation { get; set; }

        /// <summary>
        /// Does the master file have address fields with the same FID/CID attributes?
        /// </summary>
        public bool ContainAddress { get; set; }

        /// <summary>
        /// Are the document archive fields available in this master file?
        /// </summary>
        public bool ContainDocArchive { get; set; }

        /// <summary>
        /// Does the master file contain flexifields enabled?
        /// </summary>
        public bool ContainFlexiGroups { get; set; }


        /// <summary>
        /// Used field for filling the Description field in the Matterdata table
        /// </summary>
        public string DescriptionField { get; set; } = null;

        /// <summary>
        /// Description field of the master file
        /// </summary>
        public string Description => GetFieldValue(DescriptionField);

        protected internal override bool MasterfileHasError()
        {
            // One error anywhere in the tree is enough to mark the whole master file as failed.
            return base.MasterfileHasError() || RelatedMasterFiles.Any(m => m.HasError) || FlexiGroups.Any(f => f.HasError);
        }

        /// <summary>
        /// Copies only definition-level settings. RelatedMasterFiles and FlexiGroups start as new
        /// empty lists from their initializers, and Operation is left unset. RelationKeyColumns and
        /// CompatibleVersions are assigned by reference, so the clone shares those collection
        /// instances with the original.
        /// </summary>
        public override IMasterFileBase ShallowClone() => new MasterFile
        {
            Attribute = Attribute,
            MasterFileName = MasterFileName,
            DisplayName = DisplayName,
            DescriptionField = DescriptionField,
            KeyColumns = KeyColumns,
            TableName = TableName,
            SelectQuery = SelectQuery,
            ContainAddress = ContainAddress,
            ContainDocArchive = ContainDocArchive,
            ContainFlexiGroups = ContainFlexiGroups,
            RelationTableName = RelationTableName,
            RelationKeyColumns = RelationKeyColumns,
            CompatibleVersions = CompatibleVersions,
            CombinedMasterFile = CombinedMasterFile,
            Prefix = Prefix
        };

        /// <summary>
        /// The definition supplies the expected related master files, and they are matched against
        /// the ones actually present by MasterFileName. For example, if the definition marks
        /// Address and Contact as mandatory and only Address is present, the exception lists the
        /// display name of Contact.
        /// </summary>
        public void ValidateMandatoryRelatedMasterFilesExist(IMasterFile definition)
        {
            try
            {
                // Names that contain a dot are relation entries. They are left to
                // ValidateMandatoryRelationsAreSet, which selects exactly those names.
                var relationsDeclared = definition.RelatedMasterFiles.Where(r => r.Mandatory && !r.MasterFileName.Contains(".")).ToList();

                // Except works as a set difference, so a mandatory name declared twice is reported
                // once.
                var mandatoryRelationsNotSet =
                    relationsDeclared.Select(r => r.MasterFileName).Except(RelatedMasterFiles.Select(r => r.MasterFileName)).ToList();

                if (mandatoryRelationsNotSet.Any())
                    throw new MasterFileValidationException(Id,
                        relationsDeclared.Where(r => mandatoryRelationsNotSet.Contains(r.MasterFileName))
                            .Select(r => r.DisplayName));
            }
            catch (Exception ex)
            {
                // The exception is not rethrown; callers learn of the failure only through
                // HasError.
                HasError = true;
                ErrorLogger.LogException(ex);
            }
        }

        public void ValidateGeneralAddressIsSet()
        {
            try
            {
                // The rule applies only once a ProjectAddress entry exists, so a record with no
                // project address passes.
                if (RelatedMasterFiles.Any(r => r.MasterFileName == MasterfileNames.ProjectAddress))
                {
                    // At least one ProjectAddress entry must have SecAddType exactly equal to
                    // "General" (an ordinal, case-sensitive match). For example, two entries of
                    // types Delivery and Invoice fail.
                    if (
                        !RelatedMasterFiles.Any(
                            r => r.MasterFileName == MasterfileNames.ProjectAddress && r.GetFieldValue("SecAddType") == "General"))
                    {
                        throw new MandatoryGeneralAddressException(Id);
                    }
                }
            }
            catch (Exception ex)
            {
                HasError = true;
                ErrorLogger.LogException(ex);
            }
        }

        public void ValidateMandatoryRelationsAreSet()
        {
            try
            {
                // Records whose RelationTableName is empty skip both the presence check and the
                // date check.
                if (MasterFileAcceptRelations())
                {
                    // The indexer throws when Attribute is not registered, and that exception is
                    // caught and logged below.
                    var mandatoryRelationAttributes =
                        AttributeRegistry.GetAttributes()[Attribute].Relations.Where(x => x.Mandatory).Select(x => x.Attribute).ToList();

                    var relationsDeclared = RelatedMasterFiles.Where(x => x.MasterFileName.Contains(".")).ToList();

                    if (MasterFileName != MasterfileNames.Lookups)
                    {
                        //Check if the mandatory relationships are set
                        if (mandatoryRelationAttributes.Except(relationsDeclared.Select(r => r.GetFieldValue("Attribute") ?? string.Empty)).Any())
                        {
                            throw new MasterFileValidationException(Id,
                                mandatoryRelationAttributes.Except(
                                    relationsDeclared.Select(r => r.GetFieldValue("Attribute") ?? string.Empty)));
                        }
                    }

                    // Dates are checked even for Lookups, which skip only the presence check
                    // above.
                    ValidateRelationDates(relationsDeclared, mandatoryRelationAttributes);
                }
            }
            catch (Exception ex)
            {
                HasError = true;
                ErrorLogger.LogException(ex);
            }
        }

        /// <summary>
        /// Checks if this master file is able to accept relations.
        /// </summary>
        public bool MasterFileAcceptRelations() => !string.IsNullOrEmpty(RelationTableName);

        /// <summary>
        /// <para>
        /// Validates the relationship of matters, when the value of matter is not empty.
        /// </para>
        /// <para>
        /// MatterId should not be empty.
        /// </para>
        /// </summary>
        public void ValidateDirectMandatoryRelation()
        {
            // Only Matter records are checked; every other master file returns before the registry
            // is read.
            if (MasterFileName != MasterfileNames.Matter)
            {
                return;
            }

            try
            {
                var relationAttribute = AttributeRegistry.GetAttributes()[Attribute].DirectRelatedAttribute;

                // When the attribute declares a direct related attribute, the record must contain
                // a MatterID field.
                if (!string.IsNullOrEmpty(relationAttribute))
                {
                    if (!FieldExists("MatterID"))
                    {
                        throw new DirectMandatoryRelationException(Id, relationAttribute);
                    }
                }
            }
            catch (Exception ex)
            {
                HasError = true;
                ErrorLogger.LogException(ex);
            }
        }

        public void ValidateMandatoryFlexiFieldsExist()
        {
            // Mandatory fields are gathered from every registered flexi group connected to this
            // Attribute. Each field is then checked on its own, so one missing field does not stop
            // the rest from being logged. This enumeration runs outside any try block.
            foreach (var mandatoryFf in AttributeRegistry.GetFlexiGroups().Where(fg => fg.Value.ConnectedAttributes.Contains(Attribute))
                .SelectMany(fg => fg.Value.Fields.Where(ff => ff.Mandatory)).ToList())
            {
                ValidateMandatoryFlexiField(mandatoryFf);
            }
        }

        private void ValidateMandatoryFlexiField(FlexiFieldContextDefinition mandatoryFf)
        {
            try
            {
                var ffValueExists = true;
                // The group name used in the message is the display name of the first flexi group
                // present, not necessarily the field's own group. When no groups are present, it
                // falls back to the parent group name below.
                var flexiGroupName = FlexiGroups.FirstOrDefault()?.DisplayName;

                // When no flexi group with the field's parent name is present, ffValueExists stays
                // true and nothing is reported.
                if (FlexiGroups.Any(fg => fg.FlexiGroupName == mandatoryFf.ParentFlexiGroup.Name))
                {
                    FlexiGroups.Where(fg => fg.FlexiGroupName == mandatoryFf.ParentFlexiGroup.Name).ToList().ForEach(fg =>
                    {
                        // The &= means every matching group instance must hold the field with a
                        // non-empty value. For example, with two instances where only one is
                        // filled, the result is false.
                        ffValueExists &= fg.FlexiFields.Any(x => x.FieldName == mandatoryFf.FieldName && !String.IsNullOrEmpty(x.GetStringValue()));
                    });
                }

                if (!ffValueExists)
                {
                    throw new MandatoryFlexiFieldException(
                        Id, mandatoryFf.FieldName, flexiGroupName ?? mandatoryFf.ParentFlexiGroup.Name);
                }
            }
            catch (Exception ex)
            {
                HasError = true;
                ErrorLogger.LogException(ex);
            }
        }

        private void ValidateRelationDates(IEnumerable<IRelatedMasterFile> relationsDeclared, ICollection<string> mandatoryRelationAttributes)
        {
            // Checking relation dates, if DateFrom and DateTo fields exists
            var relationsWithDateTo = relationsDeclared.Where(r => r.FieldExists("DateTo")
                                                                   && mandatoryRelationAttributes.Contains(
                                                                       r.GetFieldValue("Attribute"))).ToArray();

            // Relations whose own DateTo field carries an error are skipped as a starting point.
            // They still take part in the maximum computed below.
            foreach (var relation in
                relationsWithDateTo.Where(
                    r => r.Fields.Single(f => f.FieldName == "DateTo").HasError == false))
            {
                // Single throws if a relation holds no DateTo field or more than one.
                var maxDateTo = (DateTime) relation.Fields.Single(x => x.FieldName == "DateTo").Value;

                maxDateTo = GetMaximumDateToValueOfAllRelations(relationsWithDateTo, relation, maxDateTo);

                CheckRelationDateToMaximumValues(maxDateTo, relation);
            }
        }

        private static DateTime GetMaximumDateToValueOfAllRelations(IRelatedMasterFile[] relationsWithDateTo,
            IRelatedMasterFile relation, DateTime maxDateTo)
        {
            // Relations are grouped by their Attribute property. When several share it, the latest
            // DateTo in that group replaces the relation's own value, so the group is judged by
            // its furthest end date.
            if (relationsWithDateTo.Count(r => r.Attribute == relation.Attribute) > 1)
            {
                // OrderByDescending compares the boxed field values, which requires them to be
                // comparable to each other.
                maxDateTo = (DateTime) relationsWithDateTo.Where(r => r.Attribute == relation.Attribute)
                    .OrderByDescending(r => r.Fields.Single(x => x.FieldName == "DateTo").Value)
                    .First()
                    .Fields.Single(x => x.FieldName == "DateTo")
                    .Value;
            }

            return maxDateTo;
        }

        private void CheckRelationDateToMaximumValues(DateTime maxDateTo, IRelatedMasterFile relation)
        {
            // MinDate is used when this record has no DateTo, which in practice lets the
            // comparison pass.
            var matterDateTo = MasterFileRules.MinDate;

            if (FieldExists("DateTo"))
            {
                // An invalid DateTo on this record has already been reported elsewhere, so the
                // comparison is skipped.
                if (Fields.Single(f => f.FieldName == "DateTo").HasError)
                {
                    return;
                }

                matterDateTo = (DateTime) Fields.Single(f => f.FieldName == "DateTo").Value;
            }

            // The relation group must not end before this record does; if the latest relation
            // DateTo is earlier than the record's DateTo, the relation's display name is reported.
            if (maxDateTo < matterDateTo)
            {
                throw new MasterFileValidationException(Id, relation.DisplayName, matterDateTo);
            }
        }
    }
}
