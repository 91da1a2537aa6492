/*
 * Writes a master file's flexi-field groups into flexi rows of a data carrier, and reads those
 * rows back. SetFlexiFields groups the entries by group name. It sorts each group by the
 * line-number marker field when one is present, then finds or creates the matching row for each
 * entry. Each field is copied only when its value differs, after which the row is marked added or
 * modified and the parent entity is flagged. Per-entry state (line number, attribute id, current
 * group, insert and update flags) is shared through fields, so the setters must run before
 * GetFlexiRow and IsMatching. RetrieveValues clears the flexi tables, merges the group definitions
 * and batch-selected rows, then accepts changes.
 */
using System;
using System.Linq;
using Agresso.Foundation;
using Agresso.Interface.Fundamentals.FlexiFields;
using Agresso.Meta;
using Agresso.Types;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;
using CALVAREN.Service.Base;
using CALVAREN.Service.Base.Exceptions;

namespace CALVAREN.Service.AgressoServices.Shared
{
    /// <summary>
    /// Used for writing flexifields.
    /// </summary>
    internal sealed partial class FlexiFieldService<TUseCase, TEntity> : BaseMultipleRelationService<TUseCase, TEntity>
        where TEntity : EntityBase, IRow
        where TUseCase : IUseCase
    {
        /// <summary>
        /// Line number of the entry being written, which IsMatching compares with a row's line_no.
        /// </summary>
        private int _lineNumber;
        private readonly Lazy<IFlexiFieldGeneric> _flexiFieldManager;
        /// <summary>
        /// Group-definition manager, used here only by CheckFlexiGroups.
        /// </summary>
        private readonly Lazy<Agresso.Interface.Fundamentals.FlexiFields.IFlexiField> _flexiFieldManagerFlexiGroup;
        /// <summary>
        /// Both flags are reset before each entry, and CreateFlexiField sets _isUpdate when a
        /// column value changes; together they decide whether the row is added, modified or left
        /// alone.
        /// </summary>
        private bool _isInsert;
        private bool _isUpdate;
        /// <summary>
        /// Group being processed; FlexiTableName resolves the table from it, so it must be set
        /// before GetFlexiRow is called.
        /// </summary>
        private string _currentFlexiGroup;
        /// <summary>
        /// Id of the master file being written, used to match rows on dim_value and as the id in
        /// wrapped exceptions.
        /// </summary>
        private string _attributeId;

        public FlexiFieldService(CalvarenServiceContext ctx, DataCarrier dc) : base(ctx, dc)
        {
            _flexiFieldManager = ObjectFactory.CreateInstanceLazy<IFlexiFieldGeneric>();
            _flexiFieldManagerFlexiGroup = ObjectFactory.CreateInstanceLazy<Agresso.Interface.Fundamentals.FlexiFields.IFlexiField>();
            // Forces the lazy generic manager at construction so it knows TEntity's definition as
            // the parent of the flexi rows.
            GetFieldManager().SetParentEntity(new EntityDefinitionAssembler().Create(typeof(TEntity)));
        }

        private int GetLineNumber() => _lineNumber;
        private void SetLineNumber(int lineNumber) => _lineNumber = lineNumber;
        private Agresso.Interface.Fundamentals.FlexiFields.IFlexiField GetFlexiGroupManager() => _flexiFieldManagerFlexiGroup.Value;
        private IFlexiFieldGeneric GetFieldManager() => _flexiFieldManager.Value;
        private string GetCurrentFlexiGroup() => _currentFlexiGroup;
        private void SetCurrentFlexiGroup(string value) => _currentFlexiGroup = value;
        private string GetAttributeId() => _attributeId;
        private void SetAttributeId(string value) => _attributeId = value;
        private string FlexiTableName() => GetFieldManager().GetFlexiTableName(GetCurrentFlexiGroup());

        internal void SetFlexiFields(DataCarrier pDC, IMasterFile pMasterFile, EntityBase pEntityBase)
        {
            SetAttributeId(pMasterFile.Id);

            // Entries sharing a group name are handled together, so the table name and primary key
            // switch apply once per group.
            var flexiGroups = pMasterFile.FlexiGroups
                .GroupBy(t => t.FlexiGroupName);


            foreach (var flexiGroup in flexiGroups)
            {
                SetCurrentFlexiGroup(flexiGroup.Key);
                // Sorting happens only if at least one entry carries the marker; for example,
                // entries with line numbers 3, 1, 2 are written in the order 1, 2, 3.
                var flexiFields =
                    flexiGroup.Any(t => t.FieldExists("@$$##LineNumber##$$@")) ? flexiGroup.OrderBy(t => t.GetFieldValue<int>("@$$##LineNumber##$$@")).ToArray() : flexiGroup.ToArray();

                // Primary key handling for this group's table is switched off before any rows are
                // found or created.
                CalvarenDataCarrier.PrimaryKeyOff(FlexiTableName());

                foreach (var flexiGroupClass in flexiFields)
                {
                    _isUpdate = false;
                    _isInsert = false;
                    SetLineNumber(flexiGroupClass.FieldExists("@$$##LineNumber##$$@") ? flexiGroupClass.GetFieldValue<int>("@$$##LineNumber##$$@") : 0);
                    try
                    {
                        var dcRow = GetFlexiRow(pDC, pEntityBase);
                        try
                        {
                            // Field errors are recorded on the context instead of ending the loop,
                            // so the row states below still reflect changes made before the
                            // failure.
                            CreateFlexiFields(flexiGroupClass, dcRow);
                        }
                        catch (Exception exc)
                        {
                            Ctx.AddError(exc);
                        }

                        // A new row is attached and registered as created before it is marked
                        // added, while a changed existing row is marked modified and persisted.
                        if (_isInsert)
                        {
                            dcRow.Attach();
                            this.GetFieldManager().SetRowCreationStatus(pDC, dcRow, true);
                            dcRow.SetAdded();
                        }
                        else if (_isUpdate)
                        {
                            dcRow.SetModified();
                            dcRow.IsPersisted = true;
                        }

                        if (_isInsert || _isUpdate)
                        {
                            // Only an Unchanged parent is promoted, so a parent that is already
                            // Added or Modified keeps its state.
                            if (pEntityBase.RowState == RowStateType.Unchanged)
                            {
                                pEntityBase.SetModified();
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        // A failure in finding the row or setting its states is rethrown with the
                        // master file id, which ends the remaining entries and groups.
                        throw new CalvarenServiceException(GetAttributeId(), exc.Message);
                    }
                }
            }

            // Written to the request cache only after every group is processed; an exception above
            // skips it.
            Agresso.Foundation.AppContext.Request.Cache.Set("FlexiFieldGenericManager_DisableFlexiAccessCheck", 1);
        }

        public override void RetrieveValues(IMasterFile pMasterFile)
        {
            // Tables are cleared and definitions merged before the batch select, so selected rows
            // are not merged over earlier ones.
            CheckFlexiGroups();
            CalvarenDataCarrier.Merge(GetFieldManager().SelectBatch(Ctx.Client, AttributeId, new[] { pMasterFile.Id }));

            // Accepting changes marks the loaded rows unchanged, so only later edits count as
            // changes.
            DetachAccepted();
        }

        public override void RetrieveValues(string[] pMasterFileIds)
        {
            CheckFlexiGroups();
            // One batch select covers all given ids.
            CalvarenDataCarrier.Merge(GetFieldManager().SelectBatch(Ctx.Client, AttributeId, pMasterFileIds));

            DetachAccepted();
        }

        private void CheckFlexiGroups()
        {
            SelectDataForAgressoAttribute();
            CalvarenDataCarrier.Merge(GetFlexiGroupManager().Get(new TAttId(Ctx.Client, AttributeId)));
        }

        private void SelectDataForAgressoAttribute()
        {
            // Only tables already present in the carrier are cleared.
            foreach (var flexiTableName in (from flexiGroup in GetFieldManager().GetFlexiGroups(Ctx.Client, new TAttId(Ctx.Client, AttributeId))
                                                                              select GetFlexiTableName(flexiGroup)).Where(TableExists))
            {
                CalvarenDataCarrier.Clear(flexiTableName);
            }
        }

        private void DetachAccepted()
        {
            // Walks every flexi group of the attribute and accepts changes on each row of its
            // table.
            foreach (var dataTableName in from _dimName in GetFieldManager().GetFlexiGroups(Ctx.Client, new TAttId(Ctx.Client, AttributeId))
                                          select GetFlexiTableName(_dimName))
            {
                foreach (var row in CalvarenDataCarrier.GetRows(dataTableName))
                {
                    row.AcceptChanges();
                }
            }
        }

        private void CreateFlexiFields(IFlexiGroup pFlexiGroup, IRow pFlexiRow)
        {
            // In the "special" flexi format, remember to ignore the primary key and the line_no values.
            if (pFlexiGroup.FlexiFields.Any(x => x.FieldName == "@$$##RelatedId##$$@"))
            {
                pFlexiGroup.FlexiFields.Remove(pFlexiGroup.FlexiFields.First(x => x.FieldName == "@$$##RelatedId##$$@"));
            }

            if (pFlexiGroup.FieldExists("@$$##LineNumber##$$@"))
            {
                pFlexiGroup.FlexiFields.Remove(pFlexiGroup.FlexiFields.First(t => t.FieldName == "@$$##LineNumber##$$@"));
            }

            foreach (var flexiField in pFlexiGroup.FlexiFields)
            {
                CreateFlexiField(pFlexiRow, flexiField);

                // Once any field has changed, the key columns are rewritten after each field,
                // binding the row to this attribute, master file id and client.
                if (_isUpdate)
                {
                    pFlexiRow["attribute_id"] = AttributeId;
                    pFlexiRow["dim_value"] = GetAttributeId();
                    pFlexiRow["client"] = Ctx.Client;
                }
            }
        }

        private void CreateFlexiField(IRow pRow, IField pField)
        {
            // Dispatches on the row's column type; each branch returns early when the incoming
            // value equals the stored one, so unchanged values never set _isUpdate.
            if (pRow.GetColumnType(pField.FieldName) == typeof(string))
            {
                var value = pField.GetValue<string>();

                if (pRow.GetString(pField.FieldName) == value)
                {
                    return;
                }

                _isUpdate = true;
                pRow.SetString(pField.FieldName, value);
                // The validation flag is true when the new string is empty.
                GetFieldManager().ValidateFlexiField(pRow, pField.FieldName, value == string.Empty);
            }
            else if (pRow.GetColumnType(pField.FieldName) == typeof(DateTime))
            {
                // A missing date is validated as empty but not written, so the stored date stays.
                if (!pField.HasValue())
                {
                    GetFieldManager().ValidateFlexiField(pRow, pField.FieldName, true);
                    return;
                }

                var date = pField.GetValue<DateTime>();

                // MinValue and MaxValue count as no date and leave the column as it is.
                if (pRow.GetDate(pField.FieldName) == date || date == DateTime.MinValue || date == DateTime.MaxValue)
                {
                    return;
                }

                _isUpdate = true;
                pRow.SetDate(pField.FieldName, date);
            }
            else if (pRow.GetColumnType(pField.FieldName) == typeof(double))
            {
                // A missing value leaves the column untouched and skips validation, as in the
                // branches below.
                if (!pField.HasValue()) return;
                var dbl = pField.GetValue<double>();
                var ogChange = pRow.GetDouble(pField.FieldName);
                // CompareTo returns 0 for equal values and also for two NaN values, so NaN
                // replacing NaN is not an update.
                if (ogChange.CompareTo(dbl) == 0)
                {
                    return;
                }

                _isUpdate = true;
                pRow.SetDouble(pField.FieldName, dbl);
            }
            else if (pRow.GetColumnType(pField.FieldName) == typeof(bool))
            {
                if (!pField.HasValue()) return;
                var blle = pField.GetValue<bool>();

                if (pRow.GetBool(pField.FieldName) == blle)
                {
                    return;
                }

                _isUpdate = true;
                pRow.SetBool(pField.FieldName, blle);
            }
            else if (pRow.GetColumnType(pField.FieldName) == typeof(int))
            {
                if (!pField.HasValue()) return;
                var intint = pField.GetValue<int>();

                if (pRow.GetInt(pField.FieldName) == intint)
                {
                    return;
                }

                _isUpdate = true;
                pRow.SetInt(pField.FieldName, intint);
            }
            else if (pRow.GetColumnType(pField.FieldName) == typeof(long))
            {
                if (!pField.HasValue()) return;
                var lnglng = pField.GetValue<long>();

                if (pRow.GetLong(pField.FieldName) == lnglng)
                {
                    return;
                }

                _isUpdate = true;
                pRow.SetLong(pField.FieldName, lnglng);
            }
            else if (pField.HasValue())
            {
                throw new AgressoException("Unknown datatype");
            }
        }

        private IRow GetFlexiRow(DataCarrier pDC, EntityBase pEntity)
        {
            // Takes the first row in the group's table with the same dim_value and line_no; if
            // none is found, CreateFlexiRow makes one.
            var dataRow = pDC.GetRows(FlexiTableName()).FirstOrDefault(flexiRw => IsMatching(flexiRw, pEntity));

            return dataRow ?? CreateFlexiRow(pDC, pEntity);
        }

        private string GetFlexiTableName(string pFlexiGroup) => GetFieldManager().GetFlexiTableName(pFlexiGroup);

        private bool TableExists(string flexiTableName) => CalvarenDataCarrier.Contains(flexiTableName);

        /// <summary>
        /// Casting line_no to int throws when the column is null or holds another type; the caller
        /// rethrows this as a CalvarenServiceException.
        /// </summary>
        private bool IsMatching(IRow flexiRow, EntityBase pEntity) => (string)flexiRow["dim_value"] == GetAttributeId() && (int)flexiRow["line_no"] == GetLineNumber();
    }
}
