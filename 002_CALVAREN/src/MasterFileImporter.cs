using Agresso.Driver.Database;
using Agresso.Foundation;
using Agresso.Interface.CommonExtension;
using Agresso.Interface.Fundamentals.Attributes;
using Agresso.Interface.Fundamentals.FlexiFields;
using Agresso.Meta;
using Agresso.Types;
using CALVAREN.Common;
using CALVAREN.Common.CommonStructures;
using CALVAREN.Common.Context;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.Base;
using System;
using System.Collections.Generic;
using System.Linq;

internal abstract partial class MasterFileImporter<TUseCase, TEntity> : MasterFileEntityAdapter<TUseCase, TEntity> where TUseCase : Agresso.Foundation.IUseCase where TEntity : EntityBase, IRow
{
    private bool _useDatabaseContext;
    private readonly Lazy<IAutoNumberGenerator> _autoNumberGenerator;
    private readonly Lazy<IFlexiFieldGeneric> _flexiFieldGeneric =
        ObjectFactory.CreateInstanceLazy<IFlexiFieldGeneric>();

    internal MasterFileImporter(CalvarenServiceContext context) : base(context)
    {
        _autoNumberGenerator = new Lazy<IAutoNumberGenerator>(() =>
        {
            IAutoNumberGenerator generator = ObjectFactory.CreateInstance<IAutoNumberGenerator>();
            // The generator is created and initialised on first use, with the subclass id and
            // dimension fields and the menu id that is current at that moment.
            generator.Init(GetIdField(), GetDimensionField(), Agresso.Foundation.AppContext.Request.MenuId);
            return generator;
        });
    }

    /// <summary>
    ///     Indicates if the flexi field values of the masterfiles are loaded.
    /// </summary>
    /// <returns>True by default</returns>
    protected internal virtual bool UseMulticomponent()
    {
        return true;
    }

    /// <summary>
    ///     Indicates if the attachment values of the masterfiles are loaded.
    /// </summary>
    /// <returns>True by default</returns>
    protected internal virtual bool UseAttributesAndWildcards()
    {
        return true;
    }

    /// <summary>
    ///     Indicates if the use case supports autonumbering with more than one masterfile.
    /// </summary>
    /// <returns>False by default</returns>
    protected internal virtual bool IsAutonumberEnabled()
    {
        return false;
    }

    protected internal virtual AssetBookSaverBase CreateAttachmentHandler()
    {
        return null;
    }

    protected internal virtual AddressImport CreateWildcardQuery()
    {
        return null;
    }

    protected internal virtual FlexiFieldManager<TUseCase, TEntity> CreateEntityFactory()
    {
        return null;
    }

    protected internal virtual DocumentArchiveHandler CreateRowLoader()
    {
        return new DocumentArchiveHandler(GetServiceContext(), GetDataCarrier(), null);
    }

    protected internal virtual int GetNumberofMasterFilesToHandle()
    {
        return GetServiceContext().MasterFiles.Count;
    }

    protected bool UseDatabaseContext()
    {
        return _useDatabaseContext;
    }

    private void SetUseDatabaseContext(bool value)
    {
        _useDatabaseContext = value;
    }

    /// <summary>
    ///     Gets the relation Type dependant on TEntity type
    /// </summary>
    /// <returns>The type of the related entities</returns>
    protected virtual Type RelatedEntityType()
    {
        return typeof(RelValueEntity);
    }

    protected virtual string GetIdField()
    {
        return string.Empty;
    }

    protected virtual string GetDimensionField()
    {
        return string.Empty;
    }

    protected bool HasDocumentArchiveRelation()
    {
        return GetServiceContext().MasterFiles.Any(x => x.RelatedMasterFiles.Any(y => y.MasterFileName == "DocumentArchive"));
    }

    protected bool HasInsertOperations()
    {
        return GetServiceContext().MasterFiles.Any(x => x.Operation == Operation.Insert);
    }

