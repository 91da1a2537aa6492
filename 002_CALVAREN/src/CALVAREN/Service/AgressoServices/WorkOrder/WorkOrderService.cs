/*
 * Saves work order master files. It finds rows by client and work_order, maps the incoming master
 * file's fields onto a WorkOrderEntity, and passes the "Invoice" related file to
 * WorkOrderInvoiceService. Before saving, it may drop one invoice rules header row that has no
 * invoice_code. When an autonumber replaces the placeholder id, the new id is pushed into matching
 * relation values, invoice info rows and document index values before the entity's own WorkOrder
 * changes.
 */
using Meta = Agresso.Meta;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Agresso.Interface.DocArchive;
using Agresso.Interface.Fundamentals.Attributes;
using Agresso.Interface.PCB.Project;
using CALVAREN.Common;
using CALVAREN.Definition.Structures;

using WorkOrderEntity = Agresso.Interface.PCB.Project.WorkOrderEntity;

namespace CALVAREN.Service.AgressoServices.WorkOrder
{
    internal sealed class WorkOrderService : Base.BaseMasterFileService<ICustomWorkOrder, WorkOrderEntity>
    {
        internal WorkOrderService(CALVAREN.Service.Base.CalvarenServiceContext ctx) : base(ctx) { }

        /// <summary>
        /// Each access builds a new instance. It shares Ctx and the same data carrier, so its
        /// invoice rows sit with the work order's rows.
        /// </summary>
        private WorkOrderInvoiceService WorkOrderInvoiceService => new WorkOrderInvoiceService(Ctx, CalvarenDataCarrier);
        /// <summary>
        /// Like the invoice service, the flexi field and relation services are rebuilt on every
        /// access over the shared carrier.
        /// </summary>
        protected internal override Shared.FlexiFieldService<ICustomWorkOrder, WorkOrderEntity> FlexiFieldService => new Shared.FlexiFieldService<ICustomWorkOrder, WorkOrderEntity>(Ctx, CalvarenDataCarrier);
        protected internal override Base.Interface.IRelationService RelationService => new Shared.RelationService(Ctx, CalvarenDataCarrier);
        /// <summary>
        /// Table and field names the base service uses for autonumbering work orders.
        /// </summary>
        protected override string AutoNumberEntityTable => "atsworkorder";
        protected override string AutoNumberField => "work_order";

        protected internal override bool BeforeSave()
        {
            // When more than one invoice rules header row exists, one with an empty invoice_code
            // is dropped before saving. Nothing is dropped if every row has an invoice_code.
            if (CalvarenDataCarrier.GetRows("atsInvRulesHeader").Count > 1)
            {
                // Only the first row with an empty code is removed. For example, three rows with
                // two empty codes leave two rows, one of them still empty.
                CalvarenDataCarrier.GetRows("atsInvRulesHeader").FirstOrDefault(a => string.IsNullOrEmpty(a.GetString("invoice_code")))?.Remove();
            }
            return base.BeforeSave();
        }

        /// <summary>
        /// Hooks the invoice relation into the base save flow for each work order master file.
        /// </summary>
        protected internal override void CallCustomRelationServices(IMasterFile calvarenMasterFile, WorkOrderEntity workOrderEntity) => WorkOrderInvoiceService.SetRelations(calvarenMasterFile, workOrderEntity);

        protected internal override Agresso.Foundation.EntityQuery GetSelectQuery()
        {
            Agresso.Foundation.EntityQuery query = new Agresso.Foundation.EntityQuery(typeof(WorkOrderEntity));
            query.AddFilter("client", Client);
            query.AddFilter("work_order", Agresso.Foundation.BinOpType.Equal, GetIdFilter());
            return query;
        }

        protected internal override Meta.TempTableQuery GetFilterQuery(IMasterFile currentMasterFile) => new Meta.TempTableQuery().AppendExpression("client", Meta.TempTableOperator.Equals, Client).And().AppendExpression("work_order", Meta.TempTableOperator.Equals, currentMasterFile.Id);

