using System;
using System.Linq;

#region Always include Agresso Imports

using Agresso.Foundation;
using Agresso.Interface.DocArchive;
using Agresso.Interface.Financials.CustomerSupplier;
using Agresso.Interface.Fundamentals.Attributes;
using Agresso.Meta;

#endregion

/// <summary>
/// Customer Migration Mapping
/// </summary>
internal sealed class CustomerImportHandler : MasterFileImporter<Agresso.Interface.Financials.CustomerSupplier.ICustomer, Agresso.Interface.Financials.CustomerSupplier.CustomerEntity>
{
	/// <summary>
	/// This should already have been extracted in the <see cref="BeforeStartParsing"/>
	/// </summary>
	private string _customerClient;

	/// <summary>
	/// This is used during parsing between before and after
	/// </summary>
	private string _idBeforeAutonumbering;

	private bool? _manualAutonumberAllowed;

	#region Declaration of DataSource, Manager and Entity

	/// <summary>
	/// The datasource that will be used when parsing
	/// </summary>
	/// <returns></returns>
	protected internal override FlexiFieldManager<ICustomer, CustomerEntity> CreateEntityFactory()
	{
		CALVAREN.Service.Base.CalvarenServiceContext serviceContext = GetServiceContext();
		var entityFactory = new FlexiFieldManager<ICustomer, CustomerEntity>(serviceContext, GetDataCarrier());
		return entityFactory;
	}

	/// <summary>
	/// The manager that will be used when parsing the migration
	/// </summary>
	/// <returns></returns>
	protected internal override AddressImport CreateWildcardQuery()
	{
		CALVAREN.Service.Base.CalvarenServiceContext serviceContext = GetServiceContext();
		Agresso.Meta.DataCarrier dataCarrier = GetDataCarrier();
		// This builds on _customerClient, so it is only correct once BeforeStartParsing has set
		// that field.
		var wildcardQuery = new AddressImport(serviceContext, dataCarrier, _customerClient);
		return wildcardQuery;
	}

	/// <summary>
	/// The handler for related attribute values
	/// </summary>
	/// <returns></returns>
	protected internal override AssetBookSaverBase CreateAttachmentHandler()
	{
		CALVAREN.Service.Base.CalvarenServiceContext serviceContext = GetServiceContext();
		var attachmentHandler = new RelValueRelationLoader(serviceContext, GetDataCarrier());
		return attachmentHandler;
	}

	/// <summary>
	/// The loader of the rows that will be created when parsing the migration.
	/// </summary>
	/// <returns></returns>
	protected internal override RowLoader CreateRowLoader()
	{
		CALVAREN.Service.Base.CalvarenServiceContext serviceContext = GetServiceContext();
		Agresso.Meta.DataCarrier dataCarrier = GetDataCarrier();
		// This depends on _customerClient being set before the loader is created.
		var rowLoader = new RowLoader(serviceContext, dataCarrier, _customerClient);
		return rowLoader;
	}

	#endregion

	#region Database Settings

	/// <summary>
	/// The primary table for this entity.
	/// </summary>
	/// <returns></returns>
	protected override string GetPrimaryTable()
	{
		return "acuheader";
	}

	/// <summary>
	/// The primary column for the id of this entity.
	/// </summary>
	/// <returns></returns>
	protected override string GetPrimaryIdColumn()
	{
		return "apar_id";
	}

	private bool IsManualAutonumberAllowed()
	{
		// The generator is queried once and the answer is cached for the lifetime of the handler,
		// because it is read for every record.
		if (!_manualAutonumberAllowed.HasValue)
		{
			IAutoNumberGenerator autoNumberGenerator = ObjectFactory.CreateInstance<IAutoNumberGenerator>();
			autoNumberGenerator.Init("apar_id_ref", "acuheader", Agresso.Foundation.AppContext.Request.MenuId);
			_manualAutonumberAllowed = autoNumberGenerator.ManualAllowed(GetClient());
		}
		return _manualAutonumberAllowed.Value;
	}

	#endregion

	#region Parse

	protected override void GetAutoNumbersBeforeSave(string client)
	{
		// The passed client is ignored, and autonumbers are always fetched for the customer
		// client.
		base.GetAutoNumbersBeforeSave(_customerClient);
	}

	/// <summary>
	/// Want to extract certain data once before it's used for each line
	/// </summary>
	/// <returns></returns>
	protected internal override bool BeforeStartParsing()
	{
		// When inserts use the document archive, the index values have to follow the ids, so a
		// non-manual autonumber setup stops parsing before any record is handled.
		if (IsEnabledByDefault() && !IsManualAutonumberAllowed() && IsInsertEnabled() && UsesDocumentArchive())
		{
			GetServiceContext().AddError(new Exception("Autonumber must be set to \"manual\" in order to insert data with document archive"));
			return false;
		}

		// The customer client is set only after the check passes and before base parsing starts,
		// because the query, filter and loader code all read this field.
		_customerClient = GetServiceContext().AlternativeClients.CustomerClient;
		return base.BeforeStartParsing();
	}