    /// <summary>
    ///     Parses all the masterfiles, loads the values stored in the DataCarrier
    ///     and saves them.
    /// </summary>
    internal void SaveUpdate()
    {
        string masterFileName = GetServiceContext().MasterFiles.First().MasterFileName;
        string dbContextInfo = CalvarenContext.SystemSetupValues["CALVAREN_DBCONTEXT"]
            .FirstOrDefault(x => string.Equals(x.Text1, masterFileName, StringComparison.OrdinalIgnoreCase))?.Text2;
        if (dbContextInfo != null)
        {
            GetServiceContext().AddMessage(
                $"System setup value 'CALVAREN_DBCONTEXT' for Master File {masterFileName}, with value: {dbContextInfo}");
        }
        // The flag is read from the same comparison that opens the scope below, so
        // UseDatabaseContext() reports whether that scope is active.
        SetUseDatabaseContext(dbContextInfo == "1");

        // A DataControlScope is opened only when the CALVAREN_DBCONTEXT setup value for this master
        // file is exactly "1". Any other value, or a missing entry, makes the using statement
        // receive null and open no scope.
        using (dbContextInfo == "1" ? new DataControlScope() : null)
        {
            if (BeforeStartParsing())
            {
                GetEmptyDataCarrier();
                LoadData();
                // The menu id is looked up per master file name, ignoring case, as with
                // CALVAREN_DBCONTEXT. A null or empty value means no data control is applied.
                string menuIdInfo = CalvarenContext.SystemSetupValues["CALVAREN_DC_MENUID"]
                    .FirstOrDefault(x => string.Equals(x.Text1, masterFileName, StringComparison.OrdinalIgnoreCase))?.Text2;

                if (!string.IsNullOrEmpty(menuIdInfo))
                {
                    GetServiceContext().AddMessage(
                        $"Data Control applied: Master File: [{masterFileName}], MenuID: [{menuIdInfo}]");

                    // An unknown menu stops the whole import before any master file is handled or
                    // saved, leaving only the error.
                    if (!ValidateMenuId(menuIdInfo))
                    {
                        GetServiceContext().AddError("The MenuID value for the parameter CALVAREN_DC_MENUID does not correspond to a valid WEB menu. Please verify that the MenuID exists.");
                        return;
                    }
                }

                // All handling, saving and key collection run inside the menu's application
                // context, so data control applies to the save as well as to the mapping.
                using (!string.IsNullOrEmpty(menuIdInfo) ? new ScopedApplicationContext(menuIdInfo) : null)
                {
                    // Each master file is paired with its zero-based position in the import, which
                    // is passed on as the counter.
                    foreach (Pair<int, IMasterFile> pair in GetServiceContext().MasterFiles
                                 .Select((masterFile, index) => new Pair<int, IMasterFile>(index, masterFile)))
                    {
                        HandleMasterFile(pair.First, pair.value);
                    }
                    SaveRegisters();
                    // Keys are reported in the order of the master file Id, not in import order.
                    SaveAllMasterFilesIds(GetServiceContext().MasterFiles.OrderBy(x => x.Id).ToArray());
                    // The current master file is cleared so that no later caller sees the last
                    // handled one.
                    SetMasterFile(null);
                }
            }
        }
    }

    internal virtual void HandleMasterFile(int counter, IMasterFile masterFile)
    {
        // The current master file and the per-record flags are reset before each record, so state
        // from the previous record does not carry over.
        SetMasterFile(masterFile);
        ValueChanged = false;
        SuppressSetModified = false;
        SkipValidation = false;
        try
        {
            // TEntity must have a constructor that takes an IRow. The row is either new or taken
            // from the loaded carrier (see GetRow).
            TEntity entity = (TEntity)Activator.CreateInstance(typeof(TEntity), GetRow(GetMasterFile()));
            // The original key is stored before mapping, so that it can still be matched after
            // autonumbering replaces the id.
            SaveAutonumberingOriginalValue(GetMasterFile(), entity);
            BeforeHandleMasterfile(GetMasterFile(), entity);
            MapToEntity(GetMasterFile(), entity);
            CallCustomRelationServices(GetMasterFile(), entity);
            SetAddressesRelationsAndFlexiFields(GetMasterFile(), entity);
            AfterHandleMasterfile(GetMasterFile(), entity);
        }
        catch (Exception ex)
        {
            GetServiceContext().AddError(ex);
        }
    }

    ///<summary>Method that will be called before handling the masterfile information</summary>
    ///<param name="masterFile">IMasterFile to be handled</param>
    ///<param name="entity">Entity of type T to allow for entity modification</param>
    protected internal virtual void BeforeHandleMasterfile(IMasterFile masterFile, TEntity entity)
    {
    }

    ///<summary>Method that will be called after handling the masterfile information</summary>
    ///<param name="masterFile">IMasterFile to be handled</param>
    ///<param name="entity">Entity of type T to allow for entity modification</param>
    protected internal virtual void AfterHandleMasterfile(IMasterFile masterFile, TEntity entity)
    {
    }

