#nullable disable
internal sealed class AlgBatchInputImport : BatchRecordBase
{
    protected override string GetTableName() => "algbatchinput";

    internal override void FillFromMasterFile(
      CALVAREN.Definition.Structures.IMasterFile masterFile,
      CALVAREN.Definition.Structures.IRelatedMasterFile relatedMasterFile)
    {
      // The client always comes from the current session, never from the master file.
      this.AddColumn("client", Agresso.Foundation.AppContext.Current.Session.Client);
      // The transaction type is fixed for every row this import writes.
      this.AddColumn("trans_type", "46");
      this.dje_zLABL5BAR_dortatix<string>(masterFile, "BatchID", "batch_id");
      this.dje_zLABL5BAR_dortatix<long>(relatedMasterFile, "OrderId", "order_id");
      this.dje_zLABL5BAR_dortatix<int>(relatedMasterFile, "LineNo", "line_no");
      this.dje_zLABL5BAR_dortatix<string>(relatedMasterFile, "Account", "account");
      this.dje_zLABL5BAR_dortatix<double>(relatedMasterFile, "Amount", "amount");
      this.dje_zLABL5BAR_dortatix<int>(relatedMasterFile, "AmountSet", "amount_set");
      this.dje_zLABL5BAR_dortatix<string>(relatedMasterFile, "Article", "article");
      this.dje_zLABL5BAR_dortatix<string>(relatedMasterFile, "Dim1", "dim_1");
      this.dje_zLABL5BAR_dortatix<string>(relatedMasterFile, "Dim2", "dim_2");
      this.dje_zLABL5BAR_dortatix<string>(relatedMasterFile, "Dim3", "dim_3");
      this.dje_zLABL5BAR_dortatix<string>(relatedMasterFile, "Dim4", "dim_4");
      this.dje_zLABL5BAR_dortatix<string>(relatedMasterFile, "Dim5", "dim_5");
      this.dje_zLABL5BAR_dortatix<string>(relatedMasterFile, "Dim6", "dim_6");
      this.dje_zLABL5BAR_dortatix<string>(relatedMasterFile, "Dim7", "dim_7");
      this.dje_zLABL5BAR_dortatix<int>(relatedMasterFile, "Period", "period");
      this.dje_zLABL5BAR_dortatix<string>(relatedMasterFile, "RelValue", "rel_value");
      this.dje_zLABL5BAR_dortatix<string>(relatedMasterFile, "Responsible", "responsible");
      this.dje_zLABL5BAR_dortatix<string>(relatedMasterFile, "TaxCode", "tax_code");
      this.dje_zLABL5BAR_dortatix<long>(relatedMasterFile, "VoucherRef", "voucher_ref");
      this.dje_zLABL5BAR_dortatix<string>(relatedMasterFile, "VoucherType", "voucher_type");
      this.dje_zLABL5BAR_dortatix<double>(relatedMasterFile, "Value1", "value_1");
      this.dje_zLABL5BAR_dortatix<string>(relatedMasterFile, "Location", "location");
      this.dje_zLABL5BAR_dortatix<string>(relatedMasterFile, "SerialNo", "serial_no");
      this.dje_zLABL5BAR_dortatix<System.DateTime>(relatedMasterFile, "DelivDate", "deliv_date");
      this.dje_zLABL5BAR_dortatix<string>(relatedMasterFile, "DelivAttention", "deliv_attention");
      this.dje_zLABL5BAR_dortatix<string>(relatedMasterFile, "Warehouse", "warehouse");
      this.dje_zLABL5BAR_dortatix<string>(relatedMasterFile, "Lot", "lot");
    }
}

internal sealed class CourseParticipantImport : RelatedEntitySyncBase<Agresso.Interface.HRMS.Training.ICourseEvent, Agresso.Interface.HRMS.Training.CourseParticipantEntity>
{
    protected override void BeforeEntityAction(
      Agresso.Interface.HRMS.Training.CourseParticipantEntity entity)
    {
    }

    protected override string GetRelatedMasterFileName() => "Participant";

    protected override Agresso.Meta.TempTableQuery GetFilterQuery(
      CALVAREN.Definition.Structures.IRelatedMasterFile relatedMasterFile)
    {
      // Course and participant are looked up within the current client only; the course comes from
      // the parent master file id.
      return new Agresso.Meta.TempTableQuery().AppendExpression("client", (Agresso.Meta.TempTableOperator) 5, (object) this.GetServiceContext().Client).And().AppendExpression("course_id", (Agresso.Meta.TempTableOperator) 5, (object) relatedMasterFile.ParentMasterFile.Id).And().AppendExpression("participant", (Agresso.Meta.TempTableOperator) 5, (object) ((CALVAREN.Definition.Structures.IMasterFileBase) relatedMasterFile).GetFieldValue<string>("Participant"));
    }

