/*
 * Maps each related "Activity" entry of a project onto an ActivityEntity. The entity is identified
 * by client, the parent project's Id and the activity code. The project comes from the parent
 * master file rather than a static value, so this service does not depend on another service
 * having run first.
 */
using Agresso.Interface.PCB.Project;
using Agresso.Meta;
using CALVAREN.Common;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;

namespace CALVAREN.Service.AgressoServices.Project
{
    internal sealed class ProjectActivityService : BaseMultipleRelationService<IProject, ActivityEntity>
    {
        internal ProjectActivityService(CALVAREN.Service.Base.CalvarenServiceContext ctx, Agresso.Meta.DataCarrier dataCarrier) : base(ctx, dataCarrier) { }

        protected override string RelatedMasterFileName
        {
            get { return "Activity"; }
        }
        protected override TempTableQuery GetFilterQuery(IRelatedMasterFile relatedMasterFile)
        {
            return new TempTableQuery().AppendExpression("client", TempTableOperator.Equals, Ctx.Client)
                                       .And().AppendExpression("project", TempTableOperator.Equals, relatedMasterFile.ParentMasterFile.Id)
                                       .And().AppendExpression("activity", TempTableOperator.Equals, relatedMasterFile.GetFieldValue<string>("Activity"));
        }
        protected override void MapToRelatedEntity(IRelatedMasterFile relatedMasterFile, ActivityEntity entity)
        {
            entity.Project = relatedMasterFile.ParentMasterFile.Id;
            entity.Activity = relatedMasterFile.GetFieldValue<string>("Activity");

            //Validate that the id field is not empty
            if (relatedMasterFile.Operation == Operation.Insert)
                ValidateField(entity, relatedMasterFile, "activity", relatedMasterFile.GetFieldDisplayName("Activity"));

            base.MapToRelatedEntity(relatedMasterFile, entity);
        }
    }
}
