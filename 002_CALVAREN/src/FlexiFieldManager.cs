/*
 * Copies flexi-field values from a source master file into rows of per-group flexi tables held in
 * a data carrier, and loads those tables for retrieval. HandleValues groups the source's flexi
 * groups by name and orders each group's entries by a hidden line-number field when one is
 * present. For each entry it finds or creates the row matching the dim value and line number, then
 * writes each field only when the value differs. The createRow and isDataChanged flags, reset for
 * every entry, decide whether the row is attached as added or marked modified, and whether the
 * owning entity is marked modified. Retrieval clears cached group tables, merges definitions and
 * data, then accepts changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Agresso.Foundation;
using Agresso.Meta;
using Agresso.Types;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.Base;

using IField = CALVAREN.Definition.Structures.IField;
using IFlexiField = CALVAREN.Definition.Structures.IFlexiField;
using IFlexiFieldGeneric = Agresso.Interface.Fundamentals.FlexiFields.IFlexiFieldGeneric;
using IFlexiFieldService = Agresso.Interface.Fundamentals.FlexiFields.IFlexiField;

internal sealed partial class FlexiFieldManager<TUseCase, TEntity> : RelatedEntitySyncBase<TUseCase, TEntity>
    where TUseCase : IUseCase
    where TEntity : EntityBase, IRow
{
    /// <summary>
    /// Marker field names carried inside a flexi group. They are stripped before the remaining
    /// fields are written, and the line number also selects the target row and the processing
    /// order.
    /// </summary>
    private const string LineNumberFieldName = "@$$##LineNumber##$$@";
    private const string RelatedIdFieldName = "@$$##RelatedId##$$@";

    /// <summary>
    /// Per-entry flags read by the outer HandleValues loop. Both are reset at the start of each
    /// entry, and isDataChanged becomes true as soon as HandleValue writes any field.
    /// </summary>
    private bool createRow;
    private bool isDataChanged;
    /// <summary>
    /// Lazy wrappers delay creating the service objects until first use; the constructor touches
    /// FlexiFieldGeneric, so that one is created immediately.
    /// </summary>
    private readonly Lazy<IFlexiFieldGeneric> flexiFieldGeneric = ObjectFactory.CreateInstanceLazy<IFlexiFieldGeneric>();
    private readonly Lazy<IFlexiFieldService> flexiFieldService = ObjectFactory.CreateInstanceLazy<IFlexiFieldService>();

    public FlexiFieldManager(CalvarenServiceContext context, DataCarrier dataCarrier) : base(context, dataCarrier)
    {
        // Binds the generic helper to the definition built from TEntity, which the table-name
        // lookups and batch selects below rely on.
        this.FlexiFieldGeneric.SetParentEntity(new EntityDefinitionAssembler().Create(typeof(TEntity)));
    }

    /// <summary>
    /// Line number of the entry being processed, or 0 when the entry has no line-number field;
    /// GetTargetRow matches it against line_no.
    /// </summary>
    private int CurrentNodeId { get; set; }

    private string FlexiGroupName { get; set; }

    /// <summary>
    /// Id of the source master file, used to match rows, stamp dim_value and tag errors.
    /// </summary>
    private string DimValue { get; set; }

    private IFlexiFieldService FlexiFieldService
    {
        get { return this.flexiFieldService.Value; }
    }

    private IFlexiFieldGeneric FlexiFieldGeneric
    {
        get { return this.flexiFieldGeneric.Value; }
    }

    private string FlexiTableName
    {
        // Depends on FlexiGroupName, so it resolves to a different table as HandleValues moves
        // from group to group.
        get { return this.FlexiFieldGeneric.GetFlexiTableName(this.FlexiGroupName); }
    }

    internal void HandleValues(DataCarrier dataCarrier, IMasterFile sourceMasterFile, EntityBase targetEntity)
    {
        this.DimValue = sourceMasterFile.Id;

        var groupings = sourceMasterFile.FlexiGroups.GroupBy(g => g.FlexiGroupName);
        foreach (var grouping in groupings)
        {
            this.FlexiGroupName = grouping.Key;

            // Example: entries carrying line numbers 3, 1, 2 are processed as 1, 2, 3; if no entry
            // has the field, source order is kept.
            var fullFlexiGroup = grouping.Any(g => g.FieldExists(LineNumberFieldName)) ? grouping.OrderBy(g => g.GetFieldValue<int>(LineNumberFieldName)).ToArray() : grouping.ToArray();

            // Called once per group, before any of that group's rows are looked up or added.
            this.GetDataCarrier().PrimaryKeyOff(this.FlexiTableName);

            foreach (var flexiGroup in fullFlexiGroup)
            {
                this.createRow = false;
                this.isDataChanged = false;

                this.CurrentNodeId = flexiGroup.FieldExists(LineNumberFieldName) ? flexiGroup.GetFieldValue<int>(LineNumberFieldName) : 0;

                try
                {
                    var dataRow = this.GetTargetRow(dataCarrier, targetEntity);
                    try
                    {
                        // Field-level errors are recorded on the service context rather than
                        // thrown, so the row state below is still set for the values already
                        // written.
                        this.HandleValues(flexiGroup, dataRow);
                    }
                    catch (Exception e)
                    {
                        this.GetServiceContext().AddError(e);
                    }

                    // A new row is attached and flagged as added even if no field changed; an
                    // existing row is only marked modified when a value differed.
                    if (this.createRow)
                    {
                        dataRow.Attach();
                        this.FlexiFieldGeneric.SetRowCreationStatus(dataCarrier, dataRow, true);
                        dataRow.SetAdded();
                    }
                    else if (this.isDataChanged)
                    {
                        dataRow.SetModified();
                        dataRow.IsPersisted = true;
                    }

                    if (this.createRow || this.isDataChanged)
                    {
                        // The parent is marked modified only when unchanged, so an Added or
                        // already Modified state is left as it is.
                        if (targetEntity.RowState == RowStateType.Unchanged)
                        {
                            targetEntity.SetModified();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Failures while locating the row or setting its state are rethrown with the
                    // source id and end the whole call.
                    throw new IdMessageException(this.DimValue, ex.Message);
                }
            }
        }
        //done to use the flexi validation framework
        Agresso.Foundation.AppContext.Request.Cache.Set("FlexiFieldGenericManager_DisableFlexiAccessCheck", 1);
    }

    public override void RetrieveValues(IMasterFile masterFile)
    {
        // Retrieval for one master file: definitions first, then its data, then accept changes so
        // merged rows start out unchanged.
        this.LoadFlexiFieldDefinitions();
        this.GetDataCarrier().Merge(this.FlexiFieldGeneric.SelectBatch(this.GetServiceContext().Client, this.GetMasterFileAttributeId(), new[] { masterFile.Id }));
        this.DimensionHandledNotified();
    }

    public override void RetrieveValues(string[] attributeId)
    {
        // Same sequence as the single-file overload, for a batch of attribute ids.
        this.LoadFlexiFieldDefinitions();
        this.GetDataCarrier().Merge(this.FlexiFieldGeneric.SelectBatch(this.GetServiceContext().Client, this.GetMasterFileAttributeId(), attributeId));
        this.DimensionHandledNotified();
    }

    private void LoadFlexiFieldDefinitions()
    {
        // Clearing first keeps group tables left over from an earlier call from mixing into the
        // merge.
        this.resetDataCarrier();
        this.GetDataCarrier().Merge(this.FlexiFieldService.Get(new TAttId(this.GetServiceContext().Client, this.GetMasterFileAttributeId())));
    }

    private void resetDataCarrier()
    {
        var tAttId = new TAttId(this.GetServiceContext().Client, this.GetMasterFileAttributeId());
        IEnumerable<string> flexiGroupNames = this.FlexiFieldGeneric
            .GetFlexiGroups(this.GetServiceContext().Client, tAttId);
        // Only tables already present in the carrier are cleared; groups that were never loaded
        // are skipped.
        foreach (string tableName in flexiGroupNames
            .Select(groupName => this.FlexiFieldGeneric.GetFlexiTableName(groupName))
            .Where(name => this.GetDataCarrier().Contains(name)))
        {
            this.GetDataCarrier().Clear(tableName);
        }
    }

    private void DimensionHandledNotified()
    {
        var tAttId = new TAttId(this.GetServiceContext().Client, this.GetMasterFileAttributeId());
        IEnumerable<string> flexiGroupNames = this.FlexiFieldGeneric
            .GetFlexiGroups(this.GetServiceContext().Client, tAttId);
        foreach (string groupName in flexiGroupNames)
        {
            // Accepting changes on each row of each group table means freshly merged rows do not
            // count as pending edits.
            foreach (IRow row in this.GetDataCarrier().GetRows(this.FlexiFieldGeneric.GetFlexiTableName(groupName)))
                row.AcceptChanges();
        }
    }

    private void HandleValues(IFlexiGroup flexiGroup, IRow dataRow)
    {
        // Removes the marker fields from the source group itself, so they are not treated as
        // columns in the loop below.
        if (flexiGroup.FlexiFields.Any(flexiField => flexiField.FieldName == RelatedIdFieldName))
            flexiGroup.FlexiFields.Remove(flexiGroup.FlexiFields.First(flexiField => flexiField.FieldName == RelatedIdFieldName));
        if (flexiGroup.FieldExists(LineNumberFieldName))
            flexiGroup.FlexiFields.Remove(flexiGroup.FlexiFields.First(flexiField => flexiField.FieldName == LineNumberFieldName));
        foreach (IFlexiField field in flexiGroup.FlexiFields)
        {
            this.HandleValue(dataRow, field);
            if (this.isDataChanged)
            {
                // Key columns are stamped once any field has changed; since the flag stays true
                // for the rest of the entry, they are rewritten after each later field as well.
                dataRow["attribute_id"] = this.GetMasterFileAttributeId();
                dataRow["dim_value"] = this.DimValue;
                dataRow["client"] = this.GetServiceContext().Client;
            }
        }
    }

    private void HandleValue(IRow row, IField field)
    {
        // Each branch dispatches on the row column's type. Strings are always compared and
        // written, and an empty string is passed to validation as empty. For the other types a
        // missing value writes nothing.
        if (row.GetColumnType(field.FieldName) == typeof(string))
        {
            string stringValue = field.GetValue<string>();
            if (row.GetString(field.FieldName) == stringValue)
                return;
            this.isDataChanged = true;
            row.SetString(field.FieldName, stringValue);
            this.FlexiFieldGeneric.ValidateFlexiField(row, field.FieldName, stringValue == string.Empty);
        }
        else if (row.GetColumnType(field.FieldName) == typeof(DateTime))
        {
            if (!field.HasValue())
            {
                // A date field without a value is validated as empty, but the stored date is not
                // cleared.
                this.FlexiFieldGeneric.ValidateFlexiField(row, field.FieldName, true);
            }
            else
            {
                var dateValue = field.GetValue<DateTime>();
                // A field holding DateTime.MinValue or MaxValue leaves the row's existing date
                // unchanged and does not set isDataChanged.
                if (row.GetDate(field.FieldName) == dateValue || dateValue == DateTime.MinValue || dateValue == DateTime.MaxValue)
                    return;
                this.isDataChanged = true;
                row.SetDate(field.FieldName, dateValue);
            }
        }
        else if (row.GetColumnType(field.FieldName) == typeof(double))
        {
            if (!field.HasValue())
                return;
            var doubleValue = field.GetValue<double>();
            // CompareTo returns 0 for equal doubles, and also when both values are NaN, so that
            // case counts as unchanged.
            if (row.GetDouble(field.FieldName).CompareTo(doubleValue) == 0)
                return;
            this.isDataChanged = true;
            row.SetDouble(field.FieldName, doubleValue);
        }
        else if (row.GetColumnType(field.FieldName) == typeof(bool))
        {
            if (!field.HasValue())
                return;
            var boolValue = field.GetValue<bool>();
            if (row.GetBool(field.FieldName) == boolValue)
                return;
            this.isDataChanged = true;
            row.SetBool(field.FieldName, boolValue);
        }
        else if (row.GetColumnType(field.FieldName) == typeof(int))
        {
            if (!field.HasValue())
                return;
            var intValue = field.GetValue<int>();
            if (row.GetInt(field.FieldName) == intValue)
                return;
            this.isDataChanged = true;
            row.SetInt(field.FieldName, intValue);
        }
        else if (row.GetColumnType(field.FieldName) == typeof(long))
        {
            if (!field.HasValue())
                return;
            var longValue = field.GetValue<long>();
            if (row.GetLong(field.FieldName) == longValue)
                return;
            this.isDataChanged = true;
            row.SetLong(field.FieldName, longValue);
        }
        else
        {
            // A column of any other type is ignored when the field has no value, and throws only
            // when a value would have to be written.
            if (field.HasValue())
                throw new AgressoException("Unknown datatype");
        }
    }

    private IRow GetTargetRow(DataCarrier dataCarrier, EntityBase dataRow)
    {
        // Casts assume dim_value is a string and line_no an int; when no row matches both, a new
        // one is created through CreateTargetRow.
        var result = dataCarrier.GetRows(this.FlexiTableName).FirstOrDefault(d => (string)d["dim_value"] == this.DimValue && (int)d["line_no"] == this.CurrentNodeId);
        if (result == null)
        {
            return this.CreateTargetRow(dataCarrier, dataRow);
        }

        return result;
    }
}
