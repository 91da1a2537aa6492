/*
 * Maps a project's single "Invoice" related master file onto one InvinfoEntity through the
 * single-relation base service. The stored row is found by client and by a dimension value equal
 * to the parent project id.
 */
using Agresso.Interface.PCB.Project;
using Agresso.Meta;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;

namespace CALVAREN.Service.AgressoServices.Project
{
    internal sealed class ProjectInvoiceService : BaseSingleRelationService<IProject, InvinfoEntity>
    {
        internal ProjectInvoiceService(CALVAREN.Service.Base.CalvarenServiceContext ctx, Agresso.Meta.DataCarrier dataCarrier) : base(ctx, dataCarrier) { }

        protected override string RelatedMasterFileName => "Invoice";

        protected override TempTableQuery GetFilterQuery(IRelatedMasterFile dummyRelatedMasterFile)
        {
            // The project id is matched against the dim_value column, so each project has at most
            // one invoice row per client.
            return new TempTableQuery()
                .AppendExpression("client", TempTableOperator.Equals, Ctx.Client)
                .And().AppendExpression("dim_value", TempTableOperator.Equals, dummyRelatedMasterFile.ParentMasterFile.Id);
        }

        protected override void MapToRelatedEntity(IRelatedMasterFile relatedMasterFile, InvinfoEntity relatedEntity)
        {
            // The key is set before the base mapping runs.
            relatedEntity.DimValue = relatedMasterFile.ParentMasterFile.Id;
            base.MapToRelatedEntity(relatedMasterFile, relatedEntity);
        }
    }
}
