/// <summary>
/// Synchronises purchase order amendment detail lines, taken from the related master file named
/// PurchaseOrderAmendment_Details, into POTransDetailViewEntity rows of a purchase order
/// registration. The base class's related files are replayed in SequenceNo order. For each one,
/// RetrieveRelatedEntity first loads the order line by client, order and line and sets it as the
/// use case entity. It then looks up the detail row by the same keys plus sequence number, or
/// creates a row when none exists. MapToRelatedEntity then copies the parent order id and the
/// mapped fields, revalidates the seven dimensions, and applies either a positive Percentage or
/// else a supplied Amount, validating whichever one changed.
/// </summary>
internal sealed class PurchaseOrderAmendmentDetailsSync : RelatedEntitySyncBase<Agresso.Interface.ProcurementAndSales.PurchaseOrder.IPurchaseOrderRegistration, Agresso.Interface.ProcurementAndSales.PurchaseOrder.POTransDetailViewEntity> {
    [System.Runtime.CompilerServices.SpecialName]
    protected override string GetRelatedMasterFileName() {
        return "PurchaseOrderAmendment_Details";
    }
    /// <summary>
    /// Identifies one amendment detail row by client, order id (the related file's Id), line number
    /// and sequence number, all passed with the same operator.
    /// </summary>
    protected override Agresso.Meta.TempTableQuery GetFilterQuery(CALVAREN.Definition.Structures.IRelatedMasterFile relatedMasterFile) {
        return new Agresso.Meta.TempTableQuery().AppendExpression("client", (Agresso.Meta.TempTableOperator)5, (object)GetClient()).And().AppendExpression("order_id", (Agresso.Meta.TempTableOperator)5, (object)relatedMasterFile.Id).And().AppendExpression("line_no", (Agresso.Meta.TempTableOperator)5, (object)relatedMasterFile.GetFieldValue<int>("LineNo")).And().AppendExpression("sequence_no", (Agresso.Meta.TempTableOperator)5, (object)relatedMasterFile.GetFieldValue<int>("SequenceNo"));
    }
    /// <summary>
    /// Same keys as GetFilterQuery minus sequence_no, so it matches the order line itself rather
    /// than a single amendment of it.
    /// </summary>
    private Agresso.Meta.TempTableQuery GetOrderLineQuery(CALVAREN.Definition.Structures.IRelatedMasterFile relatedMasterFile) {
        return new Agresso.Meta.TempTableQuery().AppendExpression("client", (Agresso.Meta.TempTableOperator)5, (object)GetClient()).And().AppendExpression("order_id", (Agresso.Meta.TempTableOperator)5, (object)relatedMasterFile.Id).And().AppendExpression("line_no", (Agresso.Meta.TempTableOperator)5, (object)relatedMasterFile.GetFieldValue<int>("LineNo"));
    }
    /// <summary>
    /// Sorts the base set by SequenceNo ascending; OrderBy is stable, so files with equal sequence
    /// numbers keep their base order.
    /// </summary>
    protected override System.Collections.Generic.IEnumerable<CALVAREN.Definition.Structures.IRelatedMasterFile> GetRelatedMasterFiles(CALVAREN.Definition.Structures.IMasterFile masterFile) {
        return System.Linq.Enumerable.OrderBy<CALVAREN.Definition.Structures.IRelatedMasterFile, int>(base.GetRelatedMasterFiles(masterFile), (relatedFile) => relatedFile.GetFieldValue<int>("SequenceNo"));
    }
    protected override Agresso.Interface.ProcurementAndSales.PurchaseOrder.POTransDetailViewEntity RetrieveRelatedEntity(CALVAREN.Definition.Structures.IRelatedMasterFile relatedMasterFile) {
        Agresso.Meta.TempTableQuery tempTableQuery = GetOrderLineQuery(relatedMasterFile);
        // The order line is loaded before the detail row is looked up, so the use case has its
        // entity set ahead of any later validation.
        Agresso.Interface.ProcurementAndSales.PurchaseOrder.PurchaseOrderDetailEntity purchaseOrderDetailEntity = GetDataAccess().SelectOne<Agresso.Interface.ProcurementAndSales.PurchaseOrder.PurchaseOrderDetailEntity>((Agresso.Meta.ITempTableQuery)tempTableQuery, false);
        SetUseCaseEntity(purchaseOrderDetailEntity);
        Agresso.Meta.TempTableQuery filterQuery = GetFilterQuery(relatedMasterFile);
        // The detail row is searched in the data carrier with the full four-key filter.
        Agresso.Interface.ProcurementAndSales.PurchaseOrder.POTransDetailViewEntity pOTransDetailViewEntity = RetrieveEntityFromDataCarrier(relatedMasterFile, filterQuery);
        // No existing row means a new one is created; an existing row with an Insert operation
        // sets SuppressSetModified; any other existing row sets SkipValidation. The HasValue test
        // keeps a null Operation from being taken as Insert through GetValueOrDefault when Insert
        // is the enum default.
        if ((object)pOTransDetailViewEntity == null)
            pOTransDetailViewEntity = CreateRowAndRetrieveAsEntity();
        else if (relatedMasterFile.Operation.GetValueOrDefault() == CALVAREN.Common.Operation.Insert && relatedMasterFile.Operation.HasValue)
            SuppressSetModified = true;
        else
            SkipValidation = true;
        return pOTransDetailViewEntity;
    }
    protected internal override void MapEntityFromMasterFile(Agresso.Meta.EntityBase entity, CALVAREN.Definition.Structures.IMasterFileBase masterFile, params string[] fieldNames) {
        // The caller's fieldNames are ignored: the base mapping always receives this fixed list of
        // seventeen master file fields.
        base.MapEntityFromMasterFile(entity, masterFile, "LineNo", "Article", "ArtDescr", "UnitCode", "RevPrice", "DiscPercent", "SupArticle", "TemplateId", "Warehouse", "Location", "RevVal", "RevDelDate", "ProductText", "Period", "Status", "Percentage", "Amount");
    }
    protected override void MapToRelatedEntity(CALVAREN.Definition.Structures.IRelatedMasterFile relatedMasterFile, Agresso.Interface.ProcurementAndSales.PurchaseOrder.POTransDetailViewEntity entity) {
        // The order id comes from the parent file's Id string, and long.Parse throws on text that
        // is not a number or is out of range for long.
        entity.OrderId = long.Parse(relatedMasterFile.ParentMasterFile.Id);
        base.MapToRelatedEntity(relatedMasterFile, entity);
        // Each of dim_1 to dim_7 is validated against its Dim1 to Dim7 field once the base mapping
        // has run.
        for (int index = 1; index <= 7; ++index)
            this.ValidateField((Agresso.Types.IRow)entity, relatedMasterFile, string.Format("dim_{0}", (object)index), string.Format("Dim{0}", (object)index));
        double fieldValue1 = relatedMasterFile.GetFieldValue<double>("Percentage");
        // A positive Percentage takes precedence, and Amount is then not looked at; zero or a
        // negative value falls through to Amount.
        if (fieldValue1 > 0.0)
        {
            // An unchanged value leaves the method early, so no validation call is made.
            if (entity.Percentage == fieldValue1)
                return;
            entity.Percentage = fieldValue1;
            this.GetUseCase().ValidateField(this.GetServiceContext().Client, (Agresso.Types.IRow)entity, "percentage");
        }
        else
        {
            // Without a value for Amount nothing is changed. For example, Percentage 0 with Amount
            // 150 against an entity amount of 100 sets 150 and validates "amount".
            if (!relatedMasterFile.HasFieldWithValue("Amount"))
                return;
            double fieldValue2 = relatedMasterFile.GetFieldValue<double>("Amount");
            if (entity.Amount == fieldValue2)
                return;
            entity.Amount = fieldValue2;
            this.GetUseCase().ValidateField(this.GetServiceContext().Client, (Agresso.Types.IRow)entity, "amount");
        }
    }
}
