/*
 * Synchronises address rows for related master files within one client code. RetrieveValues loads
 * the existing addresses for a set of dimension values. RetrieveRelatedEntity then finds a row by
 * its five-part key or creates a default one, and MapToRelatedEntity copies the key and field
 * values onto it. SkipValidation and SuppressSetModified are set during retrieval and read during
 * mapping, so retrieval must come first. Select errors are recorded on the service context rather
 * than thrown.
 */
#nullable disable
internal sealed class AddressImport : RelatedEntitySyncBase<Agresso.Interface.Fundamentals.Attributes.IAddress, Agresso.Interface.Fundamentals.Attributes.AddressEntity>
{
    internal string ClientCode;

    public AddressImport(
      CALVAREN.Service.Base.CalvarenServiceContext serviceContext,
      Agresso.Meta.DataCarrier dataCarrier,
      string clientCode = null)
      : base(serviceContext, dataCarrier)
    {
      // A null or empty clientCode falls back to the service context's client.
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

    /// <summary>
    /// Builds a quoted list with single quotes doubled. For example, ids A and O'B give
    /// ('A','O''B'), a null id becomes '', and an empty array gives ('').
    /// </summary>
    private static string BuildInList(string[] ids)
    {
      return "('" + string.Join("','", System.Linq.Enumerable.Select(ids, id => (id ?? string.Empty).Replace("'", "''"))) + "')";
    }

    protected override string GetRelatedMasterFileName() => "Address";

    protected override void MapToRelatedEntity(
      CALVAREN.Definition.Structures.IRelatedMasterFile relatedMasterFile,
      Agresso.Interface.Fundamentals.Attributes.AddressEntity entity)
    {
      entity.AttributeId = relatedMasterFile.ParentMasterFile.AttributeId;
      entity.Client = this.ClientCode;
      entity.DimValue = relatedMasterFile.Id;
      entity.AddressType = ((CALVAREN.Definition.Structures.IMasterFileBase) relatedMasterFile).GetFieldValue<string>("AddressType");
      entity.SequenceNo = ((CALVAREN.Definition.Structures.IMasterFileBase) relatedMasterFile).GetFieldValue<int>("SequenceNo");
      this.MapEntityFromMasterFile((object) entity, (CALVAREN.Definition.Structures.IMasterFile) relatedMasterFile);
      // Only entities created by RetrieveRelatedEntity's default path, which sets
      // SuppressSetModified, are marked as persisted; otherwise the method returns early.
      if (!this.SuppressSetModified)
        return;
      ((Agresso.Meta.RowBase) entity).IsPersisted = true;
    }

    protected override Agresso.Meta.TempTableQuery GetFilterQuery(
      CALVAREN.Definition.Structures.IRelatedMasterFile relatedMasterFile)
    {
      // The five-part key is attribute id, dimension value, address type, sequence number and
      // client code. The same operator value is used for every term.
      return new Agresso.Meta.TempTableQuery().AppendExpression("attribute_id", (Agresso.Meta.TempTableOperator) 5, (object) relatedMasterFile.ParentMasterFile.AttributeId).And().AppendExpression("dim_value", (Agresso.Meta.TempTableOperator) 5, (object) relatedMasterFile.Id).And().AppendExpression("address_type", (Agresso.Meta.TempTableOperator) 5, (object) ((CALVAREN.Definition.Structures.IMasterFileBase) relatedMasterFile).GetFieldValue<string>("AddressType")).And().AppendExpression("sequence_no", (Agresso.Meta.TempTableOperator) 5, (object) ((CALVAREN.Definition.Structures.IMasterFileBase) relatedMasterFile).GetFieldValue<int>("SequenceNo")).And().AppendExpression("client", (Agresso.Meta.TempTableOperator) 5, (object) this.ClientCode);
    }

    protected override Agresso.Interface.Fundamentals.Attributes.AddressEntity RetrieveRelatedEntity(
      CALVAREN.Definition.Structures.IRelatedMasterFile relatedMasterFile)
    {
      Agresso.Interface.Fundamentals.Attributes.AddressEntity addressEntity = this.dje_z7CYMZ6GZPBAFUDC65TVALUB378LQ_dortatix().SelectOne<Agresso.Interface.Fundamentals.Attributes.AddressEntity>((Agresso.Meta.ITempTableQuery) this.GetFilterQuery(relatedMasterFile), false);
      // Once a row is found, SkipValidation stays true even if the Insert path below then creates
      // a new entity.
      if (addressEntity != null)
        this.SkipValidation = true;
      // An existing row is returned unless the operation is Insert. For Insert, or when no row
      // exists, a default entity is created and SuppressSetModified is set for the mapping step.
      if (addressEntity != null && !(relatedMasterFile.Operation.GetValueOrDefault() == CALVAREN.Common.Operation.Insert && relatedMasterFile.Operation.HasValue))
        return addressEntity;
      this.SuppressSetModified = true;
      return this.dje_z7CYMZ6GZPBAFUDC65TVALUB378LQ_dortatix().CreateDefault<Agresso.Interface.Fundamentals.Attributes.AddressEntity>();
    }

    /// <summary>
    /// Selects addresses for the client and master-file attribute id whose dimension value is in
    /// the quoted list from BuildInList.
    /// </summary>
    private void SelectAddresses(string dimValues)
    {
      Agresso.Foundation.EntityQuery query = new Agresso.Foundation.EntityQuery(typeof(Agresso.Interface.Fundamentals.Attributes.AddressEntity));
      query.AddFilter("client", (object) this.ClientCode);
      query.AddFilter("attribute_id", (Agresso.Foundation.BinOpType) 0, (object) this.GetMasterFileAttributeId());
      query.AddFilter("dim_value", (Agresso.Foundation.BinOpType) 8, (object) dimValues);
      try
      {
        ((Agresso.Foundation.IUseCase) this.GetUseCase()).Select(this.ClientCode, query, this.dje_z7CYMZ6GZPBAFUDC65TVALUB378LQ_dortatix());
      }
      catch (System.Exception ex)
      {
        this.GetServiceContext().AddError(ex);
      }
    }
}