    protected internal virtual void SaveAutonumberingOriginalValue(IMasterFile masterFile, TEntity entity)
    {
        //Modifying Table to allow for originalId save
        if (GetDataCarrier().Contains(entity.InternalTableName))
        {
            if (!GetDataCarrier().GetTable<TEntity>().ContainsColumn("originalId"))
            {
                GetDataCarrier().GetTable<TEntity>().AddColumn("originalId", typeof(string));
            }
            IField field = masterFile.Fields.FirstOrDefault(x => x.AutoNumberingKeyField);
            if (field != null)
            {
                // The row state is read before the value is set, because setting a value changes
                // it.
                bool isTemp = entity.RowState == RowStateType.Temporary;
                entity.SetString("OriginalId", field.Value);
                // A temporary row is accepted again after OriginalId is set, so that storing the
                // original key does not by itself change the row's state.
                if (isTemp)
                {
                    entity.AcceptChanges();
                }
            }
        }
    }

    /// <summary>
    /// Save the Id of the masterfile so it can be returned in the datacarrier
    /// </summary>
    /// <param name="masterFile">MasterFile with the Id to save</param>
    protected internal virtual void SaveMasterFileId(IMasterFile masterFile)
    {
        SetSavedIds(masterFile);
    }

    /// <summary>
    /// Save the ids of all the masterfiles so they can be returned in the datacarrier
    /// </summary>
    /// <param name="masterFiles">All the masterfiles to save</param>
    protected internal virtual void SaveAllMasterFilesIds(IMasterFile[] masterFiles)
    {
        GetServiceContext().SavedInformation = new SaveUpdateStructure { MasterFileName = CollectionHelpers.ArrayFirstOrDefault<IMasterFile>(masterFiles)?.MasterFileName };
        foreach (IMasterFile masterFile in masterFiles)
        {
            SaveMasterFileId(masterFile);
        }
    }

    /// <summary>
    /// Sets the autonumbering key information of the masterfile into the SaveUpdateStructure of the Service
    /// </summary>
    /// <param name="masterFile">The masterfile with the key information to save</param>
    internal virtual void SetSavedIds(IMasterFile masterFile)
    {
        foreach (IField field in masterFile.Fields.Where(x => x.AutoNumberingKeyField))
        {
            GetServiceContext().SavedInformation.MasterFileKeys.Add(new MasterFileKeys { KeyFieldName = field.FieldName, KeyFieldOldValue = field.GetStringValue(), KeyFieldNewValue = GetNewValue(field) });
        }
    }

    private string GetNewValue(IField field)
    {
        RowBase row = GetAutonumberingEntityByOriginalValue(field.GetStringValue());
        // An empty string is returned when no row in the carrier carries this original id.
        return row == null ? string.Empty : row.GetValue(field.DatabaseName).ToString() ?? string.Empty;
    }

    /// <summary>
    ///     Gives back the coincidence of the autonumbering 
    /// </summary>
    /// <param name="originalValue">The original value passed by the Masterfile</param>
    /// <returns>The entity that holds the original value, null if the entity is not in the DataCarrier</returns>
    private TEntity GetAutonumberingEntityByOriginalValue(string originalValue)
    {
        TempTableQuery query = new TempTableQuery().AppendExpression(
        "OriginalId", TempTableOperator.Equals, originalValue);
        return GetDataCarrier().SelectOne<TEntity>(query, false);
    }

    /// <summary>
    ///     Method executed before saving the BusinessProcess in SaveRegisters
    /// </summary>
    /// <returns>True if controls before saving are clear, false otherwise</returns>
    protected internal virtual bool BeforeSave()
    {
        return !GetServiceContext().HasErrors();
    }

    /// <summary>
    ///     Checks that inserts with autonumbering are uploaded with a batch size of 1.
    /// </summary>
    /// <returns>True if no validation was triggered, false otherwise</returns>
    protected internal virtual bool BeforeStartParsing()
    {
        // Inserts on an attribute with an autonumber series need a batch size of 1 unless the use
        // case enables multi-record autonumbering.
        if (HasInsertOperations() && IsEnabledByDefault() && !IsAutonumberEnabled()
            && GetNumberofMasterFilesToHandle() > 1)
        {
            GetServiceContext().AddError(new Exception("Batch size must be set to 1"));
            return false;
        }
        return true;
    }

