/*
 * Imports resource GL analysis rows, each holding a cost distribution percentage for a resource
 * and post, by overriding hooks of the base master-file service. GetSelectQuery and GetFilterQuery
 * locate existing rows, MapToEntity copies incoming fields onto an entity, and BeforeSave rejects
 * the save when percentages are over the limit. A single virtual entity in the shared data carrier
 * holds the client, the date range and a flag for PD cost distribution. MapToEntity reads that
 * entity without a null check, so GetEmptyDataCarrier must have attached it first.
 */
using Agresso.Foundation;
using Agresso.Interface.HRMS.Common;
using Agresso.Interface.HRMS.Personnel;
using Agresso.Meta;
using Agresso.Types;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;
using CALVAREN.Service.Base;
using System;
using System.Data;
using System.Linq;

namespace CALVAREN.Service.AgressoServices.PersonnelCostDistribution
{
    /// <summary>
    ///     This service is used within ACT integration between CALVAREN and Agresso System.
    ///     This service is used for importing Person Cost Distribution (PCD) data, only to save percent (%) in the PCD analysis.
    /// </summary>
    internal sealed class PersonnelCostDistributionService : BaseMasterFileService<IResourceGLAnalysis, ResGLAnalysisEntity>
    {
        /// <summary>
        /// Created only on first access through the Resource and Personnel properties.
        /// </summary>
        private readonly Lazy<IResource> _resource = ObjectFactory.CreateInstanceLazy<IResource>();
        private readonly Lazy<IPersonnel> _personnel = ObjectFactory.CreateInstanceLazy<IPersonnel>();

        public PersonnelCostDistributionService(CalvarenServiceContext ctx) : base(ctx)
        {
        }

        private IResource Resource => _resource.Value;
        private IPersonnel Personnel => _personnel.Value;

        protected internal override bool BeforeSave()
        {
            // The && short-circuits, so the percentage check runs and adds errors only when base
            // validation has passed.
            return base.BeforeSave() && ValidatePercentage();
        }

        protected internal override EntityQuery GetSelectQuery()
        {
            var query = new EntityQuery(typeof(ResGLAnalysisEntity));
            query.AddFilter("client", Client);
            query.AddFilter("resource_id", BinOpType.EQ, GetIdFilter("ResourceId"));
            query.AddFilter("post_id", BinOpType.EQ, GetIdFilter("PostId"));
            return query;
        }

        protected internal override void GetEmptyDataCarrier()
        {
            base.GetEmptyDataCarrier();
            var virtualEntity = CalvarenDataCarrier.Get<VirtualResGLAnalysisEntity>();
            // Returns early if the virtual entity already exists, so repeated calls keep one
            // instance and do not query the PD rules again.
            if (virtualEntity != null) return;

            virtualEntity = CalvarenDataCarrier.Create<VirtualResGLAnalysisEntity>();
            virtualEntity.Client = Ctx.Client;
            virtualEntity.PostId = string.Empty;
            virtualEntity.SequenceRef = -1;
            virtualEntity.PdCostDistrFlag = HasPdCostDistribution(Ctx.Client);

            CalvarenDataCarrier.Attach(virtualEntity);
        }

        private static bool HasPdCostDistribution(ClientContext client)
        {
            var query = new EntityQuery(typeof(PDRuleEntity));
            query.AddFilter("client", client);

            var ruleCollection = ObjectFactory.CreateInstance<IPDRule>().Select(client, query, "aprrules").GetEntities<PDRuleEntity>();
            // True if at least one PD rule for the client enables cost distribution; an empty rule
            // set gives false.
            return ruleCollection.Any(x => x.PDCostDistribution);
        }

        protected internal override TempTableQuery GetFilterQuery(IMasterFile masterFile)
        {
            // Matches one exact row on client, resource, post, sequence number and both dates. A
            // missing PostId is compared as an empty string instead of null.
            return new TempTableQuery()
                .AppendExpression("client", TempTableOperator.EQ, Ctx.Client).And()
                .AppendExpression("resource_id", TempTableOperator.EQ, masterFile.GetFieldValue<string>("ResourceId")).And()
                .AppendExpression("post_id", TempTableOperator.EQ, masterFile.GetFieldValue<string>("PostId") ?? "").And()
                .AppendExpression("sequence_no", TempTableOperator.EQ, masterFile.GetFieldValue<int>("SequenceNo")).And()
                .AppendExpression("date_from", TempTableOperator.EQ, masterFile.GetFieldValue<DateTime>("DateFrom")).And()
                .AppendExpression("date_to", TempTableOperator.EQ, masterFile.GetFieldValue<DateTime>("DateTo"));
        }

        protected internal override void MapToEntity(IMasterFile masterFile, ResGLAnalysisEntity entity)
        {
            base.MapToEntity(masterFile, entity);
            SetAndValidateIfValueIsDifferent(entity, masterFile, "ResourceId", "resource_id");
            SetAndValidateIfValueIsDifferent(entity, masterFile, "SequenceNo", "sequence_no");

            MapEntityFromMasterFile(entity, masterFile, "SequenceRef");

            if (entity.RowState == RowStateType.InsertedIntoDB)
            {
                //Set SequenceRef to bound it to existing DB row.
                //If this is not set, agresso will create another row with the same data but with different sequenceRef value.
                if (CalvarenDataCarrier.GetEntities<ResGLAnalysisEntity>().Any(x => x.RowState != RowStateType.InsertedIntoDB))
                {
                    // If every row in the carrier is InsertedIntoDB, the SequenceRef mapped from
                    // the master file is kept.
                    entity.SequenceRef = CalvarenDataCarrier.GetEntities<ResGLAnalysisEntity>().First(x => x.RowState != RowStateType.InsertedIntoDB).SequenceRef;
                }
            }

            var virtualEntity = CalvarenDataCarrier.Get<VirtualResGLAnalysisEntity>();
            // Overwritten for each mapped entity, so after several rows the virtual entity holds
            // the date range of the last one.
            virtualEntity.DateFrom = entity.DateFrom;
            virtualEntity.DateTo = entity.DateTo;
        }
        
        private bool ValidatePercentage()
        {
            // Sums percentages per resource and post. For example, 60 and 50 for the same pair
            // total 110, so that key is reported. A total of exactly 100 passes.
            var firstPercentage = CalvarenDataCarrier.GetEntities<ResGLAnalysisEntity>().GroupBy(
                x => new { x.ResourceId, x.PostId }).Where(g => g.Sum(x => x.Percentage) > 100.0).Select(x => x.Key).ToArray();
            foreach (var item in firstPercentage)
            {
                // The anonymous key prints as "{ ResourceId = ..., PostId = ... }", giving one
                // error per exceeded pair.
                Ctx.AddError(new Exception($"Cost distribution percentage exceeded in resource id: {item}"));
            }

            // Returns true only when no pair exceeded 100.
            return !firstPercentage.Any();
        }
    }
}
