/*
 * Imports customer group master files as CustomerGroupEntity records under the service context's
 * customer client. BeforeStartParsing stores that client, which the row loader, queries, mapping
 * and auto numbering then read.
 */
using System;

using CALVAREN.Definition.Structures;
using CALVAREN.Service.Base; 
using Agresso.Foundation;
using Agresso.Interface.Financials.CustomerSupplier;
using Agresso.Meta; 

internal sealed class CustomerGroupHandler : MasterFileImporter<ICustomerGroup, CustomerGroupEntity>
{
	protected internal override FlexiFieldManager<ICustomerGroup, CustomerGroupEntity> CreateEntityFactory()
	{
		return new FlexiFieldManager<ICustomerGroup, CustomerGroupEntity>(GetServiceContext(), GetDataCarrier());  
	}	 

	protected internal override MasterFileRowLoader CreateRowLoader()
	{
		return new MasterFileRowLoader(GetServiceContext(), GetDataCarrier(), client); 
	}

	private String client;

	protected override void GetAutoNumbersBeforeSave(String requestedClient)
	{
		// Ignores requestedClient and numbers under the stored customer client.
		base.GetAutoNumbersBeforeSave(client);
	}

	protected internal override bool BeforeStartParsing()
	{
		// Until this runs, client is null for every member that reads it.
		client = this.GetServiceContext().AlternativeClients.CustomerClient;
		
		return base.BeforeStartParsing();
	}

	protected internal override Agresso.Foundation.EntityQuery GetSelectQuery()
	{
		Agresso.Foundation.EntityQuery query = new Agresso.Foundation.EntityQuery(typeof(CustomerGroupEntity));

		query.AddFilter("client", client);

		//Filter by ID:
		query.AddFilter("apar_gr_id", Agresso.Foundation.BinOpType.Like, this.GetIdFilter()); 

		return query;
	}

	protected internal override Agresso.Meta.TempTableQuery GetFilterQuery(IMasterFile masterFile)
	{
		// Matches rows by the stored client and the master file's Id.
		return new TempTableQuery()
				.AppendExpression("client", TempTableOperator.Equals, client)
				.And()
				.AppendExpression("apar_gr_id", TempTableOperator.Equals, masterFile.Id);

	}

	protected internal override void MapToEntity(IMasterFile masterFile, CustomerGroupEntity entity)
	{

        base.MapToEntity(masterFile, entity);

		// Set after base mapping, so the stored client overrides any client that mapping wrote.
		entity.Client = client;

		SetAndValidateIfValueIsDifferent(entity, masterFile, "AparGrId", "apar_gr_id");
		
		MapEntityFromMasterFile(entity, masterFile, new String[0]);

	}
}
