/*
 * Imports personnel master-file records into the ahsresources table, mapping each incoming record
 * onto a PersonnelEntity through the MasterFileImporter base class. Supplier and bank relations
 * are attached per record, and autonumbered ids are copied onto the entity and its dependent rows.
 * The bank service's contact counter is reset before parsing and saved only after a successful
 * save. Before saving, the beneficiary percentages of each resource are checked and any mismatch
 * blocks the save.
 */
using System;
using System.Linq;
using Agresso.Foundation;
using Agresso.Interface.CoreServices;
using Agresso.Interface.DocArchive;
using Agresso.Interface.Financials.CustomerSupplier;
using Agresso.Interface.Fundamentals.Attributes;
using Agresso.Interface.HRMS.Personnel;
using Agresso.Meta;
using CALVAREN.Common;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.Base;

internal sealed class PersonnelMasterFileHandler : MasterFileImporter<IPersonnel, PersonnelEntity>
{
	/// <summary>
	/// Cached multi-supplier setting: null until IsMultiSupplierEnabled first reads the system
	/// parameter, then reused for the life of this handler.
	/// </summary>
	private bool? _hsMultiSupplier;

	/// <summary>
	/// Lazy wrappers create each service only on first use.
	/// </summary>
	private readonly Lazy<IPersonnelDefaulter> _defaulter = ObjectFactory.CreateInstanceLazy<IPersonnelDefaulter>();
	private readonly Lazy<ISystemParameter> _systemParameter = ObjectFactory.CreateInstanceLazy<ISystemParameter>();
	private readonly Lazy<IClientUseCase> _clientUseCase = ObjectFactory.CreateInstanceLazy<IClientUseCase>();

	public PersonnelMasterFileHandler(CalvarenServiceContext context) : base(context) { }

	protected override string TableName()
	{
		return "ahsresources";
	}

	protected override string RelAttrField()
	{
		return "resource_id";
	}

	protected override Type RelatedEntityType()
	{
		return typeof(ResourceRelValueEntity);
	}

	/// <summary>
	/// Each call builds a new helper that works on the data carrier current at that moment.
	/// </summary>
	private PersonnelSupplierSync GetSupplierSync() => new PersonnelSupplierSync(GetServiceContext(), ResolveDataCarrier());

	private BankService GetBankService() => new BankService(GetServiceContext(), ResolveDataCarrier());

	protected internal override bool IsAutonumberEnabled() => true;

	protected internal override FlexiFieldManager<IPersonnel, PersonnelEntity> CreateEntityFactory()
	{
		return new FlexiFieldManager<IPersonnel, PersonnelEntity>(GetServiceContext(), ResolveDataCarrier());
	}

	protected internal override AddressImport CreateWildcardQuery()
	{
		return new AddressImport(GetServiceContext(), ResolveDataCarrier(), null);
	}

	protected internal override AssetBookSaverBase CreateAttachmentHandler()
	{
		return new ResourceRelValueMapper(GetServiceContext(), ResolveDataCarrier());
	}

	private IPersonnelDefaulter GetDefaulter() => _defaulter.Value;

	private ISystemParameter GetSystemParameter() => _systemParameter.Value;

	private IClientUseCase GetClientUseCase() => _clientUseCase.Value;

	private bool IsMultiSupplierEnabled()
	{
		// Looks up the HS_EQUAL_ID parameter for the request client and its system setup code only
		// once and caches the result.
		if (!_hsMultiSupplier.HasValue)
		{
			var agrSetup = GetClientUseCase().GetSystemSetupCode(Agresso.Foundation.AppContext.Request.Client);
			var available = GetSystemParameter().Get(Agresso.Interface.Fundamentals.Constants.SysParameter.HS_EQUAL_ID,
				Agresso.Foundation.AppContext.Request.Client, agrSetup, out _);

			_hsMultiSupplier = available;
		}

		return _hsMultiSupplier.Value;
	}

	protected internal override bool BeforeStartParsing()
	{
		// Sets the bank service's contact counter to -1 before parsing starts.
		GetBankService().SetNextContactNumber(-1);

		return true;
	}

	protected internal override void GetEmptyDataCarrier()
	{
		SetDataCarrier(((IUseCase) GetUseCase()).GetEmpty(GetServiceContext().Client));

		// Adds an IdHeaderEntity only when none exists, so calling this again does not create a
		// duplicate header.
		if (IsEnabledByDefault() && ResolveDataCarrier().Count("aagidheader") < 1)
		{
			ResolveDataCarrier().CreateTable<IdHeaderEntity>().CreateEntity<IdHeaderEntity>(true).Attach();
		}
	}

	protected internal override void CallCustomRelationServices(IMasterFile dbItem, PersonnelEntity entity)
	{
		GetSupplierSync().SetRelations(dbItem, entity);
		GetBankService().SetRelations(dbItem, entity);
	}

	protected internal override EntityQuery GetSelectQuery()
	{
		var query = new EntityQuery(typeof(PersonnelEntity));
		query.AddFilter("client", GetServiceContext().Client);
		// Selects only the current client's rows whose ids are in the import's id filter.
		query.AddFilter("resource_id", BinOpType.In, GetIdFilter());
		return query;
	}