    protected override void MapToRelatedEntity(
      CALVAREN.Definition.Structures.IRelatedMasterFile relatedMasterFile,
      Agresso.Interface.HRMS.Training.CourseParticipantEntity entity)
    {
      entity.CourseId = relatedMasterFile.ParentMasterFile.Id;
      // The course code is read from the use-case entity, not from the participant record.
      entity.Course = ((Agresso.Meta.RowBase) this.GetUseCaseEntity()).GetString("course");
      entity.Participant = ((CALVAREN.Definition.Structures.IMasterFileBase) relatedMasterFile).GetFieldValue<string>("Participant");
      entity.ChangeType = 1;
      // Sequence numbers are assigned only on the path where SuppressSetModified is set, so an
      // existing participant keeps its number.
      if (this.SuppressSetModified)
        this.AssignSequenceNo(relatedMasterFile, entity);
      this.MapAparType(relatedMasterFile, entity);
      // The base mapping runs last, after CourseId, Course, Participant and AparType are set.
      base.MapToRelatedEntity(relatedMasterFile, entity);
    }

    private void AssignSequenceNo(
      CALVAREN.Definition.Structures.IRelatedMasterFile relatedMasterFile,
      Agresso.Interface.HRMS.Training.CourseParticipantEntity entity)
    {
      Agresso.Meta.IEntityCollection<Agresso.Interface.HRMS.Training.CourseParticipantEntity> entities = this.dje_z7CYMZ6GZPBAFUDC65TVALUB378LQ_dortatix().GetEntities<Agresso.Interface.HRMS.Training.CourseParticipantEntity>();
      // Max throws on an empty collection, so this relies on the collection holding at least the
      // entity being mapped; new entities start at 0, which sends the first one to the stored
      // maximum.
      int num = System.Linq.Enumerable.Max(entities, participant => participant.SequenceNo);
      if (num == 0)
      {
        int maxStoredSequenceNo = this.GetMaxSequenceNo();
        // With participants already stored at 1..5 the first new one gets 6; when nothing is
        // stored the stored maximum is 0 and numbering starts at 1.
        entity.SequenceNo = maxStoredSequenceNo + 1;
      }
      else
        entity.SequenceNo = num + 1;
    }

    private void MapAparType(
      CALVAREN.Definition.Structures.IRelatedMasterFile relatedMasterFile,
      Agresso.Interface.HRMS.Training.CourseParticipantEntity entity)
    {
      if (!((CALVAREN.Definition.Structures.IMasterFileBase) relatedMasterFile).FieldExists("AparType", true))
        return;
      string fieldValue = ((CALVAREN.Definition.Structures.IMasterFileBase) relatedMasterFile).GetFieldValue<string>("AparType");
      // Only the exact, case-sensitive value "C0" maps to "H"; any other value, including empty,
      // maps to "R". A null value throws here.
      entity.AparType = fieldValue.Equals("C0") ? "H" : "R";
      // The field is removed after mapping so that the base mapping does not copy the raw value as
      // well.
      this.RemoveField(relatedMasterFile, "AparType", false);
    }

    private int GetMaxSequenceNo()
    {
      string client = this.GetServiceContext().Client;
      // The client is quoted by doubling single quotes, so O'Brien becomes O''Brien inside the
      // literal; a null client reads as an empty string.
      Agresso.Foundation.ValueHolder valueHolder = Agresso.Foundation.DatabaseContext.Current.ReadValue((Agresso.Foundation.ISql) new Agresso.Foundation.Sql("SELECT MAX(sequence_no) FROM ataparticipants WHERE client = '" + (client ?? string.Empty).Replace("'", "''") + "' "));
      // A table with no rows for the client gives NULL from MAX, which is read as 0.
      return valueHolder.IsNull ? 0 : valueHolder.GetInt();
    }
}

internal sealed class AddressImport : RelatedEntitySyncBase<Agresso.Interface.Fundamentals.Attributes.IAddress, Agresso.Interface.Fundamentals.Attributes.AddressEntity>
{
    internal string ClientCode;

    public AddressImport(
      CALVAREN.Service.Base.CalvarenServiceContext serviceContext,
      Agresso.Meta.DataCarrier dataCarrier,
      string clientCode = null)
      : base(serviceContext, dataCarrier)
    {
      // Both null and empty fall back to the session client, so every address filter and every
      // entity uses a non-empty client when the session has one.
      this.ClientCode = string.IsNullOrEmpty(clientCode) ? this.GetServiceContext().Client : clientCode;
    }

    public override void RetrieveValues(CALVAREN.Definition.Structures.IMasterFile masterFile)
    {
      string str = AddressImport.BuildInList(new string[1]
      {
        masterFile.Id
      });
      this.SelectAddresses(str);
    }

    public override void RetrieveValues(string[] ids)
    {
      string str = AddressImport.BuildInList(ids);
      this.SelectAddresses(str);
    }

    private static string BuildInList(string[] ids)
    {
      // Each id has its quotes doubled and null becomes empty, so ["A1", "B'2"] gives
      // ('A1','B''2'). An empty array gives (''), which matches only an empty dim_value.
      return "('" + string.Join("','", System.Linq.Enumerable.Select(ids, id => (id ?? string.Empty).Replace("'", "''"))) + "')";
    }