    protected internal virtual bool PostSave(bool saveSucceeded)
    {
        return true;
    }

    /// <summary>
    ///     Method called just after saving the registers in the SaveRegisters method.
    ///     Used for methods that need to be executed just after the save operation has
    ///     been performed.
    /// </summary>
    protected internal virtual void JustAfterSave(bool saveSucceeded)
    {
    }

    ///<summary>Method to call relational services. It is executed altough the masterfile doesn't have related masterfiles</summary>
    ///<param name="masterFile">IMasterFile to be handled</param>
    ///<param name="entity">Entity of type T to allow for relation modification</param>
    protected internal virtual void CallCustomRelationServices(IMasterFile masterFile, TEntity entity)
    {
    }

    /// <summary>
    /// Method to map the properties of the masterfile to the object. Masterfile
    /// always first priority.
    /// </summary>
    /// <param name="masterFile">IMasterFile to be handled</param>
    /// <param name="entity">Entity of type T to allow for relation modification</param>
    protected internal virtual void MapToEntity(IMasterFile masterFile, TEntity entity)
    {
        entity["client"] = GetClient();
    }

    /// <summary>
    ///     Method to get the row of type T or create a new one using the Masterfile operation
    /// </summary>
    /// <param name="masterFile">IMasterfile to be handled</param>
    /// <returns></returns>
    protected internal virtual IRow GetRow(IMasterFile masterFile)
    {
        return masterFile.Operation == Operation.Insert
            ? GetNewRow()
            : RetrieveEntity(masterFile);
    }

    /// <summary>
    ///     Gets the query to retrieve all the masterfiles information
    /// </summary>
    /// <returns>Query to be used in the use case select</returns>
    protected internal virtual EntityQuery GetSelectQuery()
    {
        throw new Exception("GetSelectQuery method not implemented");
    }

    /// <summary>
    ///     Gets the query to filter the DataCarrier information
    /// </summary>
    /// <param name="masterFile">Instance of the masterfile to get per parameters</param>
    /// <returns>Query to apply when iterating through the masterfile instances</returns>
    protected internal virtual TempTableQuery GetFilterQuery(IMasterFile masterFile)
    {
        throw new Exception("GetFilterQuery method not implemented");
    }

    /// <summary>
    ///     Invokes UBW Select of the current use case (TUseCase), using the query that has been built in the related handler.
    /// </summary>
    /// <param name="query">The query to be executed as Select in UBW</param>
    /// <returns>The retrieved DataCarrier content</returns>
    protected internal virtual DataCarrier UseCaseSelect(EntityQuery query)
    {
        TUseCase useCase = GetUseCase();
        // The empty carrier is used as the template for the select. Its aglrelvalue primary key is
        // switched off so that duplicate relation rows can be loaded.
        DataCarrier carrier = useCase.GetEmpty((ClientContext)GetServiceContext().Client);
        if (carrier.Contains("aglrelvalue"))
        {
            carrier.PrimaryKeyOff("aglrelvalue");
        }
        using (new SuperSessionScope())
        {
            // The use case is fetched again inside the super session scope, so the select runs
            // under that scope.
            useCase = GetUseCase();
            DataCarrier dataCarrierRetrieved = useCase.Select((ClientContext)GetClient(), query, carrier);
            if (carrier.Contains("aglrelvalue"))
            {
                // Wildcard relations together with more than one master file abort the load.
                if (HasRelationWithWildcards(dataCarrierRetrieved) && GetNumberofMasterFilesToHandle() > 1)
                {
                    throw new ImportException("Due to UBW limitations. Masterfiles that contain wildcards relations must be uploaded with a batch size of 1");
                }
                RemoveDuplicateRelValues(dataCarrierRetrieved);
                // The primary key is switched back on only after the duplicates are removed, since
                // it could not be restored while they remained.
                carrier.PrimaryKeyOn("aglrelvalue");
            }
            return dataCarrierRetrieved;
        }
    }

    protected internal virtual void MergeRetrievedDataCarrier(DataCarrier retrievedCarrier)
    {
        GetDataCarrier().Merge(retrievedCarrier);
    }

    protected internal virtual bool HasRelationWithWildcards(DataCarrier carrier)
    {
        return carrier.GetEntities<RelValueEntity>().Any(x => x.RelValue.Contains("*") || x.AttValue.Contains("*"));
    }

