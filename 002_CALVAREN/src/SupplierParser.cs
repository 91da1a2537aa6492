/*
 * Imports supplier master files through the same client-scoped importer hooks as supplier groups.
 * It adds address, relation-value and document-archive handling, plus supplier ID auto-numbering.
 * Whether IDs may be entered manually is asked once of an auto-number generator and cached. When
 * they may not, each level-1 insert gets a generated ID in BeforeHandleMasterfile, which
 * AfterHandleMasterfile passes to RestoreIdBeforeAutonumbering. When they may, BeforeSave advances
 * the number-series counter instead. Parsing is refused up front if documents would be archived
 * without manual numbering.
 */
using System.Linq;
using Agresso.Interface.Financials.CustomerSupplier;
using CALVAREN.Common;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.Base;
using Agresso.Meta;
using Agresso.Foundation;
using Agresso.Interface.DocArchive;
using Agresso.Interface.Fundamentals.Attributes;

internal sealed class SupplierParser : MasterFileImporter<ISupplier,
    SupplierEntity> {
    private string _client;
    private string _newAutoNumberedId;
    private bool? _manualAllowed;

    protected internal override FlexiFieldManager<ISupplier, SupplierEntity> CreateEntityFactory() {
        var context = GetServiceContext();
        var handler = new FlexiFieldManager<ISupplier, SupplierEntity>(context, GetDataCarrier());
        return handler;
    }

    protected internal override AddressImport CreateWildcardQuery() {
        var context = GetServiceContext();
        var handler = new AddressImport(context, GetDataCarrier(), _client);
        return handler;
    }

    protected internal override ClientRowLoader CreateRowLoader() {
        var context = GetServiceContext();
        var handler = new ClientRowLoader(context, GetDataCarrier(), _client);
        return handler;
    }

    protected internal override AssetBookSaverBase CreateAttachmentHandler() {
        var context = GetServiceContext();
        var handler = new RelValueRelationLoader(context, GetDataCarrier());
        return handler;
    }

    protected internal override bool IsAutonumberEnabled() {
        return false;
    }

    /// <summary>
    /// The generator is built and queried only on the first call, for apar_id on asuheader with the
    /// current request's menu ID. Later calls reuse _manualAllowed.
    /// </summary>
    private bool AreSupplierIdsManuallyEntered() {
        if (!_manualAllowed.HasValue) {
            var generator = Agresso.Foundation.ObjectFactory.CreateInstance<IAutoNumberGenerator>();
            generator.Init("apar_id", "asuheader", AppContext.Request.MenuId);
            _manualAllowed = generator.ManualAllowed(GetNumberSeriesType());
        }

        return _manualAllowed.Value;
    }

    /// <summary>
    /// Returns the target column only in manual mode; otherwise it returns an empty string, as
    /// GetAutonumberIdType below does.
    /// </summary>
    protected override string GetAutoNumberTarget() {
        return AreSupplierIdsManuallyEntered() ? "apar_id" : string.Empty;
    }

    protected override string GetAutonumberIdType() {
        return AreSupplierIdsManuallyEntered() ? "asuheader" : string.Empty;
    }

    /// <summary>
    /// Rewrites every place the old supplier ID appears to newId: relation details, the head
    /// office, matching document-archive index values, and finally SupplierID. SupplierID is
    /// changed last because the head-office and archive comparisons above match against the old
    /// value.
    /// </summary>
    protected override void SetAutonumberIdOnMainAndRelatedEntities(SupplierEntity supplierEntity, string newId,
        IMasterFile mf) {
        // Entity covers main entity for the AccStr and linked entities representing relations
        foreach (var detail in supplierEntity.Details<RelValueEntity>()) {
            // Only the relation whose attribute and value match the master file has its RelValue
            // replaced. The AttVal fields below are overwritten on every detail.
            if (detail.RelAttrId == mf.AttributeId && detail.RelValue == mf.Id)
                detail.RelValue = newId;

            detail.AttValFrom = newId;
            detail.AttValTo = newId;
            detail.AttValue = newId;
        }

        // Co-vendor has itself as head office, so set new id as head office
        if (supplierEntity.HeadOffice == supplierEntity.SupplierID)
            supplierEntity.HeadOffice = newId;

        // Use new id on any associated Doc Archive entries
        var dataCarrier = supplierEntity.GetDataCarrier();

        foreach (var associatedDocumentArchiveEntry in dataCarrier.GetEntities<DocIndexValueEntity>()
                     .Where(dIVE => dIVE.IndexValue == supplierEntity.SupplierID))
            associatedDocumentArchiveEntry.IndexValue = newId;

        supplierEntity.SupplierID = newId;
    }

    protected internal override bool BeforeSave() {
        // If no IdHeaderEntity is present, no counter is advanced.
        var idHeadEntity = GetDataCarrier().Get<IdHeaderEntity>();

        if (IsEnabledByDefault()) {
            if (AreSupplierIdsManuallyEntered() && idHeadEntity != null) {
                AutonumberCounters.NextId(
                    idHeadEntity.NoSeriesId,
                    GetServiceContext().MasterFiles.First().AttributeId,
                    _client);
            }
        }

        return base.BeforeSave();
    }

    protected internal override void BeforeHandleMasterfile(IMasterFile mf, SupplierEntity newEntity) {
        base.BeforeHandleMasterfile(mf, newEntity);

        // These guards match those in AfterHandleMasterfile, so an ID is restored only where one
        // was generated here. Change them together.
        if (Level() != 1)
            return;

        if (!IsEnabledByDefault())
            return;

        if (mf.Operation != Operation.Insert)
            return;

        if (AreSupplierIdsManuallyEntered())
            return;

        _newAutoNumberedId = HandleAutonumberingId(mf);
    }

    protected internal override void AfterHandleMasterfile(IMasterFile mf, SupplierEntity entity) {
        base.AfterHandleMasterfile(mf, entity);

        if (Level() != 1)
            return;

        if (!IsEnabledByDefault())
            return;

        if (mf.Operation != Operation.Insert)
            return;

        if (AreSupplierIdsManuallyEntered())
            return;

        // Uses the ID stored by BeforeHandleMasterfile for this same master file.
        RestoreIdBeforeAutonumbering(mf, _newAutoNumberedId);
    }

    protected internal override bool BeforeStartParsing() {
        // This check runs before _client is set. When it fails, the error is recorded, parsing
        // stops with false, and _client stays unset.
        if (IsEnabledByDefault() && !AreSupplierIdsManuallyEntered() && DocumentIsAvailableForUpload() &&
            HasAttachedFiles()) {
            GetServiceContext().AddError(new System.Exception(
                "Autonumber must be set to \"manual\" in order to insert data with document archive"));

            return false;
        }

        _client = GetServiceContext().AlternativeClients.SuppClient;
        return base.BeforeStartParsing();
    }

    protected internal override EntityQuery GetSelectQuery() {
        var entityQuery = new EntityQuery(typeof(SupplierEntity))
            .AddFilter("client", _client)
            .AddFilter("apar_id", BinOpType.IN, GetIdFilter());
        return entityQuery;
    }

    protected internal override TempTableQuery GetFilterQuery(IMasterFile entity) {
        var query = new TempTableQuery()
            .AppendExpression("client", TempTableOperator.EQUALS, _client).And()
            .AppendExpression("apar_id", TempTableOperator.EQUALS, entity.Id);
        return query;
    }

    protected internal override void MapToEntity(IMasterFile mf, SupplierEntity newEntity) {
        base.MapToEntity(mf, newEntity);
        newEntity.Client = _client;
        // Copies apar_id into SupplierID through the validating setter before the general field
        // mapping.
        SetAndValidateIfValueIsDifferent(newEntity, mf, "SupplierID", "apar_id");
        MapEntityFromMasterFile(newEntity, mf);
    }
}
