/*
 * Creates and maps the supplier record linked to a personnel record. To create it, the handler
 * adds a supplier for the current personnel entity to the data carrier. The row is then read back
 * by client and that entity's SupplierId and marked as added. Mapping fills supplier fields from
 * the parent master file and the personnel entity, and finally sets the alternative supplier
 * client.
 */
using System;
using Agresso.Foundation;
using Agresso.Interface.Financials.CustomerSupplier;
using Agresso.Interface.HRMS.Personnel;
using Agresso.Meta;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.Base;

internal sealed class PersonnelSupplierSync : RelatedEntityCreateSyncBase<IPersonnel, SupplierEntity>
{
	/// <summary>
	/// Lazy, so the handler is created only on first use.
	/// </summary>
	private readonly Lazy<IPersonnelSupplierHandler> _personnelSupplierHandler = ObjectFactory.CreateInstanceLazy<IPersonnelSupplierHandler>();

	internal PersonnelSupplierSync(CalvarenServiceContext serviceContext, DataCarrier dataCarrier)
		: base(serviceContext, dataCarrier)
	{
	}

	private IPersonnelSupplierHandler GetPersonnelSupplierHandler()
	{
		return _personnelSupplierHandler.Value;
	}

	private PersonnelEntity GetPersonnelEntity()
	{
		// Yields null when the use-case entity is not a PersonnelEntity.
		return GetUseCaseEntity() as PersonnelEntity;
	}

	[System.Runtime.CompilerServices.SpecialName]
	protected override string GetEntityName()
	{
		return "Supplier";
	}

	protected override TempTableQuery GetFilterQuery(IRelatedMasterFile relatedMasterFile)
	{
		// Matches on the parent's SupplierId, the same key the create path uses to read the new
		// row back.
		return new TempTableQuery().AppendExpression("real_client", TempTableOperator.EQUAL, (object)GetServiceContext().Client).And()
			.AppendExpression("apar_id", TempTableOperator.EQUAL, (object)((IMasterFileBase)relatedMasterFile.ParentMasterFile).GetFieldValue<string>("SupplierId"));
	}

	protected override SupplierEntity CreateRowAndRetrieveAsEntity()
	{
		SuppressSetModified = true;
		GetPersonnelSupplierHandler().AddSupplierToDataCarrier(GetPersonnelEntity());
		TempTableQuery query = new TempTableQuery().AppendExpression("real_client", TempTableOperator.EQUAL, (object)GetServiceContext().Client)
			.And()
			.AppendExpression("apar_id", TempTableOperator.EQUAL, (object)GetPersonnelEntity()?.SupplierId);
		SupplierEntity obj = GetDataAccess().SelectOne<SupplierEntity>(query, false);
		((RowBase)obj).SetAdded();
		return obj;
	}

	protected override void MapToRelatedEntity(IRelatedMasterFile relatedMasterFile, SupplierEntity supplier)
	{
		// SupplierID is copied only when the parent has that field; otherwise the entity's current
		// id stays.
		if (((IMasterFileBase)relatedMasterFile.ParentMasterFile).FieldExists("SupplierId", true))
		{
			((SupplierEntityBase)supplier).SupplierID = ((IMasterFileBase)relatedMasterFile.ParentMasterFile).GetFieldValue<string>("SupplierId");
		}
		SetAndValidateIfValueIsDifferent(supplier, relatedMasterFile, "SupplierGroupID", "apar_gr_id");
		if (string.IsNullOrEmpty(((SupplierEntityBase)supplier).SupplierName))
		{
			((SupplierEntityBase)supplier).SupplierName = ((PersonnelEntityBase)GetPersonnelEntity()).Name;
		}
		if (string.IsNullOrEmpty(((SupplierEntityBase)supplier).ShortName))
		{
			((SupplierEntityBase)supplier).ShortName = ((IMasterFileBase)relatedMasterFile.ParentMasterFile).GetFieldValue<string>("ShortName");
		}
		// Runs after the ShortName fallback, so when both are empty the reference becomes the
		// parent's ShortName.
		if (string.IsNullOrEmpty(((SupplierEntityBase)supplier).ExternalReference))
		{
			((SupplierEntityBase)supplier).ExternalReference = ((SupplierEntityBase)supplier).ShortName;
		}
		// Only the exact value "0" is cleared; other customer ids are kept.
		if (((SupplierEntityBase)supplier).CustomerID == "0")
		{
			((SupplierEntityBase)supplier).CustomerID = string.Empty;
		}
		// Client is set after the base mapping, so the base mapping cannot change its final value.
		base.MapToRelatedEntity(relatedMasterFile, supplier);
		((SupplierEntityBase)supplier).Client = GetServiceContext().AlternativeClients.SuppClient;
	}
}
