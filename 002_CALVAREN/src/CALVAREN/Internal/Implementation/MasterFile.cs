/*
 * Holds one imported master file record together with its related master files and flexi groups,
 * and checks that record against the loaded attribute, relation and flexi field definitions. Each
 * public Validate method runs on its own, catches any CalvarenExceptionBase it raises, sets
 * HasError and logs the exception to the report instead of rethrowing it. MasterfileHasError then
 * combines the base checks with the error flags of the related files and flexi groups. SetNewId
 * pushes one identifier down to every child so that they stay linked to the parent.
 */
namespace CALVAREN.Internal.Implementation;

using Common;
using Common.Context;
using Common.Context.Structure;
using Common.Exceptions.Base;
using Common.Exceptions.Types;
using Common.Helpers;
using Common.Log;
using Definition.Structures;

using Base;

using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class MasterFile : MasterFileBase, IMasterFile
{
    /// <summary>
    /// Starts as an empty list, so the Any and ForEach calls below work before any related file is
    /// added; the setter can replace it.
    /// </summary>
    private List<IRelatedMasterFile> _relatedMasterFiles = new();

    public MasterFile() => RelationKeyColumns = null;

    /// <summary>
    /// Uses the first field flagged as main or related id; First throws if no such field exists.
    /// </summary>
    protected internal override string Id => Fields.Where(x => x.IsRelatedIdOrMainIdField()).First().Value.ToString();

    public IEnumerable<string> RelationKeyColumns { get; set; }

    public string RelationTableName { get; set; }

    public override string Attribute { get; set; }

    public override Operation? Operation { get; set; }

    public List<IRelatedMasterFile> RelatedMasterFiles { get => _relatedMasterFiles; set => _relatedMasterFiles = value; }

    public List<IFlexiGroup> FlexiGroups { get; set; } = new();

    public bool ContainAddress { get; set; }

    public bool ContainDocArchive { get; set; }

    public bool ContainFlexiGroups { get; set; }

    public string DescriptionField { get; set; }

    /// <summary>
    /// Looks up the value of the field whose name is stored in DescriptionField.
    /// </summary>
    public string Description => GetFieldValue(DescriptionField);

    /// <summary>
    /// The base result wins: related files and flexi groups are only checked when the base reports
    /// no error.
    /// </summary>
    protected internal override bool MasterfileHasError()
    {
        if (!base.MasterfileHasError())
        {
            return RelatedMasterFiles.Any(m => m.HasError) || FlexiGroups.Any(f => f.HasError);
        }

        return true;
    }

    public void SetNewId(string newId)
    {
        // Writes the same id into the first key field of this record and of each related file, so
        // children keep pointing at the parent.
        Fields.Where(x => x.KeyField).First().SetValue(newId);
        RelatedMasterFiles.ForEach(rm => rm.Fields.Where(x => x.KeyField).First().SetValue(newId));
        // A flexi group without a field of this name is skipped by the null-conditional call
        // rather than failing.
        FlexiGroups.ForEach(fg => fg.FlexiFields.Where(ff => ff.FieldName == "@$$##RelatedId##$$@")?.FirstOrDefault()?.SetValue(newId));
    }

    /// <summary>
    /// Copies only definition-level settings. The clone starts with empty related-file and
    /// flexi-group lists and no Operation, while KeyColumns and RelationKeyColumns refer to the
    /// same sequences as the source.
    /// </summary>
    public override IMasterFileBase ShallowClone()
    {
        var m = new MasterFile();

        m.Attribute = Attribute;
        m.MasterFileName = MasterFileName;
        m.DisplayName = DisplayName;
        m.DescriptionField = DescriptionField;

        m.KeyColumns = KeyColumns;
        m.TableName = TableName;

        m.SelectQuery = SelectQuery;

        m.ContainAddress = ContainAddress;
        m.ContainDocArchive = ContainDocArchive;
        m.ContainFlexiGroups = ContainFlexiGroups;

        m.RelationTableName = RelationTableName;
        m.RelationKeyColumns = RelationKeyColumns;

        return m;
    }

    public void ValidateMandatoryRelatedMasterFilesExist(IMasterFile definition)
    {
        try
        {
            // Names containing "_Relation" are left out here because
            // ValidateMandatoryRelationsAreSet checks those.
            var mandatoryRelations = definition.RelatedMasterFiles.Where(r => r.Mandatory && !r.MasterFileName.Contains("_Relation")).ToList();
            // Set difference by name: if the definition requires Address and Contact but only
            // Address is attached, the result is Contact.
            var mandatoryRelationsNotSet = mandatoryRelations.Select(r => r.MasterFileName).Except(RelatedMasterFiles.Select(r => r.MasterFileName)).ToList();

            if (mandatoryRelationsNotSet.Any())
            {
                // Maps the missing names back to display names for the report message.
                var mandatoryRelNotSetNames = mandatoryRelations.Where(r => mandatoryRelationsNotSet.Contains(r.MasterFileName)).Select(r => r.DisplayName);

                throw new MandatoryRelationException(Id, mandatoryRelNotSetNames);
            }
        }
        catch (CalvarenExceptionBase e)
        {
            HasError = true;
            Logger.Instance.LogToReport(e);
        }
    }

    public void ValidateGeneralAddressIsSet()
    {
        try
        {
            // Having no Address at all passes; once any Address exists, at least one must have
            // AddressType "1".
            if (RelatedMasterFiles.Any(r => r.MasterFileName == "Address"))
            {
                if (!RelatedMasterFiles.Any(r => r.MasterFileName == "Address" && r.GetFieldValue("AddressType") == "1"))
                {
                    throw new MandatoryGeneralAddressException(Id);
                }
            }
        }
        catch (CalvarenExceptionBase e)
        {
            HasError = true;
            Logger.Instance.LogToReport(e);
        }
    }

    public void ValidateMandatoryRelationsAreSet()
    {
        try
        {
            // Records with no relation table skip this check, including the date checks.
            if (MasterFileAcceptRelations())
            {
                var mandatoryRelationAttributes = CalvarenContext.AttributeDefinitions[Attribute]
                    .Relations
                    .Where(x => x.Mandatory)
                    .Select(x => x.Attribute)
                    .ToList();

                var relationsDeclared = RelatedMasterFiles.Where(r => r.MasterFileName.Contains("_Relation")).ToList();

                // RelAttr values that are null become "" so Except can compare them. For example,
                // if A and B are mandatory and only A is declared, B is reported.
                // PersonnelEmployment skips this presence check but still gets the date check.
                if (MasterFileName != "PersonnelEmployment" && mandatoryRelationAttributes.Except(relationsDeclared.Select(r => r.GetFieldValue("RelAttr") ?? "")).Any())
                {
                    throw new MandatoryRelationException(Id, mandatoryRelationAttributes.Except(relationsDeclared.Select(r => r.GetFieldValue("RelAttr") ?? "")));
                }

                // Any exception thrown by the date check is caught below, so the first failing
                // relation ends the check.
                ValidateRelationDates(relationsDeclared, mandatoryRelationAttributes);
            }
        }
        catch (CalvarenExceptionBase e)
        {
            HasError = true;
            Logger.Instance.LogToReport(e);
        }
    }

    /// <summary>
    /// A non-empty RelationTableName is what marks a record as able to carry relations.
    /// </summary>
    public bool MasterFileAcceptRelations() => !string.IsNullOrEmpty(RelationTableName);

    public void ValidateDirectMandatoryRelation()
    {
        // Only records named "Attribute" are checked; all other records return without doing
        // anything.
        if (MasterFileName is "Attribute")
        {
            try
            {
                string directRelatedAttribute = CalvarenContext.AttributeDefinitions[Attribute].DirectRelatedAttribute;

                if (!string.IsNullOrEmpty(directRelatedAttribute) && !FieldExists("RelValue", false))
                {
                    throw new DirectMandatoryRelationException(Id, directRelatedAttribute);
                }
            }
            catch (CalvarenExceptionBase e)
            {
                HasError = true;
                Logger.Instance.LogToReport(e);
            }
        }
    }

    public void ValidateMandatoryFlexiFieldsExist()
    {
        // Takes every flexi group definition that lists this record's Attribute, then gathers its
        // mandatory fields.
        IEnumerable<KeyValuePair<string, FlexiGroupContextStructure>> flexiGroupsFieldWithMandatoryFields = CalvarenContext.FlexiFields.Where(fg => fg.Value.ConnectedAttributes.Contains(Attribute));

        IEnumerable<FlexiFieldContextDefinition> mandatoryFlexiFields = flexiGroupsFieldWithMandatoryFields.SelectMany(fg => fg.Value.Fields.Where(ff => ff.Mandatory)).ToList();

        foreach (var mandatoryFf in mandatoryFlexiFields)
        {
            // Each field is validated separately, so every missing field produces its own report
            // entry.
            ValidateMandatoryFlexiField(mandatoryFf);
        }
    }

    private void ValidateMandatoryFlexiField(FlexiFieldContextDefinition mandatoryFf)
    {
        try
        {
            // Starts true, so the check passes when the record has no group matching the field's
            // parent group.
            bool ffValueExists = true;
            string fgDisplayName = FlexiGroups.FirstOrDefault()?.DisplayName;

            bool smartTodoExists = FlexiGroups.Any(fg => fg.FlexiGroupName == mandatoryFf.ParentFlexiGroup.Name);

            if (smartTodoExists)
            {
                // Every matching group must hold the field with a non-empty string value; one
                // group without it makes the result false.
                FlexiGroups.Where(fg => fg.FlexiGroupName == mandatoryFf.ParentFlexiGroup.Name).ToList().ForEach(fg => ffValueExists = ffValueExists && fg.FlexiFields.Any(ff => ff.FieldName == mandatoryFf.FieldName && !string.IsNullOrEmpty(ff.GetStringValue())));
            }

            if (!ffValueExists)
            {
                throw new MandatoryFlexiFieldException(Id, mandatoryFf.FieldName, fgDisplayName ?? mandatoryFf.ParentFlexiGroup.Name);
            }
        }
        catch (CalvarenExceptionBase e)
        {
            HasError = true;
            Logger.Instance.LogToReport(e);
        }
    }

    private void ValidateRelationDates(IEnumerable<IRelatedMasterFile> relationsDeclared, ICollection<string> mandatoryRelationAttributes)
    {
        // Keeps declared relations that have a DateTo field and whose RelAttr is one of the
        // mandatory attributes.
        var relationsWithDateTo = relationsDeclared
            .Where(r => r.FieldExists("DateTo", true) && mandatoryRelationAttributes.Contains(r.GetFieldValue("RelAttr")))
            .ToArray();

        // Relations whose own DateTo already has an error are not compared; they still count
        // toward the maximum.
        foreach (var relation in relationsWithDateTo.Where(r => r.Fields.Single(f => f.FieldName == "DateTo").HasError is false))
        {
            DateTime maxDateTo = relation.Fields.Single(x => x.FieldName == "DateTo").Value;

            maxDateTo = GetMaximumDateToValueOfAllRelations(relationsWithDateTo, relation, maxDateTo);

            CheckRelationDateToMaximumValues(maxDateTo, relation);
        }
    }

    /// <summary>
    /// With several relations of the same Attribute, the latest DateTo among them is used. For
    /// example, with end dates X and a later Y, both relations are compared using Y, so together
    /// they can cover the master.
    /// </summary>
    private static DateTime GetMaximumDateToValueOfAllRelations(IRelatedMasterFile[] relationsWithDateTo, IRelatedMasterFile relation, DateTime maxDateTo)
    {
        if (relationsWithDateTo.Count(r => r.Attribute == relation.Attribute) > 1)
        {
            maxDateTo = relationsWithDateTo.Where(r => r.Attribute == relation.Attribute)
            .OrderByDescending(r => r.Fields.Single(x => x.FieldName == "DateTo").Value)
            .First()
            .Fields.Single(x => x.FieldName == "DateTo").Value;
        }

        return maxDateTo;
    }

    private void CheckRelationDateToMaximumValues(DateTime maxDateTo, IRelatedMasterFile relation)
    {
        // With no DateTo field on the master, the comparison is made against CommonHelper.MaxDate,
        // so any earlier relation end fails.
        DateTime maxMasterDateTo = CommonHelper.MaxDate;

        if (FieldExists("DateTo", true))
        {
            if (Fields.Single(f => f.FieldName == "DateTo").HasError is false)
            {
                maxMasterDateTo = Fields.Single(f => f.FieldName == "DateTo").Value;
            }
            else
            {
                // A master DateTo that already has an error is not compared.
                return;
            }
        }

        // The relation must last at least as long as the master record; ending earlier raises the
        // error, naming this relation.
        if (maxDateTo < maxMasterDateTo)
        {
            throw new MandatoryRelationException(Id, relation.DisplayName, maxMasterDateTo);
        }
    }
}
