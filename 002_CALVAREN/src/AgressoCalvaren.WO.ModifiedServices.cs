/*
 * Imports work order master files into WorkOrderEntity records in the "atsworkorder" table, keyed
 * by "work_order". The base importer receives query builders and helper objects, each built from
 * the service context and the shared data carrier. MapToEntity copies master file fields onto the
 * entity and sets the project only on inserts. Before saving, a blank invoice rule header row is
 * dropped when there are several. When an autonumbered id is assigned, it is written to related
 * values, invoice info and matching document index values, and then to the work order itself.
 */
using System.Linq;
using CALVAREN.Service.AgressoServices.WorkOrder.Custom;
using Agresso.Foundation;
using Agresso.Interface.Fundamentals.Attributes;
using Agresso.Interface.PCB.Project;
using Agresso.Meta;
using IMasterFile = CALVAREN.Definition.Structures.IMasterFile;

internal sealed class CustomWorkOrderHandler : 
	MasterFileImporter<ICustomWorkOrder, WorkOrderEntity>
{

    /// <summary>
    /// Each call builds a new relation handler from the current service context and data carrier,
    /// and CallCustomRelationServices uses it to set relations for one entity.
    /// </summary>
    private WorkOrderRelationHandler
	CreateRelationHandler()
    {
		CALVAREN.Service.Base.CalvarenServiceContext 
		serviceContext = GetServiceContext();
		var mg = new WorkOrderRelationHandler
		(serviceContext, GetDataCarrier());
		return mg;
	}

    protected internal override FlexiFieldManager<ICustomWorkOrder, 
		WorkOrderEntity> CreateEntityFactory()
	{
		CALVAREN.Service.Base.CalvarenServiceContext 
		serviceContext = GetServiceContext();
		var mg = new FlexiFieldManager<ICustomWorkOrder, WorkOrderEntity>
		(serviceContext, GetDataCarrier());
		return mg;
	}

	/// <summary>
	/// The attachment handler is a RelValueRelationLoader that works on the same data carrier as
	/// the importer.
	/// </summary>
	protected internal override AssetBookSaverBase CreateAttachmentHandler()
    {
		CALVAREN.Service.Base.CalvarenServiceContext 
		serviceContext = GetServiceContext();
		var mg = new RelValueRelationLoader
		(serviceContext, GetDataCarrier());
		return mg;
	}

	protected override string GetEntityTableName() =>
        "atsworkorder";

    protected override string GetIdColumnName()=>
        "work_order";

    protected internal override bool BeforeSave()
    {
        // With more than one invoice rule header, the row without an invoice code is dropped
        // before saving. Nothing is dropped if every row has a code.
        if (GetDataCarrier().GetRows("atsInvRulesHeader").Count > 1)
        {
	        // FirstOrDefault removes only the first row whose invoice code is null or empty, so
	        // any other blank rows stay.
	        GetDataCarrier().GetRows(
		        "atsInvRulesHeader"
	        ).FirstOrDefault(r => string.IsNullOrEmpty(r.GetString("invoice_code")))?.Remove();
        }
        return base.BeforeSave();
    }

	protected internal override void CallCustomRelationServices(IMasterFile masterFile,
		WorkOrderEntity entity)
	{
		CreateRelationHandler().SetRelations(masterFile, entity);
    }
    protected internal override EntityQuery GetSelectQuery()
    {
        var query = new EntityQuery(typeof(WorkOrderEntity));
        // Reads work orders of the current client whose id matches the id filter through LIKE, so
        // the filter can be a pattern.
        query.AddFilter("client", GetClient());
        query.AddFilter("work_order", BinOpType.LIKE, GetIdFilter());
        return query;
    }

    protected internal override TempTableQuery GetFilterQuery(IMasterFile masterFile)
    {
        var query = new TempTableQuery();
        // Unlike GetSelectQuery, this filter matches the exact client and the exact work order id
        // of one master file.
        return query.AppendExpression("client", TempTableOperator.Equals, GetClient()).And().AppendExpression("work_order", TempTableOperator.Equals, masterFile.Id);
    }

	protected internal override void MapToEntity(IMasterFile masterFile, WorkOrderEntity entity)
    {
        base.MapToEntity(masterFile, entity);
        
        entity.WorkOrder = masterFile.GetFieldValue<string>("WorkOrder");

        // This call maps the project only when the operation is Insert.
        if (masterFile.Operation == CALVAREN.Common.Operation.Insert)
        {
            SetAndValidateIfValueIsDifferent(entity, masterFile, "Project", "project");
        }

        if (masterFile.FieldExists("InvFlag", true))
        {
            entity.InvFlag = masterFile.GetFieldValue<bool>("InvFlag");
            // The field is removed after it is read, before MapEntityFromMasterFile maps the
            // remaining fields.
            RemoveField(masterFile, "InvFlag", false);
        }
        MapEntityFromMasterFile(entity, masterFile);
        SetAndValidateIfValueIsDifferent(entity, masterFile, "Department", "department");
        SetAndValidateIfValueIsDifferent(entity, masterFile, "Dimension1", "dim1");
        SetAndValidateIfValueIsDifferent(entity, masterFile, "Dimension2", "dim2");
        SetAndValidateIfValueIsDifferent(entity, masterFile, "Dimension3", "dim3");
        SetAndValidateIfValueIsDifferent(entity, masterFile, "Dimension4", "dim4");
        SetAndValidateIfValueIsDifferent(entity, masterFile, "CustomerId", "customer_id");
        SetAndValidateIfValueIsDifferent(entity, masterFile, "InvAttrId", "inv_attr_id");
        SetAndValidateIfValueIsDifferent(entity, masterFile, "InvoiceCode", "invoice_code");
    }

    protected override string GetNewAutonumberId(DataCarrier dataCarrier, WorkOrderEntity entity)
    {
        // Returns the text of title 44922, with "[NEW]" passed as the default, instead of a
        // generated number, so every call gives the same value.
        return AppContext.Titles.GetTitle(44922, "[NEW]");
    }

    protected override void SetAutonumberIdOnMainAndRelatedEntities(WorkOrderEntity workOrder,
        string newId, IMasterFile masterFile)
    {
        foreach (var relValue in workOrder.Details<RelValueEntity>())
        {
            // RelValue is replaced only on rows that point back to this master file's attribute
            // and id. AttValFrom, AttValTo and AttValue are set to the new id on every related
            // value.
            if (relValue.RelAttrId == masterFile.AttributeId && relValue.RelValue == masterFile.Id)
            {
                relValue.RelValue = newId;
            }
            relValue.AttValFrom = newId;
            relValue.AttValTo = newId;
            relValue.AttValue = newId;
        }
        foreach (var invInfo in workOrder.Details<InvinfoEntity>())
        {
            invInfo.DimValue = newId;
        }
        // Document index values anywhere in the carrier that hold the current work order id are
        // rewritten as well.
        foreach (var indexValue in 
                 workOrder.GetDataCarrier().GetEntities<Agresso.Interface.DocArchive.DocIndexValueEntity>().Where(x => x.IndexValue == workOrder.WorkOrder))
        {
            indexValue.IndexValue = newId;
        }
        // The id is changed last because the Where filter above is evaluated during the loop and
        // compares against the old id.
        workOrder.WorkOrder = newId;
    }
}