    protected internal virtual void RemoveDuplicateRelValues(DataCarrier carrier)
    {
        IEnumerable<IGrouping<Guid, RelValueEntity>> groupedRelValues = carrier.GetEntities<RelValueEntity>().GroupBy(x => x.RelId).Where(x => x.Count() > 1);

        // Rows are grouped by rel_id; every row but the last one returned by the select is removed
        // recursively, so exactly one row per rel_id survives. A group of three rows loses two.
        foreach (var groupedRelValue in groupedRelValues.Select(x => x.Key))
        {
            var rowsToMerge = carrier.Select("aglrelvalue", $"rel_id = '{groupedRelValue}'");
            for (var i = 0; i < rowsToMerge.Length - 1; i++)
            {
                rowsToMerge[i].RemoveRecursive();
            }
        }
    }

    /// <summary>
    ///     Retrieves the entity specified by GetFilterQuery from the DataCarrier. If it doesn't exist,
    ///     the masterfile is turned into an insert and a new row is created.
    /// </summary>
    /// <param name="masterFile">Parameter to create the query</param>
    /// <returns>The entity retrieved if exists already, a new row otherwise</returns>
    protected internal virtual IRow RetrieveEntity(IMasterFile masterFile)
    {
        SuppressSetModified = false;
        TempTableQuery query = GetFilterQuery(masterFile);
        TEntity entity = GetDataCarrier().SelectOne<TEntity>(query, false);
        if (entity == null)
        {
            // An update whose entity is not found is turned into an insert. This also makes the
            // record count as an insert for autonumbering.
            masterFile.Operation = Operation.Insert;
            return GetNewRow();
        }
        return entity;
    }

    /// <summary>
    /// Restores the Master File Id when autonumbering was going to be applied
    /// </summary>
    /// <param name="masterFile">The MasterFile whose Id needs to be restored</param>
    /// <param name="newId">The desired Id to set into the masterfile</param>
    protected virtual void RestoreIdBeforeAutonumbering(IMasterFile masterFile, string newId)
    {
        masterFile.SetNewId(newId);
    }

    /// <summary>
    /// Sets the Masterfile Id to the placeholder for a new Id from UBW
    /// </summary>
    /// <param name="masterFile">Masterfile whose Id will be stored for future use</param>
    /// <returns>The Id of the Masterfile stored</returns>
    protected virtual string HandleAutonumberingId(IMasterFile masterFile)
    {
        string receivedId = masterFile.Id;
        // The id is replaced by the "[NEW]" placeholder title. The received id is returned so the
        // caller can restore it later.
        masterFile.SetNewId(Agresso.Foundation.AppContext.Titles.GetTitle(44922, "[NEW]"));
        return receivedId;
    }

    /// <summary>
    ///     Collects the errors of the execution in a string, to transfer to the SaveRegisters method
    /// </summary>
    /// <returns>String with all the errors that occurred</returns>
    protected virtual string ExtractErrors()
    {
        return GetServiceContext().ExtractErrors(GetDataCarrier());
    }

    /// <summary>
    /// Calls the services to set relations, flexi fields and addresses
    /// </summary>
    /// <param name="masterFile">The master file with the data</param>
    /// <param name="entity">The entity with the same data to set the relations on</param>
    public void SetAddressesRelationsAndFlexiFields(IMasterFile masterFile, TEntity entity)
    {
        CreateWildcardQuery()?.SetRelations(masterFile, entity);
        CreateRowLoader().SetRelations(masterFile, entity);
        CreateAttachmentHandler()?.SetRelations(masterFile, entity);
        CreateEntityFactory()?.SetFlexiFields(GetDataCarrier(), masterFile, entity);
    }

    private bool ValidateMenuId(string menuIdInfo)
    {
        var menuCount = 0;
        var sql = CurrentContext.Database.CreateStatement();
        // Only menus with tree_type 2 count as valid. The menu id is passed as a bound parameter.
        sql.Assign("SELECT COUNT(*) FROM asysmenu WHERE menu_id = @menuId AND tree_type = 2");
        sql["menuId"] = menuIdInfo;
        CurrentContext.Database.ReadValue(sql, ref menuCount);

        return menuCount > 0;
    }

