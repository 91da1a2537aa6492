/*
 * Maintains valuedef rows for two kinds of record that share one table. Rate value references are
 * stored with value_type 0, and any other master file is stored with value_type 1.
 * BeforeStartParsing reads the kind once from the first master file and keeps it in a field. The
 * select query, the per-record filter and MapToEntity all read that field, so every record in a
 * run is handled as that one kind.
 */
using System.Linq;
using Agresso.Foundation;
using Agresso.Interface.HRMS.RatesAndBalances;
using Agresso.Meta;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;

namespace CALVAREN.Service.AgressoServices.BalanceRateValue
{
    internal sealed class BalanceRateValueService : BaseMasterFileService<IValuedef, ValuedefEntity>
    {
        internal BalanceRateValueService(CALVAREN.Service.Base.CalvarenServiceContext ctx) : base(ctx) { }

        /// <summary>
        /// Set in BeforeStartParsing and read by all later steps; true means rate value references
        /// (value_type 0).
        /// </summary>
        private bool _isRateValueRef;

        protected override bool HasAutoNumbering => false;

        protected internal override bool BeforeStartParsing()
        {
            // First throws if MasterFiles is empty, so this assumes at least one record and takes
            // the kind from that first record alone.
            this._isRateValueRef = base.Ctx.MasterFiles.First<IMasterFile>().MasterFileName == "RateValueReference";
            return base.BeforeStartParsing();
        }

        protected internal override EntityQuery GetSelectQuery()
        {
            var selectQuery = new EntityQuery(typeof(ValuedefEntity));
            selectQuery.AddFilter("client", base.Client);
            selectQuery.AddFilter("value_id", BinOpType.In, base.GetIdFilter("ValueId"));
            // Must match the value_type used in GetFilterQuery and MapToEntity, or rows written in
            // one kind would not be found again.
            selectQuery.AddFilter("value_type", BinOpType.Equal, (!this._isRateValueRef) ? 1 : 0);
            return selectQuery;
        }

        protected internal override TempTableQuery GetFilterQuery(IMasterFile mf)
        {
            return new TempTableQuery().AppendExpression("client", TempTableOperator.Equal, base.Ctx.Client).And().AppendExpression("value_id", TempTableOperator.Equal, mf.GetFieldValue<string>("ValueId")).And().AppendExpression("value_type", TempTableOperator.Equal, (!this._isRateValueRef) ? 1 : 0);
        }

        protected internal override void MapToEntity(IMasterFile mf, ValuedefEntity entity)
        {
            base.MapToEntity(mf, entity);
            base.SetAndValidateIfValueIsDifferent(entity, mf, "ValueId", "value_id");
            // Rate references carry only the virtual-rate flag and formula, while the other kind
            // carries the time-sheet and absence settings instead.
            if (this._isRateValueRef)
            {
                entity.ValueType = 0;
                base.SetAndValidateIfValueIsDifferent(entity, mf, "IsVirtualRate", "is_virtual_rate");
                base.SetAndValidateIfValueIsDifferent(entity, mf, "FormulaId", "formula_id");
            }
            else
            {
                entity.ValueType = 1;
                base.SetAndValidateIfValueIsDifferent(entity, mf, "ShowTSE", "show_tse");
                base.SetAndValidateIfValueIsDifferent(entity, mf, "RegUnit", "reg_unit");
                base.SetAndValidateIfValueIsDifferent(entity, mf, "CompleteInTS", "complete_in_ts");
                base.SetAndValidateIfValueIsDifferent(entity, mf, "ShowAbsence", "show_absence");
                base.SetAndValidateIfValueIsDifferent(entity, mf, "CompleteInAbsence", "complete_in_absence");
            }
            // Runs after the kind-specific fields are set, passing an empty exclusion list.
            base.MapEntityFromMasterFile(entity, mf, new string[0]);
        }
    }
}
