/*
 * Imports customer factoring master file records into CustomerFactoringEntity rows under the
 * customer client taken from the service context's alternative clients. BeforeStartParsing stores
 * that client in a field that is then read by the entity factory, wildcard query, row loader,
 * select and filter queries, entity mapping and auto numbering. It has to run before them, or they
 * see null.
 */
using Agresso.Meta;

using Agresso.Foundation;
using CALVAREN.Definition.Structures;

using Agresso.Interface.Financials.CustomerSupplier;

internal sealed class CustomerFactoringMaster : MasterFileImporter<ICustomerFactoring, CustomerFactoringEntity>
{
	private string customerClient;

	protected internal override FlexiFieldManager<ICustomerFactoring, CustomerFactoringEntity> CreateEntityFactory() => new FlexiFieldManager<ICustomerFactoring, CustomerFactoringEntity>(GetServiceContext(), this.GetDataCarrier());

	protected internal override AddressImport CreateWildcardQuery() => new AddressImport(GetServiceContext(), this.GetDataCarrier(), this.customerClient);

	protected internal override J_ParserCustomerFactoring CreateRowLoader() => new J_ParserCustomerFactoring(GetServiceContext(), this.GetDataCarrier(), this.customerClient);

	protected internal override bool BeforeStartParsing()
	{
		this.customerClient = this.GetServiceContext().AlternativeClients.CustomerClient;
		return base.BeforeStartParsing();
	}

	protected internal override EntityQuery GetSelectQuery()
	{
		EntityQuery query = new EntityQuery(typeof(CustomerFactoringEntity));
		query.AddFilter("client", this.customerClient);
		// Only factor_short values in the id filter are selected, scoped to the customer client.
		query.AddFilter("factor_short", BinOpType.In, this.GetIdFilter());

		return query;
	}


	protected internal override TempTableQuery GetFilterQuery(IMasterFile masterFile)
	{
		TempTableQuery query = new TempTableQuery();

		query.AppendExpression("client", TempTableOperator.Equal, this.customerClient).And()
			 .AppendExpression("factor_short", TempTableOperator.Equal, masterFile.Id);

		return query;
	}

	protected internal override void MapToEntity(IMasterFile masterFile, CustomerFactoringEntity entity)
	{
		// Base mapping runs first, then Client is overwritten with the customer client.
		base.MapToEntity(masterFile, entity);

		//Entity props
		entity.Client = this.customerClient;

		this.SetAndValidateIfValueIsDifferent(entity, masterFile, "AparId", "apar_id");

		this.MapEntityFromMasterFile(entity, masterFile);
	}

	protected override void GetAutoNumbersBeforeSave(string autoNumberClient)
	{
		// The passed client is ignored, and numbers are always drawn for the customer client.
		base.GetAutoNumbersBeforeSave(this.customerClient);
	}
}