    private void LoadData()
    {
        try
        {
            EntityQuery query = GetSelectQuery();
            if (query != null)
            {
                DataCarrier retrievedCarrier = UseCaseSelect(query);
                MergeRetrievedDataCarrier(retrievedCarrier);
            }
            string[] ids = GetServiceContext().MasterFiles.Select(x => x.Id).ToArray();
            if (UseMulticomponent())
            {
                CreateEntityFactory()?.RetrieveValues(ids);
            }
            if (UseAttributesAndWildcards())
            {
                CreateAttachmentHandler()?.RetrieveValues(ids);
            }
            CreateWildcardQuery()?.RetrieveValues(ids);
        }
        catch (Exception ex)
        {
            GetServiceContext().AddError(ex);
            // After a load failure the master file list is emptied, so that nothing is handled or
            // saved. The clear is done twice; the second call finds the list already empty.
            GetServiceContext().MasterFiles.Clear();
            // A DataLoadException is reported as it is. Any other exception also adds two
            // CorruptDatabaseException errors that wrap it.
            if (!(ex is DataLoadException))
            {
                GetServiceContext().AddError(new CorruptDatabaseException("Error while loading data", ex));
                GetServiceContext().AddError(new CorruptDatabaseException("AgressoDB is corrupt. See inner details.", ex));
            }
            GetServiceContext().MasterFiles.Clear();
        }
    }

    private bool CheckErrorsBeforeSave()
    {
        if (GetDataCarrier().HasErrors)
        {
            string errors = GetServiceContext().ExtractErrors(GetDataCarrier());
            GetServiceContext().AddError(new Exception(errors));
            return false;
        }
        return true;
    }

    private string RetrieveMultipleIdFilter(string fieldName, Type fieldType)
    {
        // Single() throws when a master file has the field missing or more than once. Distinct()
        // collapses repeated ids into one.
        IEnumerable<string> ids = GetServiceContext().MasterFiles
            .Select(x => x.Fields.Single(field => field.FieldName == fieldName).GetStringValue())
            .Distinct();
        if (fieldType == typeof(DateTime))
        {
            bool isOracle = DatabaseContext.Current.Info.Provider == DatabaseProviderType.Oracle;
            string dateFormat = isOracle ? "yyyy-MM-dd" : "yyyyMMdd";
            // For dates only update records are used, which replaces the list above. The values
            // are formatted as yyyy-MM-dd on Oracle and as yyyyMMdd otherwise.
            ids = GetServiceContext().MasterFiles
                .Where(x => x.Operation.GetValueOrDefault() == Operation.Update)
                .Select(x => ((DateTime)x.Fields.Single(field => field.FieldName == fieldName).Value).ToString(dateFormat));
            if (DatabaseContext.Current.Info.Provider == DatabaseProviderType.Oracle && ids.Any())
            {
                // On Oracle the filter uses date literals, for example (Date '2020-01-31', Date
                // '2020-02-01'). The date branch does not escape quotes.
                return "(Date '" + string.Join("', Date '", ids) + "')";
            }
        }
        // Single quotes are doubled so that each value stays one SQL literal, for example O'Neil
        // becomes ('O''Neil').
        return "('" + string.Join("','", ids.Select(x => x?.Replace("'", "''"))) + "')";
    }

    protected virtual string GetIdFilter()
    {
        IField[] keyFields = GetServiceContext().MasterFiles.First().Fields.Where(x => x.KeyField).ToArray();
        // Only one key field is supported. With no key field, First() throws.
        if (keyFields.Length > 1)
        {
            throw new Exception("Too many key fields on the masterfile, specify it");
        }
        return GetIdFilter(keyFields.First().FieldName);
    }

    protected internal string GetIdFilter(string fieldName)
    {
        // When the first master file has no value for the field, the filter is ('').
        if (!GetServiceContext().MasterFiles.First().HasFieldWithValue(fieldName))
        {
            return "('')";
        }
        Type fieldType = GetServiceContext().MasterFiles.First().Fields.First(x => x.FieldName == fieldName).FieldType;
        return RetrieveMultipleIdFilter(fieldName, fieldType);
    }

    protected internal bool SaveRegisters()
    {
        bool result = BeforeSave();
        if (result)
        {
            try
            {
                if (!CheckErrorsBeforeSave())
                {
                    return false;
                }
                // Autonumbering runs just before the save, and the counters are restored right
                // after it. If the save throws, the restore is skipped.
                HandleAutonumbering(GetServiceContext().Client);
                result &= UseCaseSave();
                RestoreAutoNumberCounters(GetServiceContext().Client);
                JustAfterSave(result);
                if (result)
                {
                    // Document bins are saved only after a successful save.
                    result &= CreateRowLoader().SaveDocumentBins();
                }
                // PostSave always runs, and any false result turns the whole result false.
                result &= PostSave(result);
            }
            catch (Exception ex)
            {
                GetServiceContext().AddError(ex);
                return false;
            }
            // A failed save adds one error that collects all the carrier errors.
            if (!result)
            {
                string errors = ExtractErrors();
                GetServiceContext().AddError(new Exception(errors));
            }
        }
        return result;
    }

