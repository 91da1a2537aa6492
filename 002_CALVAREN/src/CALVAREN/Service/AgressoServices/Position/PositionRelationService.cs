using Meta = Agresso.Meta;
using Agresso.Foundation;
using Agresso.Interface.HRMS.Common;
using Agresso.Interface.HRMS.Personnel;
using Agresso.Interface.HRMS.Position;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;
using System.Linq;

namespace CALVAREN.Service.AgressoServices.Position
{
    /// <summary>
    /// Service class for handling position relations.
    /// </summary>
    internal sealed class PositionRelationService : BaseMultipleRelationService<IPosition, EmploymentRelValueEntity>
    {
        internal PositionRelationService(CALVAREN.Service.Base.CalvarenServiceContext ctx, Agresso.Meta.DataCarrier dataCarrier) : base(ctx, dataCarrier) { }

        /// <summary>
        /// Gets the name of the related master file.
        /// </summary>
        protected override string RelatedMasterFileName => "_Relation";

        /// <summary>
        /// Maps Master data to a related entity.
        /// </summary>
        /// <param name="relatedMasterFile">The related master file.</param>
        /// <param name="entity">The entity to which data is mapped.</param>
        protected override void MapToRelatedEntity(IRelatedMasterFile relatedMasterFile, EmploymentRelValueEntity entity)
        {
            // The relation always belongs to the parent position, whatever the master file says.
            entity.PostId = relatedMasterFile.ParentMasterFile.Id;
            entity.RelAttrId = relatedMasterFile.GetFieldValue<string>("RelAttrId");

            // LineNo only picks the existing row by position. It is removed so the base mapping
            // does not treat it as a column.
            RemoveField(relatedMasterFile, "LineNo", false);
            // Defaults apply only to new rows with no value given: Percentage 100 and Value1 0.
            // Existing rows keep their stored values.
            if (!relatedMasterFile.FieldExists("Percentage", true)) if (RowAdded) entity.Percentage = 100;
            if (!relatedMasterFile.FieldExists("Value1", true)) if (RowAdded) entity.Value1 = 0;
            base.MapToRelatedEntity(relatedMasterFile, entity);
            // This is checked after the base mapping so the new DateTo is compared. A null
            // position DateTo never triggers it. The error is recorded and mapping is not stopped.
            if (CurrentParentEntity is PositionEntity _positionEntity && _positionEntity?.DateTo < entity.DateTo) Ctx.AddError($"Position id:{entity.PostId} Has relations with a date to greater than the position itself.");
        }

        /// <summary>
        /// Retrieves a relation level query.
        /// </summary>
        /// <param name="relatedMasterFile">The related master file.</param>
        /// <returns>The query for retrieving relation level.</returns>
        protected override Meta.TempTableQuery GetFilterQuery(IRelatedMasterFile relatedMasterFile)
        {
            return new Meta.TempTableQuery()
                .AppendExpression("client", Meta.TempTableOperator.Eq, Ctx.Client).And()
                .AppendExpression("post_id", Meta.TempTableOperator.Eq, relatedMasterFile.ParentMasterFile.Id).And()
                .AppendExpression("rel_attr_id", Meta.TempTableOperator.Eq, relatedMasterFile.GetFieldValue<string>("RelAttrId"));
        }
        protected override void BeforeEntityAction(EmploymentRelValueEntity entity)
        {

        }

        /// <summary>
        /// An edit is written as a delete plus an insert of a copy. The primary key check is off
        /// while the copy and the original share the same key, and it is turned back on after the
        /// delete.
        /// </summary>
        protected override void EditedEntityAction(EmploymentRelValueEntity entity)
        {
            CalvarenDataCarrier.PrimaryKeyOff("aprposrelvalue");

            var newEntity = (EmploymentRelValueEntity)CreateRowAndRetrieveAsEntity();

            newEntity.Copy(entity);
            entity.Delete();

            CalvarenDataCarrier.PrimaryKeyOn("aprposrelvalue");

            newEntity.AcceptChanges();
            newEntity.Attach();
            newEntity.SetAdded();
        }

        /// <summary>
        /// Retrieves an entity by line number from the Master Data Carrier.
        /// </summary>
        /// <param name="relatedMasterFile">The related master file.</param>
        /// <param name="filterQuery">The query for filtering the entities.</param>
        /// <returns>An entity from the data carrier.</returns>
        protected override EmploymentRelValueEntity RetrieveEntityFromDataCarrier(IRelatedMasterFile relatedMasterFile, Meta.TempTableQuery filterQuery)
        {
            // Rows are loaded once per filter expression and cached. Rows added later in the same
            // run are not in the cached list.
            if (!Entities.ContainsKey(filterQuery.FilterExpression))
            {
                // The order by DateFrom, then RelValue, defines LineNo. LineNo 0 is the row with
                // the earliest DateFrom.
                Entities.Add(filterQuery.FilterExpression, CalvarenDataCarrier.SelectEntities<EmploymentRelValueEntity>(filterQuery, false).OrderBy(e => e.DateFrom).ThenBy(e => e.RelValue).ToList());
            }

            var lineNo = relatedMasterFile.GetFieldValue<int>("LineNo");

            // A LineNo at or past the row count returns null. For example, with 2 rows, LineNo 2
            // returns null.
            if (Entities[filterQuery.FilterExpression].Count > lineNo)
            {
                return Entities[filterQuery.FilterExpression][lineNo];
            }

            return null;
        }
    }
}