    protected override string GetRelatedMasterFileName() => "Address";

    protected override void MapToRelatedEntity(
      CALVAREN.Definition.Structures.IRelatedMasterFile relatedMasterFile,
      Agresso.Interface.Fundamentals.Attributes.AddressEntity entity)
    {
      entity.AttributeId = relatedMasterFile.ParentMasterFile.AttributeId;
      // The client comes from ClientCode and not from the record, so all addresses in one import
      // land under the same client.
      entity.Client = this.ClientCode;
      entity.DimValue = relatedMasterFile.Id;
      entity.AddressType = ((CALVAREN.Definition.Structures.IMasterFileBase) relatedMasterFile).GetFieldValue<string>("AddressType");
      entity.SequenceNo = ((CALVAREN.Definition.Structures.IMasterFileBase) relatedMasterFile).GetFieldValue<int>("SequenceNo");
      this.MapEntityFromMasterFile((object) entity, (CALVAREN.Definition.Structures.IMasterFile) relatedMasterFile);
      // For new defaults created in RetrieveRelatedEntity the entity is flagged as persisted,
      // which keeps the base class from treating it as a fresh insert.
      if (!this.SuppressSetModified)
        return;
      ((Agresso.Meta.RowBase) entity).IsPersisted = true;
    }

    protected override Agresso.Meta.TempTableQuery GetFilterQuery(
      CALVAREN.Definition.Structures.IRelatedMasterFile relatedMasterFile)
    {
      // The five keys (attribute, dimension value, address type, sequence number, client) together
      // identify one address, so a dimension value may hold several addresses.
      return new Agresso.Meta.TempTableQuery().AppendExpression("attribute_id", (Agresso.Meta.TempTableOperator) 5, (object) relatedMasterFile.ParentMasterFile.AttributeId).And().AppendExpression("dim_value", (Agresso.Meta.TempTableOperator) 5, (object) relatedMasterFile.Id).And().AppendExpression("address_type", (Agresso.Meta.TempTableOperator) 5, (object) ((CALVAREN.Definition.Structures.IMasterFileBase) relatedMasterFile).GetFieldValue<string>("AddressType")).And().AppendExpression("sequence_no", (Agresso.Meta.TempTableOperator) 5, (object) ((CALVAREN.Definition.Structures.IMasterFileBase) relatedMasterFile).GetFieldValue<int>("SequenceNo")).And().AppendExpression("client", (Agresso.Meta.TempTableOperator) 5, (object) this.ClientCode);
    }

    protected override Agresso.Interface.Fundamentals.Attributes.AddressEntity RetrieveRelatedEntity(
      CALVAREN.Definition.Structures.IRelatedMasterFile relatedMasterFile)
    {
      Agresso.Interface.Fundamentals.Attributes.AddressEntity addressEntity = this.dje_z7CYMZ6GZPBAFUDC65TVALUB378LQ_dortatix().SelectOne<Agresso.Interface.Fundamentals.Attributes.AddressEntity>((Agresso.Meta.ITempTableQuery) this.GetFilterQuery(relatedMasterFile), false);
      // Validation is skipped whenever a stored address was found, even when an Insert goes on to
      // create a new default.
      if (addressEntity != null)
        this.SkipValidation = true;
      // A stored address is reused unless the record explicitly asks for Insert; a record with no
      // operation counts as not Insert.
      if (addressEntity != null && !(relatedMasterFile.Operation.GetValueOrDefault() == CALVAREN.Common.Operation.Insert && relatedMasterFile.Operation.HasValue))
        return addressEntity;
      // This flag drives the IsPersisted step in MapToRelatedEntity for the default entity created
      // below.
      this.SuppressSetModified = true;
      return this.dje_z7CYMZ6GZPBAFUDC65TVALUB378LQ_dortatix().CreateDefault<Agresso.Interface.Fundamentals.Attributes.AddressEntity>();
    }

    private void SelectAddresses(string dimValues)
    {
      Agresso.Foundation.EntityQuery query = new Agresso.Foundation.EntityQuery(typeof(Agresso.Interface.Fundamentals.Attributes.AddressEntity));
      query.AddFilter("client", (object) this.ClientCode);
      query.AddFilter("attribute_id", (Agresso.Foundation.BinOpType) 0, (object) this.GetMasterFileAttributeId());
      // The whole quoted list built by BuildInList is passed as one value for the list operator.
      query.AddFilter("dim_value", (Agresso.Foundation.BinOpType) 8, (object) dimValues);
      try
      {
        ((Agresso.Foundation.IUseCase) this.GetUseCase()).Select(this.ClientCode, query, this.dje_z7CYMZ6GZPBAFUDC65TVALUB378LQ_dortatix());
      }
      catch (System.Exception ex)
      {
        // A failed select is recorded on the service context and not rethrown, so the import
        // carries on without preloaded addresses.
        this.GetServiceContext().AddError(ex);
      }
    }
}
