/*
 * Turns the rows of a project's "Connection" related master file into ConnectEntity records
 * through the multiple-relation base service. GetFilterQuery finds the stored rows for one entry
 * by client and project id, narrowed further by whichever optional fields the row carries.
 * MapToRelatedEntity copies the project id and those optional fields onto the entity. It checks
 * that a non-empty work order or activity exists as a detail of the parent ProjectEntity, and
 * records an error and stops mapping when one does not.
 */
using Agresso.Interface.PCB.Project;
using Agresso.Meta;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;
using System.Linq;

namespace CALVAREN.Service.AgressoServices.Project
{
    internal sealed class ProjectConnectionService : BaseMultipleRelationService<IProject, ConnectEntity>
    {
        internal ProjectConnectionService(CALVAREN.Service.Base.CalvarenServiceContext ctx, Agresso.Meta.DataCarrier dataCarrier) : base(ctx, dataCarrier) { }

        protected override string RelatedMasterFileName => "Connection";
        /// <summary>
        /// Client and project are always matched, and each optional field present on the row adds
        /// one more equality clause. For example, a row with only Activity gives client AND project
        /// AND activity, and the other columns are left unfiltered.
        /// </summary>
        protected override TempTableQuery GetFilterQuery(IRelatedMasterFile dummyRelatedMasterFile)
        {
            var query = new TempTableQuery()
                .AppendExpression("client", TempTableOperator.Equals, Ctx.Client)
                .And().AppendExpression("project", TempTableOperator.Equals, dummyRelatedMasterFile.ParentMasterFile.Id);
            if (dummyRelatedMasterFile.FieldExists("Activity"))
                query.And().AppendExpression("activity", TempTableOperator.Equals, dummyRelatedMasterFile.GetFieldValue<string>("Activity"));
            if (dummyRelatedMasterFile.FieldExists("WorkOrder"))
                query.And().AppendExpression("work_order", TempTableOperator.Equals, dummyRelatedMasterFile.GetFieldValue<string>("WorkOrder"));
            if (dummyRelatedMasterFile.FieldExists("AttributeId"))
                query.And().AppendExpression("attribute_id", TempTableOperator.Equals, dummyRelatedMasterFile.GetFieldValue<string>("AttributeId"));
            if (dummyRelatedMasterFile.FieldExists("DimValue"))
                query.And().AppendExpression("dim_value", TempTableOperator.Equals, dummyRelatedMasterFile.GetFieldValue<string>("DimValue"));
            return query;
        }

        protected override void MapToRelatedEntity(IRelatedMasterFile relatedMasterFile, ConnectEntity relatedEntity)
        {
            // The parent project is fetched first because its WorkOrderEntity and ActivityEntity
            // details are the reference lists checked below.
            var projectEntity = relatedEntity.Parent<ProjectEntity>();
            relatedEntity.Project = relatedMasterFile.ParentMasterFile.Id;
            if (relatedMasterFile.FieldExists("WorkOrder"))
            {
                var refWorkOrder = relatedMasterFile.GetFieldValue<string>("WorkOrder");
                // A null or empty work order skips the lookup and is still assigned and passed to
                // ValidateField below.
                if (!string.IsNullOrEmpty(refWorkOrder))
                {
                    if (!projectEntity.Details<WorkOrderEntity>().Any(workOrder => workOrder.WorkOrder == refWorkOrder))
                    {
                        Ctx.AddError($"Project {relatedEntity.Project} has a invalid connection with workorder: {refWorkOrder}");
                        // Returning here skips the activity, attribute and dimension fields and
                        // the base mapping, so Project is the only value this call has set on the
                        // entity.
                        return;
                    }
                }
                relatedEntity.WorkOrder = refWorkOrder;
                ValidateField(relatedEntity, relatedMasterFile, "work_order",
                    relatedMasterFile.GetFieldDisplayName("WorkOrder"));
            }
            if (relatedMasterFile.FieldExists("Activity"))
            {
                var refActivity = relatedMasterFile.GetFieldValue<string>("Activity");
                if (!string.IsNullOrEmpty(refActivity))
                {
                    // The same rule as for work orders applies: a non-empty activity must match an
                    // activity already listed on the parent project.
                    if (!projectEntity.Details<ActivityEntity>().Any(activity => activity.Activity == refActivity))
                    {
                        Ctx.AddError($"Project {relatedEntity.Project} has a invalid connection with activity: {refActivity}");
                        return;
                    }
                }
                relatedEntity.Activity = refActivity;
                ValidateField(relatedEntity, relatedMasterFile, "activity", relatedMasterFile.GetFieldDisplayName("Activity"));
            }
            if (relatedMasterFile.FieldExists("AttributeId"))
            {
                // AttributeId and DimValue are copied without any lookup against the project's
                // details.
                relatedEntity.AttributeId = relatedMasterFile.GetFieldValue<string>("AttributeId");
                ValidateField(relatedEntity, relatedMasterFile, "attribute_id", relatedMasterFile.GetFieldDisplayName("AttributeId"));
            }
            if (relatedMasterFile.FieldExists("DimValue"))
            {
                relatedEntity.DimValue = relatedMasterFile.GetFieldValue<string>("DimValue");
                ValidateField(relatedEntity, relatedMasterFile, "dim_value", relatedMasterFile.GetFieldDisplayName("DimValue"));
            }
            // The base mapping runs only when neither reference check has returned early.
            base.MapToRelatedEntity(relatedMasterFile, relatedEntity);
        }

        protected override void BeforeEntityAction(ConnectEntity entity)
        {
            // When RowModified is true, the base BeforeEntityAction is skipped for this entity,
            // and the method does nothing else.
            if (RowModified) return;
            base.BeforeEntityAction(entity);
        }
    }
}