    /// <summary>
    ///     Retrieves the attribute information of the masterfiles.
    /// </summary>
    /// <returns>
    ///     Basic attribute information.
    /// </returns>
    internal TAttId GetAttributeInformation()
    {
        return new TAttId(GetServiceContext().Client, GetServiceContext().MasterFiles.First().AttributeId);
    }

    /// <summary>
    ///     Retrieves the flexi field information for the different usecases.
    /// </summary>
    /// <returns>
    ///     Flexi Fields Information
    /// </returns>
    private IFlexiFieldGeneric FlexiFieldGeneric => _flexiFieldGeneric.Value;

    /// <summary>
    ///     Retrieves the flexi field table names used, depending on the masterFiles loaded.
    /// </summary>
    /// <returns>
    ///     Flexi tables names
    /// </returns>
    protected string[] GetFlexiFieldGroups()
    {
        IEnumerable<IFlexiGroup> flexiGroups = GetServiceContext().MasterFiles.SelectMany(x => x.FlexiGroups);
        // Each flexi group name is resolved once, even when many master files share it.
        return flexiGroups.GroupBy(y => y.FlexiGroupName)
            .Select(z => FlexiFieldGeneric.GetFlexiTableName(z.Key)).ToArray();
    }

    /// <summary>
    ///     Gets the autonumber generator instance, needed for autonumbering
    /// </summary>
    /// <returns>
    ///     AutonumberGenerator instance
    /// </returns>
    private IAutoNumberGenerator AutoNumberGenerator => _autoNumberGenerator.Value;

    /// <summary>
    ///     Restores the autonumber counters back to their original values after the import
    /// </summary>
    /// <param name="client">Client needed for the reversion of the autonumbering</param>
    protected virtual void RestoreAutoNumberCounters(string client)
    {
        AutonumberCounters.RestoreAutoNumberSerie(client);
    }

    /// <summary>
    ///     Sets the new obtained autonumber to the MasterFile and the related entities.
    /// </summary>
    /// <remarks>
    ///     Method left empty, needs to be overriden by the use cases
    /// </remarks>
    /// <param name="mainEntity">Main entity of the usecase</param>
    /// <param name="newId">New Id to assign</param>
    /// <param name="masterFile">Masterfile that allows to access the old Id</param>
    protected virtual void SetAutonumberIdOnMainAndRelatedEntities(
        TEntity mainEntity, string newId, IMasterFile masterFile)
    {
    }

    /// <summary>
    ///     Retrieves the current series info needed for the assignation of the autonumber ids
    /// </summary>
    /// <param name="client">Client needed for the retrieval of the autonumbering counters</param>
    protected virtual void GetAutoNumbersBeforeSave(string client)
    {
        AutonumberCounters.GetAutoNumbers(GetDataCarrier().Get<IdHeaderEntity>().NoSeriesId,
            GetServiceContext().MasterFiles.First().AttributeId, client);
    }

