/*
 * Maps each row of a project's "Milestone" related master file onto a MilestoneEntity through the
 * multiple-relation base service. The filter and the mapping use the same key: client, a dimension
 * value equal to the project id, and the row's Milestone value.
 */
using Agresso.Interface.PCB.Project;
using Agresso.Meta;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;

namespace CALVAREN.Service.AgressoServices.Project
{
    internal class ProjectMilestoneService : BaseMultipleRelationService<IProject, MilestoneEntity>
    {
        internal ProjectMilestoneService(CALVAREN.Service.Base.CalvarenServiceContext ctx, Agresso.Meta.DataCarrier dataCarrier) : base(ctx, dataCarrier) { }

        protected override string RelatedMasterFileName => "Milestone";

        protected override TempTableQuery GetFilterQuery(IRelatedMasterFile dummyRelatedMasterFile)
        {
            // The Milestone field is read without a FieldExists check, unlike the optional fields
            // in the connection service.
            return new TempTableQuery()
                .AppendExpression("client", TempTableOperator.Equals, Ctx.Client)
                .And().AppendExpression("dim_value", TempTableOperator.Equals, dummyRelatedMasterFile.ParentMasterFile.Id)
                .And().AppendExpression("milestone", TempTableOperator.Equals, dummyRelatedMasterFile.GetFieldValue<string>("Milestone"));
        }

        protected override void MapToRelatedEntity(IRelatedMasterFile relatedMasterFile, MilestoneEntity relatedEntity)
        {
            relatedEntity.DimValue = relatedMasterFile.ParentMasterFile.Id;
            // Every milestone gets the fixed attribute id "B0"; it is never read from the row.
            relatedEntity.AttributeId = "B0";
            relatedEntity.Milestone = relatedMasterFile.GetFieldValue<string>("Milestone");
            // The key fields are assigned before the base mapping runs.
            base.MapToRelatedEntity(relatedMasterFile, relatedEntity);
        }
    }
}