        protected internal override void MapToEntity(IMasterFile currentMasterFile, WorkOrderEntity workOrderEntity)
        {
            // The base mapping runs first, so the assignments below take precedence over it.
            base.MapToEntity(currentMasterFile, workOrderEntity);

            workOrderEntity.WorkOrder = currentMasterFile.GetFieldValue<string>("WorkOrder");

            // Project is only set on insert, so an update never moves an existing work order to
            // another project.
            if (currentMasterFile.Operation == Operation.Insert)
            {
                SetAndValidateIfValueIsDifferent(workOrderEntity, currentMasterFile, "Project", "project");
            }

            // InvFlag is read as a bool and then removed from the master file before the generic
            // mapping call that follows.
            if (currentMasterFile.FieldExists("InvFlag", true))
            {
                workOrderEntity.InvFlag = currentMasterFile.GetFieldValue<bool>("InvFlag");
                RemoveField(currentMasterFile, "InvFlag", false);
            }

            MapEntityFromMasterFile(workOrderEntity, currentMasterFile);
            // Each call pairs a master file field name with its entity column name.
            SetAndValidateIfValueIsDifferent(workOrderEntity, currentMasterFile, "Department", "department");
            SetAndValidateIfValueIsDifferent(workOrderEntity, currentMasterFile, "Dimension1", "dim1");
            SetAndValidateIfValueIsDifferent(workOrderEntity, currentMasterFile, "Dimension2", "dim2");
            SetAndValidateIfValueIsDifferent(workOrderEntity, currentMasterFile, "Dimension3", "dim3");
            SetAndValidateIfValueIsDifferent(workOrderEntity, currentMasterFile, "Dimension4", "dim4");

            SetAndValidateIfValueIsDifferent(workOrderEntity, currentMasterFile, "CustomerId", "customer_id");
            SetAndValidateIfValueIsDifferent(workOrderEntity, currentMasterFile, "InvAttrId", "inv_attr_id");
            SetAndValidateIfValueIsDifferent(workOrderEntity, currentMasterFile, "InvoiceCode", "invoice_code");
        }
        /// <summary>
        /// The placeholder id is a localized title with "[NEW]" as fallback; the carrier and entity
        /// arguments are not used.
        /// </summary>
        protected override string GetNewAutonumberId(Meta.DataCarrier carrier, WorkOrderEntity entity) => Agresso.Foundation.AppContext.Titles.GetTitle(44922, "[NEW]");

        protected override void SetAutonumberIdOnMainAndRelatedEntities(WorkOrderEntity entity, string newAutoNumberId, IMasterFile currentMasterFile)
        {
            // RelValue is replaced only where both the attribute and the value match this master
            // file. AttValFrom, AttValTo and AttValue are replaced on every relation row.
            foreach (RelValueEntity attributeEntity in entity.Details<RelValueEntity>())
            {
                if (attributeEntity.RelAttrId == currentMasterFile.AttributeId && attributeEntity.RelValue == currentMasterFile.Id)
                {
                    attributeEntity.RelValue = newAutoNumberId;
                }
                attributeEntity.AttValFrom = newAutoNumberId;
                attributeEntity.AttValTo = newAutoNumberId;
                attributeEntity.AttValue = newAutoNumberId;
            }

            foreach (InvinfoEntity invoiceEntity in entity.Details<InvinfoEntity>())
            {
                invoiceEntity.DimValue = newAutoNumberId;
            }

            // The match uses entity.WorkOrder, which still holds the old id here; that is why
            // WorkOrder is reassigned last.
            foreach (DocIndexValueEntity docIndexValueEntity in entity.GetDataCarrier().GetEntities<DocIndexValueEntity>().Where(dokw => dokw.IndexValue == entity.WorkOrder))
            {
                docIndexValueEntity.IndexValue = newAutoNumberId;
            }

            entity.WorkOrder = newAutoNumberId;
        }
    }
}
