// --------------------------------------------------------------------
//  Service     RelationService
//  ENVIRONMENT
//	Language	:	C#
//  DESCRIPTION
//      Service for Relation.
// --------------------------------------------------------------------
using System;
using System.Linq;

using Agresso.Interface.Fundamentals.Attributes;
using Agresso.Meta;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;
using Agresso.Types;
using Agresso.Foundation;
using CALVAREN.Service.Base.Exceptions;
using Agresso.Driver.Database;

namespace CALVAREN.Service.AgressoServices.Shared
{
    /// <summary>
    /// Serves relation value rows (RelValueEntity) for a master file's attribute. RetrieveValues
    /// loads matching rows into the shared data carrier. Each related master file is then resolved
    /// to one row, picked by its LineNo position in a cached, sorted list, or to a new row when no
    /// row is found at that position.
    /// </summary>
    internal sealed class RelationService : BaseMultipleRelationService<IRelValue, RelValueEntity>
    {
        internal RelationService(CALVAREN.Service.Base.CalvarenServiceContext ctx, Agresso.Meta.DataCarrier dataCarrier) : base(ctx, dataCarrier) { }

        protected override string RelatedMasterFileName => "_Relation";

        public override void RetrieveValues(IMasterFile masterFile)
        {
            // Builds a one-element SQL IN list, doubling single quotes so the id stays one
            // literal: an Id of O'Neil gives ('O''Neil'). A null Id turns into a null element,
            // which string.Join writes as empty, giving ('').
            string filter = "('";

            filter += string.Join("','", new[] { masterFile.Id?.Replace("'", "''") });
            filter += "')";
            RetrieveFromDb(filter);
        }

        /// <summary>
        /// Same IN-list literal as the single-file overload, but for several ids: ["A", "B'"] gives
        /// ('A','B'''). An empty array gives (''), and a null array makes Select throw.
        /// </summary>
        public override void RetrieveValues(string[] ids)
        {
            string filter = "('";

            filter += string.Join("','", ids.Select(id => id?.Replace("'", "''")));
            filter += "')";
            RetrieveFromDb(filter);
        }

        protected override void MapToRelatedEntity(IRelatedMasterFile relatedMasterFile, RelValueEntity entity)
        {
            // LineNo is the row's position in the sorted list read by
            // RetrieveEntityFromDataCarrier. It is removed here so the generic mapping at the end
            // does not carry it over to the entity.
            RemoveField(relatedMasterFile, "LineNo");

            // Map defaults
            entity.AttributeId = relatedMasterFile.ParentMasterFile.AttributeId;
            entity.Client = Ctx.Client;
            entity.AttValue = relatedMasterFile.Id;
            entity.RelAttrId = relatedMasterFile.GetFieldValue<string>("RelAttrId");
            // These defaults are applied only to a newly added row when the caller left the field
            // out. Rows that already exist keep their stored DateFrom, DateTo, Percentage and
            // Value1.
            if (!relatedMasterFile.FieldExists("DateFrom")
                && RowAdded)
            {
                entity.DateFrom = TDate.Min;
            }

            if (!relatedMasterFile.FieldExists("DateTo")
                && RowAdded)
            {
                entity.DateTo = TDate.Max;
            }

            if (!relatedMasterFile.FieldExists("Percentage")
                && RowAdded)
            {
                entity.Percentage = 100;
            }

            if (!relatedMasterFile.FieldExists("Value1")
                && RowAdded)
            {
                entity.Value1 = 0;
            }

            // Runs after the defaults, so any field the caller supplied overwrites the value set
            // above.
            MapEntityFromMasterFile(entity, relatedMasterFile);
        }

        /// <summary>
        /// A relation row is matched on client, attribute, related attribute id and value. The
        /// resulting FilterExpression also serves as the cache key in
        /// RetrieveEntityFromDataCarrier.
        /// </summary>
        protected override TempTableQuery GetFilterQuery(IRelatedMasterFile rmf)
        {
            var tmpQuery = new TempTableQuery()
                        .AppendExpression("client", TempTableOperator.Equal, Ctx.Client).And()
                        .AppendExpression("attribute_id", TempTableOperator.Equal, rmf.ParentMasterFile.AttributeId).And()
                        .AppendExpression("rel_attr_id", TempTableOperator.Equal, rmf.GetFieldValue<string>("RelAttrId")).And()
                        .AppendExpression("att_value", TempTableOperator.Equal, rmf.Id);
            return tmpQuery;
        }

        protected override RelValueEntity RetrieveRelatedEntity(IRelatedMasterFile rmf)
        {
            var tmpQuery = GetFilterQuery(rmf);
            RelValueEntity entity = RetrieveEntityFromDataCarrier(rmf, tmpQuery);

            // With no row at the requested position, a new row is created, and RowExists is left
            // unchanged. When a row is found, RowExists is set. Default values are then applied in
            // both cases.
            if (entity == null)
            {
                entity = CreateRowAndRetrieveAsEntity();
            }
            else
            {
                RowExists = true;
            }
            UseCase.SetDefaultValues(entity, true);
            return entity;
        }

        protected override RelValueEntity RetrieveEntityFromDataCarrier(IRelatedMasterFile rmf, TempTableQuery query)
        {
            // Each distinct filter is selected from the carrier once and then reused. Rows are
            // ordered by DateFrom, then by RelValue, so LineNo 0 is the earliest row.
            if (!Entities.ContainsKey(query.FilterExpression))
            {
                Entities.Add(query.FilterExpression, CalvarenDataCarrier
                                                    .SelectEntities<RelValueEntity>(query)
                                                    .OrderBy(x => x.DateFrom)
                                                    .ThenBy(x => x.RelValue)
                                                    .ToList());
            }

            // LineNo picks a row from that list. With 2 cached rows, LineNo 1 returns the second
            // row and LineNo 2 returns null, which makes the caller create a new row.
            int index = rmf.GetFieldValue<int>("LineNo");
            return Entities[query.FilterExpression].Count > index
                ? Entities[query.FilterExpression][index]
                : null;
        }

        /// <summary>
        /// Loads rows for this client and AttributeId whose att_value is in the given IN list. They
        /// are merged into the carrier's aglrelvalue table, where the filtered lookups above find
        /// them.
        /// </summary>
        private void RetrieveFromDb(string filter)
        {
            DataCarrier newData = null;
            var entityQuery = new EntityQuery(typeof(RelValueEntity));
            entityQuery.AddFilter("client", Ctx.Client);
            entityQuery.AddFilter("attribute_id", BinOpType.Equal, AttributeId);
            entityQuery.AddFilter("att_value", BinOpType.In, filter);
            try
            {
                newData = UseCase.Select(Ctx.Client, entityQuery, UseCase.GetEmpty(Ctx.Client));

                CalvarenDataCarrier.Merge(newData, "aglrelvalue");
            }
            catch (Exception ex)
            {
                Exception appEx = ex;

                Ctx.AddError(appEx);
                throw new UnhandledException("AgressoDB is corrupt. See inner details.", appEx);
            }
        }


    }
}
