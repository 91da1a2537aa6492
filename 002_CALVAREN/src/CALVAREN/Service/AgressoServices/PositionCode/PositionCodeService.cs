/*
 * Handles position code master files on top of a generic master file service. It names the
 * autonumber table and column, loads one entity by session client and post code, and maps incoming
 * fields onto that entity. Before handling, it refuses an existing row while workflow is active
 * for the client and a mapping row exists for the code. When autonumbering supplies a real code,
 * the code is written into related attribute values, matching document index values and the
 * entity.
 */
using Agresso.Interface.Fundamentals.WorkFlow;
using System;
using System.Linq;
using Agresso.Foundation;
using Agresso.Interface.DocArchive;
using Agresso.Interface.Fundamentals.Attributes;
using Agresso.Interface.HRMS.Position;
using Agresso.Meta;
using Agresso.Types;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;
using CALVAREN.Service.AgressoServices.Base.Interface;
using CALVAREN.Service.AgressoServices.Shared;
using CALVAREN.Service.Base;
using CALVAREN.Service.Base.Exceptions;

namespace CALVAREN.Service.AgressoServices.PositionCode
{
    internal sealed class PositionCodeService : BaseMasterFileService<IPositionCode, PositionCodeEntity>
    {
        internal PositionCodeService(CalvarenServiceContext ctx) : base(ctx) { }

        protected override string AutoNumberEntityTable => "aprposcode";

        protected override string AutoNumberField => "post_code";

        protected internal override FlexiFieldService<IPositionCode, PositionCodeEntity> FlexiFieldService => 
            new FlexiFieldService<IPositionCode, PositionCodeEntity>(Ctx, CalvarenDataCarrier);

        protected internal override IRelationService RelationService => new RelationService(Ctx, CalvarenDataCarrier);

        protected internal override bool AllowAutonumber => true;

        private static ICreateWorkflow GetCreateWorkflow()
        {
            return ObjectFactory.CreateInstance<ICreateWorkflow>();
        }

        private static IObjectId GetObjectId()
        {
            return ObjectFactory.CreateInstance<IObjectId>();
        }

        protected internal override EntityQuery GetSelectQuery()
        {
            var query = new EntityQuery(typeof(PositionCodeEntity));
            query.AddFilter("client", Client);
            query.AddFilter("post_code", BinOpType.Equal, GetIdFilter());
            return query;
        }

        protected internal override TempTableQuery GetFilterQuery(IMasterFile masterFile)
        {
            return new TempTableQuery()
                .AppendExpression("client", TempTableOperator.Equals, Client)
                .And()
                .AppendExpression("post_code", TempTableOperator.Equals, masterFile.Id);
        }

        /// <summary>
        /// Base checks run first. The extra check only applies to rows already in the database
        /// (CreatedInDb), so new position codes pass it. Because of &amp;&amp;, the mapping table
        /// query only runs when the POCO workflow is in use for the client.
        /// </summary>
        protected internal override void BeforeHandleMasterfile(IMasterFile masterFile, PositionCodeEntity mainEntity)
        {
            base.BeforeHandleMasterfile(masterFile, mainEntity);

            if (mainEntity.RowState == RowStateType.CreatedInDb &&
                GetCreateWorkflow().IsWorkflowInUse(mainEntity.Client, "POCO") &&
                HasObjectBeenAdded(masterFile.Id))
            {
                throw new CalvarenServiceException(masterFile.Id, "The position code has not been approved in workflow");
            }
        }

        /// <summary>
        /// Counts rows for the session client and this post code in the mapping table that the
        /// object id service returns for aprposcode. Single quotes are doubled so each value stays
        /// inside its SQL string literal, e.g. AB'C becomes AB''C.
        /// </summary>
        private bool HasObjectBeenAdded(string postCode)
        {
            var client = Ctx.Client?.Replace("'", "''");
            var code = postCode?.Replace("'", "''");
            var sql = new Sql(
                $"SELECT COUNT(*) FROM {GetObjectId().GetMappingTable("aprposcode")} WHERE client = '{client}' AND post_code = '{code}'");

            var result = 0;
            DatabaseContext.Current.ReadValue(sql, ref result);

            return result > 0;
        }

        protected internal override void MapToEntity(IMasterFile masterFile, PositionCodeEntity entity)
        {
            base.MapToEntity(masterFile, entity);

            entity.PostCode = masterFile.GetFieldValue<string>("PostCode");

            SetAndValidateIfValueIsDifferent(entity, masterFile, "WageRule", "wage_rule");
            SetAndValidateIfValueIsDifferent(entity, masterFile, "Variant", "variant");

            // Without a DateTo in the master file, the entity's end date is set to TDate.Max.
            if (!masterFile.FieldExists("DateTo", true))
            {
                entity.DateTo = TDate.Max;
            }

            MapEntityFromMasterFile(entity, masterFile);
        }

        /// <summary>
        /// Relation values are only rewritten when they point to this master file's attribute and
        /// its old id. The three attribute value columns of every RelValueEntity detail are set to
        /// newId whether or not they matched.
        /// </summary>
        protected override void SetAutonumberIdOnMainAndRelatedEntities(PositionCodeEntity mainEntity, string newId,
            IMasterFile masterFile)
        {
            foreach (var attribute in mainEntity.Details<RelValueEntity>())
            {
                if (attribute.RelAttrId == masterFile.AttributeId && attribute.RelValue == masterFile.Id)
                {
                    attribute.RelValue = newId;
                }

                attribute.AttValFrom = newId;
                attribute.AttValTo = newId;
                attribute.AttValue = newId;
            }

            // The filter compares against the old PostCode, so PostCode is replaced only after
            // this loop. With PostCode "X" and newId "P100", each index value "X" becomes "P100".
            // Setting PostCode first would make the filter miss the old values.
            foreach (var indexEntity in 
                mainEntity.GetDataCarrier()
                .GetEntities<DocIndexValueEntity>()
                .Where(dc => dc.IndexValue == mainEntity.PostCode))
            {
                indexEntity.IndexValue = newId;
            }

            mainEntity.PostCode = newId;
        }
    }
}