	protected internal override EntityQuery GetSelectQuery()
	{
		var query = new EntityQuery(typeof(CustomerEntity));
		query.AddFilter("client", _customerClient);
		// Only ids that pass the current id filter are selected within the customer client.
		query.AddFilter("apar_id", BinOpType.In, GetIdFilter());
		return query;
	}

	protected internal override TempTableQuery GetFilterQuery(CALVAREN.Definition.Structures.IMasterFile masterFile)
	{
		return new TempTableQuery()
			.AppendExpression("client", TempTableOperator.Equal, _customerClient)
			.And()
			.AppendExpression("apar_id", TempTableOperator.Equal, masterFile.Id);
	}

	/// <summary>
	/// Handles autonumbering for headoffice and id
	/// </summary>
	/// <param name="masterFile"></param>
	/// <param name="entity"></param>
	protected internal override void BeforeHandleMasterfile(CALVAREN.Definition.Structures.IMasterFile masterFile, Agresso.Interface.Financials.CustomerSupplier.CustomerEntity entity)
	{
		base.BeforeHandleMasterfile(masterFile, entity);
		if (GetAutonumberMode() == 1)
		{
			if (IsEnabledByDefault())
			{
				if (masterFile.Operation == CALVAREN.Common.Operation.Insert)
				{
					if (!IsManualAutonumberAllowed())
					{
						// The id read from the file is kept here so AfterHandleMasterfile can put
						// it back, since this single field is shared by every record in turn.
						_idBeforeAutonumbering = HandleAutonumberingId(masterFile);
					}
				}
			}
		}
	}

	/// <summary>
	/// restores customerid-value to the one originally read from calvaren
	/// </summary>
	/// <param name="masterFile"></param>
	/// <param name="entity"></param>
	protected internal override void AfterHandleMasterfile(CALVAREN.Definition.Structures.IMasterFile masterFile, Agresso.Interface.Financials.CustomerSupplier.CustomerEntity entity)
	{
		base.AfterHandleMasterfile(masterFile, entity);
		if (GetAutonumberMode() == 1)
		{
			if (IsEnabledByDefault())
			{
				if (masterFile.Operation == CALVAREN.Common.Operation.Insert)
				{
					if (!IsManualAutonumberAllowed())
					{
						// This uses the same conditions as BeforeHandleMasterfile, so a restore
						// only happens when an id was saved for this record.
						RestoreIdBeforeAutonumbering(masterFile, _idBeforeAutonumbering);
					}
				}
			}
		}
	}

	/// <summary>
	/// Maps the relevant calvaren fields directly to the entity
	/// </summary>
	/// <param name="masterFile"></param>
	/// <param name="entity"></param>
	protected internal override void MapToEntity(CALVAREN.Definition.Structures.IMasterFile masterFile, Agresso.Interface.Financials.CustomerSupplier.CustomerEntity entity)
	{
		// Always do this first
		base.MapToEntity(masterFile, entity);

		// Set client
		entity.Client = _customerClient;

		// We need to set the id before AutoNumbering.
		SetAndValidateIfValueIsDifferent(entity, masterFile, "CustomerID", "apar_id");

		// Map the entire MasterFile to the entity
		MapEntityFromMasterFile(entity, masterFile);

		// Handle head office
		if (GetAutonumberMode() == 1)
		{
			if (IsEnabledByDefault())
			{
				if (masterFile.Operation == CALVAREN.Common.Operation.Insert)
				{
					// If HeadOffice isn't set then set it to customerid
					if (entity.HeadOffice == _idBeforeAutonumbering || string.IsNullOrEmpty(entity.HeadOffice))
					{
						// CustomerID is the value mapped just above, so head office matches it
						// until SetAutonumberIdOnMainAndRelatedEntities replaces both together.
						entity.HeadOffice = entity.CustomerID;
					}
				}
			}
		}
	}

	protected override void SetAutonumberIdOnMainAndRelatedEntities(Agresso.Interface.Financials.CustomerSupplier.CustomerEntity entity, string newId, CALVAREN.Definition.Structures.IMasterFile masterFile)
	{
		foreach (var relValue in entity.Details<RelValueEntity>())
		{
			// Only the relation row that points at this record's own attribute and old id is
			// repointed, while every relation row gets its attribute value fields set to the new
			// id.
			if (relValue.RelAttrId == masterFile.AttributeId && relValue.RelValue == masterFile.Id)
			{
				relValue.RelValue = newId;
			}

			relValue.AttValFrom = newId;
			relValue.AttValTo = newId;
			relValue.AttValue = newId;
		}

		// This match compares against the old CustomerID, so it must run before CustomerID is
		// overwritten below; moving the assignment up would leave archive index values on the old
		// id.
		foreach (var docIndexValue in entity.GetDataCarrier().GetEntities<DocIndexValueEntity>().Where(indexValue => indexValue.IndexValue == entity.CustomerID))
		{
			docIndexValue.IndexValue = newId;
		}

		// Head office is checked against the old id here too, so a customer that was its own head
		// office keeps pointing at itself after renumbering.
		if (entity.HeadOffice == entity.CustomerID)
		{
			entity.HeadOffice = newId;
		}

		entity.CustomerID = newId;
	}

	#endregion
}