    /// <summary>
    ///     Handles if a masterfile requires autonumbering and launches the specific handlers.
    /// </summary>
    /// <param name="client">Client of the user, needed for autonumbering purposes</param>
    protected virtual void HandleAutonumbering(string client)
    {
        // Autonumbering needs a series on the attribute and an id field and a dimension field set
        // by the subclass. The base class returns empty for both fields, so by default
        // autonumbering is skipped.
        if (IsEnabledByDefault() && !string.IsNullOrEmpty(GetIdField()) && !string.IsNullOrEmpty(GetDimensionField()))
        {
            // A default series is picked only when the attribute is not in a workflow.
            if (!CalvarenContext.AttributeDefinitions[GetServiceContext().MasterFiles.First().Attribute].IsInWorkflow)
            {
                GetDefaultAutonumberSeries();
            }
            GetAutoNumbersBeforeSave(client);
            foreach (IMasterFile calvarenAutoNumber in GetServiceContext().MasterFiles
                         .Where(x => x.Operation == Operation.Insert))
            {
                TEntity entity =
                    GetDataCarrier().SelectOne<TEntity>($"{GetIdField()} = '{calvarenAutoNumber.Id?.Replace("'", "''")}'");
                if (entity != null)
                {
                    // Relation rows are matched by the original id before it is replaced. The
                    // generator uses them as the possible conflicts.
                    DataCarrier relationEntities = GetRelationValueCarrier(GetDataCarrier(), calvarenAutoNumber.Id);
                    string newId = GetNewAutonumberId(relationEntities, entity);
                    foreach (AddressEntity currentDependant in entity.Details<AddressEntity>())
                    {
                        currentDependant.DimValue = newId;
                    }
                    // Flexi field rows still carry the original dim_value and are moved to the new
                    // id.
                    foreach (IRow row in GetFlexiFieldGroups().SelectMany(relation =>
                                 GetDataCarrier().GetRows(relation).Where(x => x.GetString("dim_value") == calvarenAutoNumber.Id)))
                    {
                        row.SetString("dim_value", newId);
                    }

                    //Setting autonumbering in dependant entities
                    SetAutonumberIdOnMainAndRelatedEntities(entity, newId, calvarenAutoNumber);
                }
            }
        }
    }

    /// <summary>
    ///     Sets default Autonumbering serie
    /// </summary>
    protected virtual void GetDefaultAutonumberSeries()
    {
        AutoNumberGenerator.GetListServiceAndSetFirstItemAsDefaultSerie(GetAttributeInformation(), GetDataCarrier());
    }

    /// <summary>
    ///     Checks if the masterfile to be uploaded has an autonumbering serie
    /// </summary>
    /// <returns> True if the attribute has an autonumbering serie</returns>
    protected virtual bool IsEnabledByDefault()
    {
        return AutoNumberGenerator.HasAutonumberSerie(new TAttId(GetServiceContext().Client, GetServiceContext().MasterFiles.First().AttributeId));
    }

    /// <summary>
    ///     Gets the related entities whose column value matches the Masterfile Id
    /// </summary>
    /// <param name="entity">DataCarrier holding the related entities</param>
    /// <param name="columnValue">Value that will be matched against the related entities</param>
    /// <returns>
    ///     DataCarrier with the entities whose column value matches with the Masterfile Id
    /// </returns>
    protected internal virtual DataCarrier GetRelationValueCarrier(DataCarrier entity, string columnValue)
    {
        DataCarrier dependantRows = new DataCarrier();
        // RelValueEntity relations are matched on att_value, and other relation types on the id
        // field.
        string columnName = RelatedEntityType() == typeof(RelValueEntity) ? "att_value" : GetIdField();
        IEnumerable<EntityBase> rows = entity.GetEntities(RelatedEntityType(), false).Where(x =>
                                {
                                    return x.GetValue(columnName).ToString() == columnValue;
                                });
        IRow[] relatedRows = rows.ToArray();
        dependantRows.Merge(relatedRows);
        return dependantRows;
    }

    /// <summary>
    ///     Gets the new autonumbering Id from the autonumbering generator
    /// </summary>
    /// <param name="dataCarrier">The DataCarrier containing the entities whose IDs may conflict.</param>
    /// <param name="currentEntity">Entity that will receive the new Id</param>
    /// <returns> Newly generated Id </returns>
    protected virtual string GetNewAutonumberId(DataCarrier dataCarrier, TEntity currentEntity)
    {
        string value = AutoNumberGenerator.GetNewId(GetAttributeInformation(),
            GetDataCarrier().Get<IdHeaderEntity>(), dataCarrier);
        // The position of the current entity in the carrier bounds the duplicate check. Only the
        // added rows up to and including this position are compared, so an id held by a later new
        // row does not force a redraw here.
        int idx = ((IList<TEntity>)GetDataCarrier().GetEntities<TEntity>()).IndexOf(currentEntity);
        TEntity[] extraNAs = GetDataCarrier().GetEntities<TEntity>().Where(x => x.RowState == RowStateType.Added).Take(idx + 1).ToArray();
        // A new id is drawn again while an earlier added row already holds it, unless the current
        // entity holds it itself. The loop keeps going for as long as the generator keeps
        // returning a value that is in use.
        while (extraNAs.Any(x => x[GetIdField()].ToString() == value) && currentEntity[GetIdField()].ToString() != value)
        {
            value = AutoNumberGenerator.GetNewId(GetAttributeInformation(),
                GetDataCarrier().Get<IdHeaderEntity>(), dataCarrier);
        }
        return value;
    }
}
