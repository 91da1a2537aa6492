/*
 * Maps training-need master files onto Agresso training-requirement entities. Each record is
 * identified by the combination of ResourceId, RelAttrId and RelValue within a client. The select
 * query filters on all three key parts, and the filter query picks the matching row by the same
 * fields. Mapping writes the three key fields and AttributeId before the generic field mapping.
 */
using Agresso.Interface.HRMS.Training;
using Agresso.Foundation;
using Agresso.Meta;
using CALVAREN.Service.AgressoServices.Base;
using CALVAREN.Definition.Structures;

namespace CALVAREN.Service.AgressoServices.TrainingNeed
{
    /// <summary>
    /// Deliver interface with Agresso.
    /// </summary>
    internal sealed class TrainingNeedService : BaseMasterFileService<ITrainingReq, TrainingReqEntity>
    {
        internal TrainingNeedService(CALVAREN.Service.Base.CalvarenServiceContext ctx) : base(ctx) { }

        /// <summary>
        /// The CALVAREN type do not have automatic numbering.
        /// </summary>
        protected override bool HasAutoNumbering
        {
            get { return false; }
        }

        protected internal override EntityQuery GetSelectQuery()
        {
            // Each key part gets its own id filter, so the query only matches rows where resource,
            // relation attribute and relation value all match.
            EntityQuery entityQuery = new EntityQuery(typeof(TrainingReqEntity));
            entityQuery.AddFilter("client", Client);
            entityQuery.AddFilter("resource_id", BinOpType.eqFilterText, GetIdFilter("ResourceId"));
            entityQuery.AddFilter("rel_attr_id", BinOpType.eqFilterText, GetIdFilter("RelAttrId"));
            entityQuery.AddFilter("rel_value", BinOpType.eqFilterText, GetIdFilter("RelValue"));
            return entityQuery;
        }

        protected internal override TempTableQuery GetFilterQuery(IMasterFile masterFile)
        {
            TempTableQuery tempTableQuery = new TempTableQuery();
            // Values are read from the master file as strings. Row selection therefore needs all
            // three key fields, and a missing field is compared as its null value.
            tempTableQuery
                .AppendExpression("client", TempTableOperator.EqualTo, Ctx.Client)
                .And().AppendExpression("resource_id", TempTableOperator.EqualTo, masterFile.GetFieldValue<string>("ResourceId"))
                .And().AppendExpression("rel_attr_id", TempTableOperator.EqualTo, masterFile.GetFieldValue<string>("RelAttrId"))
                .And().AppendExpression("rel_value", TempTableOperator.EqualTo, masterFile.GetFieldValue<string>("RelValue"));
            return tempTableQuery;
        }

        protected internal override void MapToEntity(IMasterFile masterFile, TrainingReqEntity entity)
        {
            base.MapToEntity(masterFile, entity);
            SetAndValidateIfValueIsDifferent(entity, masterFile, "ResourceId", "resource_id");
            SetAndValidateIfValueIsDifferent(entity, masterFile, "RelAttrId", "rel_attr_id");
            SetAndValidateIfValueIsDifferent(entity, masterFile, "RelValue", "rel_value");
            // AttributeId is mapped explicitly but is not part of the lookup key, so changing it
            // updates the existing row instead of selecting a different one.
            SetAndValidateIfValueIsDifferent(entity, masterFile, "AttributeId", "attribute_id");
            MapEntityFromMasterFile(entity, masterFile);
        }
    }
}
