/*
 * Maps balance master-file records onto BalanceEntity rows whose attribute_id is always "C0".
 * GetSelectQuery loads candidate rows for the client using the id lists gathered from the input,
 * while GetFilterQuery picks out one row by its full key, including date_from. MapToEntity copies
 * the input fields onto the entity and then checks that no two periods for the same resource and
 * value overlap. Auto numbering is off, so every key part comes from the input.
 */
using System;
using System.Linq;
using Agresso.Foundation;
using Agresso.Interface.HRMS.RatesAndBalances;
using Agresso.Meta;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;

namespace CALVAREN.Service.AgressoServices.Balance
{
    internal sealed class BalanceService : BaseMasterFileService<IBalance, BalanceEntity>
    {
        internal BalanceService(CALVAREN.Service.Base.CalvarenServiceContext ctx) : base(ctx) { }

        protected override bool HasAutoNumbering => false;

        protected internal override EntityQuery GetSelectQuery()
        {
            var selectQuery = new EntityQuery(typeof(BalanceEntity));
            selectQuery.AddFilter("client", base.Client);
            selectQuery.AddFilter("attribute_id", BinOpType.Equal, "C0");
            selectQuery.AddFilter("dim_value", BinOpType.In, base.GetIdFilter("DimValue"));
            selectQuery.AddFilter("value_id", BinOpType.In, base.GetIdFilter("ValueId"));          
            selectQuery.AddFilter("attribute_id2", BinOpType.In, base.GetIdFilter("AttributeId2"));
            selectQuery.AddFilter("dim_value2", BinOpType.In, base.GetIdFilter("DimValue2"));
            return selectQuery;
        }

        protected internal override TempTableQuery GetFilterQuery(IMasterFile mf)
        {
            // Null key strings become empty strings so every expression still has a value;
            // date_from is part of the key, so one resource and value can have several rows with
            // different start dates.
            return new TempTableQuery().AppendExpression("client", TempTableOperator.Equal, base.Ctx.Client).And().AppendExpression("dim_value", TempTableOperator.Equal, mf.GetFieldValue<string>("DimValue") ?? string.Empty).And().AppendExpression("value_id", TempTableOperator.Equal, mf.GetFieldValue<string>("ValueId") ?? string.Empty).And().AppendExpression("date_from", TempTableOperator.Equal, mf.GetFieldValue<DateTime>("DateFrom")).And().AppendExpression("attribute_id2", TempTableOperator.Equal, mf.GetFieldValue<string>("AttributeId2") ?? string.Empty).And().AppendExpression("dim_value2", TempTableOperator.Equal, mf.GetFieldValue<string>("DimValue2") ?? string.Empty);
        }

        protected internal override void MapToEntity(IMasterFile mf, BalanceEntity entity)
        {
            base.MapToEntity(mf, entity);
            // Forced to "C0" so the row stays within the rows GetSelectQuery loads.
            entity.AttributeId = "C0";
            entity.DimValue = mf.GetFieldValue<string>("DimValue");
            entity.ValueId = mf.GetFieldValue<string>("ValueId");
            entity.DateFrom = mf.GetFieldValue<DateTime>("DateFrom");
            // Only inserts assign DateTo directly and pass the key fields through
            // SetAndValidateIfValueIsDifferent; DateTo, AttributeId2 and DimValue2 go through it
            // for every operation.
            if (mf.Operation == CALVAREN.Common.Operation.Insert)
            {
                entity.DateTo = mf.GetFieldValue<DateTime>("DateTo");
                base.SetAndValidateIfValueIsDifferent(entity, mf, "DimValue", "dim_value");
                base.SetAndValidateIfValueIsDifferent(entity, mf, "ValueId", "value_id");
                base.SetAndValidateIfValueIsDifferent(entity, mf, "DateFrom", "date_from");
            }
            base.SetAndValidateIfValueIsDifferent(entity, mf, "DateTo", "date_to");
            base.SetAndValidateIfValueIsDifferent(entity, mf, "AttributeId2", "attribute_id2");
            base.SetAndValidateIfValueIsDifferent(entity, mf, "DimValue2", "dim_value2");
            base.MapEntityFromMasterFile(entity, mf, new string[0]);
            // Runs last so the check sees the dates as finally mapped.
            this.ValidateOverlapping(entity);
        }

        private void ValidateOverlapping(BalanceEntity entity)
        {
            // Selects rows with the same value_id and dim_value and counts those whose period
            // intersects the entity's. Example: an entity from day 1 to day 90 and an item from
            // day 60 to day 180 overlap (1 < 180 and 60 < 90). An item starting on day 90 does not
            // (90 < 90 is false), so a period may start on the day another ends. One match is
            // tolerated, which covers the entity matching itself when it is among the selected
            // rows.
            if (CalvarenDataCarrier.SelectEntities<BalanceEntity>("value_id = '" + EscapeLiteral(entity.ValueId) + "' AND dim_value = '" + EscapeLiteral(entity.DimValue) + "'").Count((BalanceEntity item) => entity.DateFrom < item.DateTo && item.DateFrom < entity.DateTo) > 1)
            {
                // The error is recorded on the context rather than thrown, so processing
                // continues.
                base.Ctx.AddError(new Exception("Overlapping in dates with resource_id = '" + entity.DimValue + "' and value = '" + entity.ValueId + "'"));
            }
        }

        /// <summary>
        /// Doubles single quotes so the value can sit inside a quoted SQL literal; for example a'b
        /// becomes a''b, and null becomes an empty string.
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            return (value ?? string.Empty).Replace("'", "''");
        }
    }
}