	protected internal override TempTableQuery GetFilterQuery(IMasterFile dbItem)
	{
		return new TempTableQuery()
			.AppendExpression("client", TempTableOperator.EQ, GetServiceContext().Client).And()
			.AppendExpression("resource_id", TempTableOperator.EQ, dbItem.Id);
	}

	protected internal override void MapToEntity(IMasterFile dbItem, PersonnelEntity entity)
	{
		base.MapToEntity(dbItem, entity);

		// For updates that supply ParttimePct, a value that differs from the entity's value adds a
		// message, not an error, so the import continues.
		if (dbItem.Operation == Operation.Update && dbItem.FieldExists("ParttimePct", true))
		{
			var parttimePct = dbItem.GetFieldValue<double>("ParttimePct");

			if (entity.ParttimePct != parttimePct)
			{
				GetServiceContext().AddMessage($"Personnel {dbItem.Id}: Field \"Part-time %\" must be updated using the \"Personnel Rates\" screen aswell");
			}
		}

		entity.ResourceId = dbItem.GetFieldValue<string>("ResourceId");
		// MainResId is kept equal to ResourceId.
		entity.MainResId = entity.ResourceId;

		ValidateField(entity, dbItem, "main_res_id", "");

		// ResourceId is checked against resource_id only when the importer is not enabled by
		// default.
		if (!IsEnabledByDefault())
		{
			SetAndValidateIfValueIsDifferent(entity, dbItem, "ResourceId", "resource_id");
		}

		MapEntityFromMasterFile(entity, dbItem);
		SetAndValidateIfValueIsDifferent(entity, dbItem, "DateFrom", "date_from");

		GetDefaulter().DefaultNameField(GetServiceContext().Client, "name", entity);
	}

	protected override void SetAutonumberIdOnMainAndRelatedEntities(PersonnelEntity entity, string id, IMasterFile dbItem)
	{
		var supplierId = dbItem.GetFieldValue<string>("SupplierId");
		var supplierEntity = ResolveDataCarrier().SelectOne<SupplierEntity>($"apar_id = '{supplierId?.Replace("'", "''")}'");

		if (IsMultiSupplierEnabled() || (supplierEntity != null && entity.ResourceId == supplierEntity.SupplierID))
		{
			entity.SupplierId = id;
			if (supplierEntity != null)
			{
				supplierEntity.SupplierID = id;
			}
		}

		foreach (var relation in entity.Details<ResourceRelValueEntity>())
		{
			// A relation value that points back to this record's own attribute and id is rewritten
			// to the new id.
			if (relation.RelAttrId == dbItem.AttributeId && relation.RelValue == dbItem.Id)
			{
				relation.RelValue = id;
			}

			relation.ResourceId = id;
		}

		foreach (var employment in entity.Details<EmploymentEntity>())
		{
			employment.ResourceId = id;

			foreach (var relation in employment.Details<EmploymentRelValueEntity>())
			{
				relation.ResourceId = id;
			}
		}

		var dataCarrier = entity.GetDataCarrier();

		// Beneficiaries and document indexes are matched by the old ResourceId, so these loops
		// must run before entity.ResourceId is overwritten below.
		foreach (var beneficiary in dataCarrier.GetEntities<RelativesEntity>()
			         .Where(relEntity => relEntity.ResourceId == entity.ResourceId))
		{
			beneficiary.ResourceId = id;
		}

		foreach (var docIndex in dataCarrier.GetEntities<DocIndexValueEntity>()
			         .Where(docIndexEntity => docIndexEntity.IndexValue == entity.ResourceId))
		{
			docIndex.IndexValue = id;
		}

		entity.ResourceId = id;
		entity.MainResId = id;
	}

	protected internal override bool BeforeSave()
	{
		// Runs the beneficiary check first, so any error it adds makes this method return false
		// even when the base check passes.
		ValidateBeneficiaryContactsPercent();
		return base.BeforeSave() && !GetServiceContext().HasErrors();
	}

	protected internal override bool PostSave(bool saveSucceeded)
	{
		if (saveSucceeded)
		{
			// Stores the next contact number only when the save succeeded.
			GetBankService().SaveNextContactNumber();
		}

		return base.PostSave(saveSucceeded);
	}

	private void ValidateBeneficiaryContactsPercent()
	{
		// Groups every beneficiary relative in the carrier by ResourceId. Each group must sum to
		// exactly 100; for example, 60 + 30 = 90 adds an error for that resource.
		foreach (var resourceBeneficiary in ResolveDataCarrier().GetEntities<RelativesEntity>().Where(entity => entity.IsBeneficiary == true)
			         .GroupBy(relEntity => relEntity.ResourceId))
		{
			var percentSum = resourceBeneficiary.Sum(benef => benef.Percentage);

			if (percentSum > 100 || percentSum < 100)
			{
				GetServiceContext().AddError($"Resource {resourceBeneficiary.Key}. It's beneficiary contacts percentage must sum 100%. Current: {percentSum}%");
			}
		}
	}
}
