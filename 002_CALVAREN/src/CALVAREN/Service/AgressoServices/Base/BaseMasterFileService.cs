using CALVAREN.Service.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using CALVAREN.Common;
using CALVAREN.Common.CommonStructures;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base.Interface;
using CALVAREN.Service.AgressoServices.Shared;
using CALVAREN.Service.Base.Exceptions;
using CALVAREN.Service.Base.Exceptions.Interface;
using CALVAREN.Galnelin.Common;
using Agresso.Interface.Fundamentals;
using Agresso.Interface.Fundamentals.Attributes;
using Agresso.Interface.Fundamentals.FlexiFields;
using Agresso.Types;
using Agresso.Foundation;
using Agresso.Meta;
using Agresso.Driver.Database;
using CALVAREN.Core.AgressoServices.Base;
using CALVAREN.Common.Context;

namespace CALVAREN.Service.AgressoServices.Base
{
    internal abstract class BaseMasterFileService<TUseCase, TEntity> :
        BaseService<TUseCase, TEntity> where TEntity : EntityBase, IRow where TUseCase : IUseCase
    {
        private readonly Lazy<IAutoNumberGenerator> _autoNumberGenerator;
        private readonly Lazy<IFlexiFieldGeneric> _flexiFieldGeneric = ObjectFactory.CreateInstanceLazy<IFlexiFieldGeneric>();
        private bool useDbContext;

        internal BaseMasterFileService(CalvarenServiceContext ctx) : base(ctx)
        {
            _autoNumberGenerator = new Lazy<IAutoNumberGenerator>(() =>
            {
                IAutoNumberGenerator autoNumberGenerator = ObjectFactory.CreateInstance<IAutoNumberGenerator>();
                // The generator is built on first use. By then the autonumber field, table and
                // request menu id are fixed for this service.
                autoNumberGenerator.Init(AutoNumberField, AutoNumberEntityTable, Agresso.Foundation.AppContext.Request.MenuId);

                return autoNumberGenerator;
            });
        }

        /// <summary>
        /// Flexifields should be loaded by default, but provide a property for the inherited classes to change this
        /// </summary>
        protected internal virtual bool LoadFlexiFields
        {
            get { return true; }
        }

        /// <summary>
        /// Relations should be loaded by default, but provide a property for the inherited classes to change this
        /// </summary>
        protected internal virtual bool LoadRelations
        {
            get { return true; }
        }
        /// <summary>
        /// Configurable property to allow autonumber to be done to a masterfile. This property is defaulted to false.
        /// </summary>
        protected internal virtual bool AllowAutonumber
        {
            get { return false; }
        }
        /// <summary>
        /// Exposes the relation service to the master file services.
        /// </summary>
        protected internal virtual IRelationService RelationService
        {
            get { return null; }
        }
        /// <summary>
        /// Exposes the address service to the master file services.
        /// </summary>
        protected internal virtual AddressService AddressService
        {
            get { return null; }
        }
        /// <summary>
        /// Exposes the flexi field service to the master file services.
        /// </summary>
        protected internal virtual FlexiFieldService<TUseCase, TEntity> FlexiFieldService
        {
            get { return null; }
        }

        protected internal virtual DocumentArchiveService DocumentArchiveService
        {
            get { return new DocumentArchiveService(Ctx, CalvarenDataCarrier, null); }
        }
        /// <summary>
        /// Returns the total number of Agresso master files to be processed.
        /// </summary>
        protected internal virtual int NumberOfMasterFiles
        {
            get { return Ctx.MasterFiles.Count; }
        }

        protected bool UseDbContext => useDbContext;

        private void SetUseDbContext(bool value) => useDbContext = value;

        /// <summary>
        /// Gets the relation entity of the AutoNumberField. The system assumes that there is only one related table.
        /// </summary>
        protected virtual Type AutoNumberRelationEntity
        {
            get { return typeof(RelValueEntity); }
        }

        /// <summary>
        /// Gets the field of the primary table wich should be changed with the new generated number
        /// </summary>
        protected virtual string AutoNumberField
        {
            get { return String.Empty; }
        }

        /// <summary>
        /// Returns the table of the entity property of the AutoNumberField
        /// </summary>
        protected virtual string AutoNumberEntityTable
        {
            get { return String.Empty; }
        }

        /// <summary>
        /// Returns true if there is any document archive element in the processing Ctx.MasterFiles
        /// </summary>
        protected bool HasDocumentArchive
        {
            get { return Ctx.MasterFiles.Any(m => m.RelatedMasterFiles.Any(rm => rm.MasterFileName == "DocumentArchive")); }
        }

        /// <summary>
        /// Returns true if there is any insert Ctx.MasterFiles
        /// </summary>
        protected bool HasInserts
        {
            get { return Ctx.MasterFiles.Any(m => m.Operation == Operation.Insert); }
        }

        /// <summary>
        /// Populates the properties for Agresso entity collection.
        /// </summary>
        internal void SaveUpdate()
        {
            // Throws when there are no master files. The setup keys are matched case-insensitively
            // against the first file's name, so the whole batch is assumed to share that name.
            string keyField = Ctx.MasterFiles.First().MasterFileName;

            string value = CalvarenContext.SystemSetupValues["CALVAREN_DBCONTEXT"]
                .FirstOrDefault(p => string.Equals(p.Text1, keyField, StringComparison.OrdinalIgnoreCase))
                ?.Text2;

            if (value != null)
            {
                Ctx.AddMessage($"System setup value 'CALVAREN_DBCONTEXT' for Master File {keyField}, with value: {value}");
            }

            // Only the exact text "1" turns the DB context on. A missing setup row, or any other
            // value, leaves it off.
            SetUseDbContext(value == "1");

            // A null resource in a using statement is allowed and disposes nothing. The database
            // facade exists only while CALVAREN_DBCONTEXT is "1" for this master file, and every later
            // step runs inside it.
            using (value == "1" ? new CalvarenDatabaseFacade() : null)
            {
                if (!BeforeStartParsing()) return;

                GetEmptyDataCarrier();

                LoadData();

                string menuId = CalvarenContext.SystemSetupValues["CALVAREN_DC_MENUID"]
                    .FirstOrDefault(p => string.Equals(p.Text1, keyField, StringComparison.OrdinalIgnoreCase))?.Text2;

                // If MenuId is defined calls ValidateMenuId to check if defined MenuId exists in Agresso and shows a MenuId not valid message if it does not exist
                if (!string.IsNullOrEmpty(menuId))
                {
                    Ctx.AddMessage($"Data Control applied: Master File: [{keyField}], MenuID: [{menuId}]");

                    // An unknown menu id stops the run before any master file is handled or saved.
                    if (!ValidateMenuId(menuId))
                    {
                        Ctx.AddError("The MenuID value for the parameter CALVAREN_DC_MENUID does not correspond to a valid WEB menu. Please verify that the MenuID exists.");
                        return;
                    }
                }

                // The context facade wraps mapping and saving only when a menu id is set.
                // Otherwise the using statement holds null and does nothing.
                using (!string.IsNullOrEmpty(menuId) ? new CalvarenContextFacade(menuId) : null)
                {
                    foreach ((int i, IMasterFile value1) in Ctx.MasterFiles.Select((m, i) => (i, m)))
                    {
                        HandleMasterFile(i, value1);
                    }

                    SaveRegisters();
                    // Ids are recorded in Id order after the save, so the new keys can be read
                    // back from the saved rows.
                    SaveAllMasterFilesIds(Ctx.MasterFiles.OrderBy(mf => mf.Id).ToArray());
                    // Clears the per-file state so nothing after the batch sees the last file
                    // handled.
                    CurrentMasterFile = null;
                }
            }
        }
        /// <summary>
        /// Controls the specific treatment for each master file, when the programm has to handle more than one in the same cycle.
        /// It manages the addresses, relations and flexi fields to the entity as well.
        /// </summary>
        /// <param name="index">current number of the masterFile to be handled</param>
        /// <param name="currentFile">current masterFile to be handled</param>
        internal virtual void HandleMasterFile(int index, IMasterFile currentFile)
        {
            CurrentMasterFile = currentFile;
            RowModified = false;
            RowAdded = false;
            RowExists = false;
            try
            {
                // TEntity must have a constructor that takes an IRow. Update files with no
                // matching row are turned into inserts by GetRow.
                TEntity entity = (TEntity)Activator.CreateInstance(typeof(TEntity), GetRow(CurrentMasterFile));

                // Must run before mapping, so the incoming key is stored in OriginalId before any
                // autonumbering replaces it.
                SaveAutonumberingOriginalValue(CurrentMasterFile, entity);

                BeforeHandleMasterfile(CurrentMasterFile, entity);

                MapToEntity(CurrentMasterFile, entity);

                CallCustomRelationServices(CurrentMasterFile, entity);

                SetAddressesRelationsAndFlexiFields(CurrentMasterFile, entity);

                AfterHandleMasterfile(CurrentMasterFile, entity);
            }
            catch (Exception ex)
            {
                Ctx.AddError(ex);
            }
        }

        protected internal virtual void BeforeHandleMasterfile(IMasterFile dataEntity, TEntity entity) { }

        protected internal virtual void AfterHandleMasterfile(IMasterFile dataEntity, TEntity entity) { }

        /// <summary>
        /// Saves the id of a masterFile to be used later, when the ids are informed to the source system.
        /// </summary>
        /// <param name="dataEntity"></param>
        protected internal virtual void SaveMasterFileId(IMasterFile dataEntity)
        {

            SetSavedIds(dataEntity);

        }

        /// <summary>
        /// Saves the ids of the master files to be used when a feedback is going to be given to the source system
        /// </summary>
        protected internal virtual void SaveAllMasterFilesIds(IMasterFile[] dataEntities)
        {
            Ctx.SavedInformation = new SaveUpdateStructure
            {
                MasterFileName = dataEntities.FirstMasterFile()?.MasterFileName
            };

            foreach (IMasterFile masterFile in dataEntities)
            {
                SaveMasterFileId(masterFile);
            }
        }

        /// <summary>
        /// Controls the info that must be saved to be informed via callback.
        /// </summary>
        /// <param name="dataEntity"></param>
        internal virtual void SetSavedIds(IMasterFile dataEntity)
        {
            IField keyField = null;

            // Several key fields each add an entry. A file with none adds nothing to the callback.
            foreach (IField field in dataEntity.Fields.Where(f => f.AutoNumberingKeyField))
            {
                keyField = field;
                Ctx.SavedInformation.MasterFileKeys.Add(new MasterFileKeys
                {
                    KeyFieldName = keyField.FieldName,
                    KeyFieldOldValue = keyField.GetStringValue(), 
                    KeyFieldNewValue = GetNewValue(keyField) 
                });
            }
        }

        private string GetNewValue(IField field)
        {
            // Finds the saved row through the OriginalId recorded before autonumbering, then reads
            // the same column. No match gives an empty new value.
            string newKeyFieldValue = (GetAutonumberingEntityByOriginalValue(field.GetStringValue()) as RowBase)?.GetValue(field.DatabaseName).ToString();

            // Both a missing row and a null value end up as an empty string, never null.
            if (newKeyFieldValue == null)
                newKeyFieldValue = string.Empty;

            return newKeyFieldValue;
        }

        private TEntity GetAutonumberingEntityByOriginalValue(string originalValue)
        {
            TempTableQuery query = new TempTableQuery().AppendExpression( "OriginalId", TempTableOperator.EqualsString, originalValue);

            return CalvarenDataCarrier.SelectOne<TEntity>(query, false);
        }

        protected internal virtual bool BeforeSave()
        {
            return !Ctx.HasErrors();
        }

        protected internal virtual bool BeforeStartParsing()
        {
            // Inserts in a series that autonumbers are refused for batches larger than one unless
            // a subclass sets AllowAutonumber.
            if (HasInserts && HasAutoNumbering && !AllowAutonumber && NumberOfMasterFiles > 1)
            {
                Ctx.AddError(new Exception("Batch size must be set to 1"));

                return false;
            }

            return true;
        }

        protected internal virtual bool PostSave(bool saved)
        {
            return true;
        }

        protected internal virtual void JustAfterSave(bool saved) { }

        /// <summary>
        /// Condensate calls from custom relation services, that might need any logic within its execution
        /// keeping the base class clean.
        /// </summary>
        /// <param name="dataEntity"></param>
        /// <param name="entity"></param>
        protected internal virtual void CallCustomRelationServices(IMasterFile dataEntity, TEntity entity) { }

        /// <summary>
        /// Sets the client from request onto the created entity
        /// </summary>
        /// <param name="dataEntity"></param>
        /// <param name="entity"></param>
        protected internal virtual void MapToEntity(IMasterFile dataEntity, TEntity entity)
        {
            ((RowBase)entity)["client"] = Client;
        }

        protected internal virtual IRow GetRow(IMasterFile dataEntity)
        {
            return (dataEntity.Operation == Operation.Insert) ? GetNewRow() : RetrieveEntity(dataEntity);
        }

        protected internal virtual EntityQuery GetSelectQuery()
        {
            throw new System.Exception("GetSelectQuery method not implemented");
        }

        protected internal virtual TempTableQuery GetFilterQuery(IMasterFile dataEntity)
        {
            throw new System.Exception("GetFilterQuery method not implemented");
        }

        protected internal virtual DataCarrier UseCaseSelect(EntityQuery query)
        {
            TUseCase useCase = UseCase;
            DataCarrier emptySelectDataCarrier = useCase.GetEmpty(Ctx.Client);
            // The relation value key is turned off so rows sharing a key can be loaded. It is
            // turned back on only after duplicates are removed, and it stays off if the select
            // throws.
            if (emptySelectDataCarrier.Contains("aglrelvalue"))
            {
                //Ignore PK for filtering.
                emptySelectDataCarrier.PrimaryKeyOff("aglrelvalue");
            }

            using (new DataControlScope())
            {
                useCase = UseCase;
                DataCarrier dcSelected = useCase.Select(Client, query, emptySelectDataCarrier);
                if (emptySelectDataCarrier.Contains("aglrelvalue"))
                {
                    // Wildcard relation values force a batch size of one, so loading for several
                    // files is refused.
                    if (HasRelationWithWildcards(dcSelected) && NumberOfMasterFiles > 1)
                    {
                        throw new SimpleException("Due to UBW limitations. Masterfiles that contain wildcards relations must be uploaded with a batch size of 1");
                    }
                    RemoveDuplicateRelValues(dcSelected);
                    emptySelectDataCarrier.PrimaryKeyOn("aglrelvalue");
                }

                return dcSelected;
            }
        }

        protected internal virtual void MergeRetrievedDataCarrier(DataCarrier dc)
        {
            CalvarenDataCarrier.Merge(dc);
        }

        protected internal virtual bool HasRelationWithWildcards(DataCarrier dc)
        {
            return dc.GetEntities<RelValueEntity>().Any(rv => rv.RelValue.Contains("*") || rv.AttValue.Contains("*"));
        }

        protected internal virtual void RemoveDuplicateRelValues(DataCarrier dc)
        {
            // Groups are enumerated lazily while rows are removed from the same carrier.
            IEnumerable<Guid> duplicateRels = dc.GetEntities<RelValueEntity>().GroupBy(rv => rv.RelId).Where(g => g.Count() > 1).Select(g => g.Key);
            foreach (Guid rel in duplicateRels)
            {
                // rel_id is a Guid, so putting it straight into the filter text cannot add quotes.
                Agresso.Types.IRow[] rv = dc.Select("aglrelvalue", $"rel_id = '{rel}'");
                // The loop stops at Length - 1, so the last row of each duplicated rel_id is kept
                // and the others are removed with their children.
                for (int i = 0; i < rv.Length - 1; i++)
                {
                    rv[i].RemoveRecursive();
                }
            }
        }

        /// <summary>
        /// Returns the corresponding entity if it's found in source there. otherwise it
        /// creates a new one and returns it instead.
        /// </summary>
        /// <param name="dataEntity"></param>
        /// <returns></returns>
        protected internal virtual IRow RetrieveEntity(IMasterFile dataEntity)
        {
            RowAdded = false;

            TempTableQuery query = GetFilterQuery(dataEntity);

            TEntity entity = CalvarenDataCarrier.SelectOne<TEntity>(query, false);

            if (entity == null)
            {
                // A requested update with no existing row becomes an insert here. HasInserts and
                // the autonumber pass then treat it as new.
                dataEntity.Operation = Operation.Insert;
                IRow newEntity = GetNewRow();
                return newEntity;
            }

            return entity;
        }

        protected virtual void RestoreIdBeforeAutonumbering(IMasterFile dataEntity, string originalKey)
        {
            dataEntity.SetNewId(originalKey);
        }

        /// <summary>
        /// Saves the external original id to one field in Agresso that allows the saving of strings to be compared when the callback happens.
        /// These values must be kept the same and the values can be retrieved using the OriginalId field of the corresponding entity.
        /// </summary>
        /// <param name="dataEntity">Current masterfile</param>
        /// <param name="entity">Agresso entity to be saved</param>
        protected internal virtual void SaveAutonumberingOriginalValue(IMasterFile dataEntity, TEntity entity)
        {
            // Only carriers that hold the entity's table get the OriginalId column. It is added
            // once, as a string.
            if (CalvarenDataCarrier.Contains(((RowBase)entity).InternalTableName))
            {
                if (!CalvarenDataCarrier.GetTable<TEntity>().ContainsColumn("originalId"))
                    CalvarenDataCarrier.GetTable<TEntity>().AddColumn("originalId", typeof(string));

                IField keyField = dataEntity.Fields.Where(f => f.AutoNumberingKeyField).FirstOrDefault();

                if (keyField != null)
                {
                    // If the row was unchanged in storage, AcceptChanges undoes the OriginalId
                    // edit, so that edit alone does not mark the row modified for saving.
                    bool rowIsNotModified = ((RowBase)entity).RowState == RowStateType.Storage;
                    entity.SetString("OriginalId", keyField.Value);

                    if (rowIsNotModified)
                        ((RowBase)entity).AcceptChanges();
                }
            }
            
        }

        /// <summary>
        /// Replaces the id of the master file with the title for a new row and returns the original id.
        /// </summary>
        /// <param name="dataEntity"></param>
        /// <returns></returns>
        protected virtual string HandleAutonumberingId(IMasterFile dataEntity)
        {
            string id = dataEntity.Id;
            // The id becomes the [NEW] title (44922), and the old id is handed back to the caller
            // for restoring.
            dataEntity.SetNewId(Agresso.Foundation.AppContext.Titles.GetTitle(44922, "[NEW]")); // New row

            return id;
        }

        protected virtual string ExtractErrors()
        {
            return Ctx.ExtractErrors(CalvarenDataCarrier);
        }

        /// <summary>
        /// Sets the addresses, relations and flexi fields to the entity
        /// </summary>
        /// <param name="dataEntity"></param>
        /// <param name="entity"></param>
        public void SetAddressesRelationsAndFlexiFields(IMasterFile dataEntity, TEntity entity)
        {
            AddressService?.SetRelations(dataEntity, entity);
            // Unlike the other services, this property always returns a new instance, so it is
            // never null. A new one is built on each access.
            DocumentArchiveService.SetRelations(dataEntity, entity);
            RelationService?.SetRelations(dataEntity, entity);

            FlexiFieldService?.SetFlexiFields(CalvarenDataCarrier,dataEntity, entity);
        }

        #region Pseudo relations

        private bool ValidateMenuId(string menuId)
        {
            Agresso.Interface.CommonExtension.IStatement query = Agresso.Interface.CommonExtension.CurrentContext.Database.CreateStatement();
            query.Assign("SELECT COUNT(*) FROM asysmenu WHERE menu_id = @menuId AND tree_type = 2");
            query["menuId"] = menuId;
            
            int rowCount = 0;
            Agresso.Interface.CommonExtension.CurrentContext.Database.ReadValue(query, ref rowCount);
            // Only menus with tree_type 2 count as valid.
            return rowCount > 0;
        }

        /// <summary>
        /// Loads all the necessary data to be compared with the received values from the source system
        /// </summary>
        private void LoadData()
        {
            EntityQuery query = null;
            DataCarrier dc = null;

            try
            {
                query = GetSelectQuery();

                if (query != null)
                {
                    dc = UseCaseSelect(query);
                    MergeRetrievedDataCarrier(dc);
                }

                string[] keys = Ctx.MasterFiles.Select(mf => mf.Id).ToArray();

                if (LoadFlexiFields)
                {
                    FlexiFieldService?.RetrieveValues(keys);
                }

                if (LoadRelations)
                {
                    RelationService?.RetrieveValues(keys);
                }

                AddressService?.RetrieveValues(keys);
            }
            catch (Exception exception)
            {
                Ctx.AddError(exception);
                // The list is cleared before the errors are added and again afterwards. The loop
                // then handles nothing, and the save is stopped by the recorded errors.
                Ctx.MasterFiles.Clear();

                //Something unexpected happened, AgressoDB is corrupt, remove masterFiles from processing
                if (exception is ICalvarenException == false)
                {
                    Ctx.AddError(new UnhandledException("Error while loading data", exception));
                    Ctx.AddError(new UnhandledException("AgressoDB is corrupt. See inner details.", exception));
                }

                Ctx.MasterFiles.Clear();
            }
        }

        private bool CheckErrorsBeforeSave()
        {
            if (CalvarenDataCarrier.HasErrors)
            {
                string messages = Ctx.ExtractErrors(CalvarenDataCarrier);
                Ctx.AddError(new Exception(messages));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Build the part of the WHERE clause for a SELECT statement that provides the filter by a field in the table.
        /// Filters by an unique field.
        /// </summary>
        /// <param name="fieldName">The field to filter the query</param>
        /// <returns></returns>
        private string RetrieveMultipleIdFilter(string fieldName, Type fieldType)
        {
            // Single throws when a file lacks the field or has it twice. Quotes are doubled before
            // the key is put into the SQL text.
            IEnumerable<string> multipleKeys = Ctx.MasterFiles
                                                .Select(m => m.Fields.Single(f => f.FieldName == fieldName).GetStringValue()?.Replace("'", "''"))
                                                .Distinct();

            if (fieldType == typeof(DateTime))
            {
                //for dates, we need to modify the date format so we can have a match with the filters in the us/ue
                //in case of an error with the dates, please use the same culture as the one used in the Agresso UI.
                string dateFormat = DatabaseContext.Current.Info.Provider == DatabaseProviderType.SqlServer ? "yyyy-MM-dd" : "yyyyMMdd";

                // For dates, only update files add keys. This replaces the list built above, and
                // an all-insert batch gives an empty list.
                multipleKeys = Ctx.MasterFiles
                    .Where(m => m.Operation == Operation.Update)
                    .Select(m => ((DateTime)m.Fields.Single(f => f.FieldName == fieldName).Value).ToString(dateFormat));

                if (DatabaseContext.Current.Info.Provider == DatabaseProviderType.SqlServer && multipleKeys.Any())
                    return $"(Date '{string.Join("', Date '", multipleKeys)}')"; //in case of a SQL Server DB, dates need to start with a "Date" part
            }
            //otherwise, we surround the filter with a "'"
            return $"('{string.Join("','", multipleKeys)}')";
        }

        protected virtual string GetIdFilter()
        {
            IField[] keyFields = Ctx.MasterFiles.First().Fields.Where(f => f.KeyField).ToArray();
            // An entity must have exactly one key field. With none, First throws.
            if (keyFields.Length > 1) throw new Exception("Too many key fields on the masterfile, specify it");
            return GetIdFilter(keyFields.First().FieldName);
        }

        protected internal string GetIdFilter(string fieldName)
        {
            // If the first file has no value for the field, the filter is ('') and matches no real
            // key.
            if (!Ctx.MasterFiles.First().HasFieldWithValue(fieldName)) return "('')";
            Type fieldType = Ctx.MasterFiles.First().Fields.First(f => f.FieldName == fieldName).FieldType;
            return RetrieveMultipleIdFilter(fieldName, fieldType);
        }
        #endregion

        /// <summary>
        /// Save the internal data carrier
        /// </summary>
        /// <returns></returns>
        protected internal bool SaveRegisters()
        {
            bool saved;

            // Each step narrows saved with a non-short-circuit &. Later hooks still run, but once
            // it is false it stays false.
            if ((saved = BeforeSave()))
            {
                try
                {
                    if (!CheckErrorsBeforeSave())
                        return false;

                    // Numbers are drawn before the save and the counters are restored right after
                    // it. If the save throws, the catch returns without restoring them.
                    HandleAutonumbering(Ctx.Client);

                    saved = saved & UseCaseSave();

                    RestoreAutoNumberCounters(Ctx.Client);

                    JustAfterSave(saved);

                    // Documents are archived only when the main save succeeded.
                    if (saved)
                        saved = saved & DocumentArchiveService.SaveDocumentArchive();

                    saved = saved & PostSave(saved);
                }
                catch(Exception ex)
                {
                    Ctx.AddError(ex);
                    return false;
                }
                
                // An error text is built from the carrier only when a save step failed without
                // throwing.
                if (!saved)
                {
                    string messages = ExtractErrors();
                    Ctx.AddError(new Exception(messages));
                }
            }

            return saved;
        }

        #region Flexi fields

        internal TAttId AttrId => new TAttId(Ctx.Client, Ctx.MasterFiles.First().AttributeId);

        private IFlexiFieldGeneric flexiFieldGeneric => _flexiFieldGeneric.Value;

        #endregion

        #region Autonumbering

        protected string[] TableNames => Ctx.MasterFiles.SelectMany(mf => mf.FlexiGroups).GroupBy(mf => mf.FlexiGroupName)
                                          .Select(mf => flexiFieldGeneric.GetFlexiTableName(mf.Key)).ToArray();

        private IAutoNumberGenerator autoNumberGenerator => _autoNumberGenerator.Value;
        
        /// <summary>
        /// Restore the counters for the autonumber serie id 
        /// </summary>
        /// <param name="client"></param>
        protected virtual void RestoreAutoNumberCounters(string client)
        {
            AutoNumberHandler.RestoreCounters(client);
        }
        
        protected virtual void SetAutonumberIdOnMainAndRelatedEntities(TEntity entity, string autoNumber, IMasterFile dataEntity)
        {
            
        }

        /// <summary>
        /// Gets the autonumber ids before the save.
        /// </summary>
        /// <param name="client"></param>
        protected virtual void GetAutoNumbersBeforeSave(string client)
        {
            AutoNumberHandler.GetAutoNumbersBeforeSave(CalvarenDataCarrier.Get<IdHeaderEntity>().NoSeriesId, Ctx.MasterFiles.First().AttributeId, client);
        }
        protected virtual void HandleAutonumbering(string client)
        {
            if (HasAutoNumbering && !String.IsNullOrEmpty(AutoNumberField) && !String.IsNullOrEmpty(AutoNumberEntityTable))
            {
                // A default series is picked only for attributes outside workflow.
                if (!CalvarenContext.AttributeDefinitions[Ctx.MasterFiles.First().Attribute].IsInWorkflow)
                {
                    GetDefaultAutonumberSeries();
                }
                GetAutoNumbersBeforeSave(client);

                foreach (IMasterFile dataEntity in Ctx.MasterFiles.Where(m => m.Operation == Operation.Insert))
                {
                    // Matches rows whose AutoNumberField still holds the incoming id, with quotes
                    // doubled. Inserts that were not found are skipped.
                    TEntity entity = CalvarenDataCarrier.SelectOne<TEntity>(AutoNumberField + " = '" + dataEntity.Id?.Replace("'", "''") + "'");
                    if (entity == null) continue;
                    DataCarrier values = GetRelationValueCarrier(CalvarenDataCarrier, dataEntity.Id);
                    string autoNumber = GetNewAutonumberId(values, entity);
                    // The address and flexi rows linked by the old id are moved to the new number
                    // so they stay attached after the key changes.
                    foreach (AddressEntity detailEntity in entity.Details<AddressEntity>())
                    {
                        detailEntity.DimValue = autoNumber;
                    }
                    foreach (IRow flexiEntity in TableNames.SelectMany(tableName => CalvarenDataCarrier.GetRows(tableName).Where(row => row.GetString("dim_value") == dataEntity.Id)))
                    {
                        flexiEntity.SetString("dim_value", autoNumber);
                    }

                    SetAutonumberIdOnMainAndRelatedEntities(entity, autoNumber, dataEntity);
                }
            }
        }

        /// <summary>
        /// Generates a new autonumbering serie for the ongoing masterfile.
        /// </summary>
        protected virtual void GetDefaultAutonumberSeries()
        {
            autoNumberGenerator.GetListServiceAndSetFirstItemAsDefaultSerie(AttrId, CalvarenDataCarrier);
        }
        /// <summary>
        /// Reads the first master file's attribute, so it throws on an empty batch. This is why
        /// BeforeStartParsing checks HasInserts first.
        /// </summary>
        protected virtual bool HasAutoNumbering => autoNumberGenerator.HasAutonumberSerie(new TAttId(Ctx.Client, Ctx.MasterFiles.First().AttributeId));

        protected internal virtual DataCarrier GetRelationValueCarrier(DataCarrier dc, string id)
        {
            DataCarrier values = new DataCarrier();
            // For relation values the match is on att_value; for other entity types it is on the
            // autonumber field itself.
            Agresso.Types.IRow[] result = dc.GetEntities(AutoNumberRelationEntity, false).Where(e => ((RowBase)e).GetValue(AutoNumberRelationEntity == typeof(RelValueEntity) ? "att_value" : AutoNumberField).ToString() == id).ToArray();
            values.Merge(result);
            return values;
        }

        protected virtual string GetNewAutonumberId(DataCarrier values, TEntity entity)
        {
            string autoNumber = autoNumberGenerator.GetNewId(AttrId, CalvarenDataCarrier.Get<IdHeaderEntity>(), values);
            int index = CalvarenDataCarrier.GetEntities<TEntity>().IndexOf(entity);
            // Take(index + 1) limits the check to the first index + 1 new rows. Because the index
            // counts all entities while only new ones are kept, the window is a count, not an
            // exact position.
            TEntity[] entities = CalvarenDataCarrier.GetEntities<TEntity>().Where(candidate => ((RowBase)candidate).RowState == RowStateType.New).Take(index + 1).ToArray();
            // Keep drawing until the number isn't already held by another new row at or before
            // this one, unless this entity already carries it. Only new rows up to this entity's
            // position are checked, so a clash with a later new row goes undetected here.
            while (entities.Any(other => ((RowBase)other)[AutoNumberField].ToString() == autoNumber) && ((RowBase)entity)[AutoNumberField].ToString() != autoNumber)
            {
                autoNumber = autoNumberGenerator.GetNewId(AttrId, CalvarenDataCarrier.Get<IdHeaderEntity>(), values);
            }
            return autoNumber;
        }
        #endregion
    }
}
