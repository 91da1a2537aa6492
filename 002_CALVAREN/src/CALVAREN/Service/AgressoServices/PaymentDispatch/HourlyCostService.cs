/*
 * Saves cost rate records, which are identified within a client by unit, price element, cost
 * category, resource type and start period. Automatic numbering is turned off, so every key part
 * must come from the master file. The select query builds one equality filter per key part from
 * the base id filters. The temp-table filter reads the same parts as field values from the master
 * file. Mapping and row retrieval hand off to base-class helpers.
 */
using Agresso.Foundation;
using Agresso.Interface.PCB.Project;
using Agresso.Meta;
using Agresso.Types;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;
using CALVAREN.Service.Base;

namespace CALVAREN.Service.AgressoServices.PaymentDispatch
{
    internal sealed class HourlyCostService : BaseMasterFileService<ICostRates, CostRatesEntity>
    {
        internal HourlyCostService(CalvarenServiceContext ctx) : base(ctx) { }

        /// <summary>
        /// Returning false means the key is not generated on save; the caller must supply all five
        /// key fields.
        /// </summary>
        protected override bool HasAutoNumbering
        {
            get
            {
                return false;
            }
        }

        protected internal override EntityQuery GetSelectQuery()
        {
            var query = new EntityQuery(typeof(CostRatesEntity));
            query.AddFilter(CostRatesEntity.ColumnNames.Client, Client);
            // Each key part gets its own equality filter, read from the master file field of the
            // same name, so a row matches only when all five parts and the client agree.
            query.AddFilter(CostRatesEntity.ColumnNames.UnitId, BinOpType.Eq,
                GetIdFilter("UnitId"));
            query.AddFilter(CostRatesEntity.ColumnNames.PriceElemnt, BinOpType.Eq,
                GetIdFilter("PriceElemnt"));
            query.AddFilter(CostRatesEntity.ColumnNames.Costcategory, BinOpType.Eq,
                GetIdFilter("Costcategory"));
            query.AddFilter(CostRatesEntity.ColumnNames.ResourceTyp, BinOpType.Eq,
                GetIdFilter("ResourceTyp"));
            query.AddFilter(CostRatesEntity.ColumnNames.PeriodFrom, BinOpType.Eq,
                GetIdFilter("PeriodFrom"));
            return query;
        }

        protected internal override TempTableQuery GetFilterQuery(IMasterFile aMainMasterFile)
        {
            return new TempTableQuery()
                .AppendExpression(CostRatesEntity.ColumnNames.Client, TempTableOperator.Eq, Ctx.Client)
                .And()
                .AppendExpression(CostRatesEntity.ColumnNames.UnitId, TempTableOperator.Eq, aMainMasterFile.GetFieldValue<string>("UnitId"))
                .And()
                .AppendExpression(CostRatesEntity.ColumnNames.PriceElemnt, TempTableOperator.Eq, aMainMasterFile.GetFieldValue<string>("PriceElemnt"))
                .And()
                .AppendExpression(CostRatesEntity.ColumnNames.Costcategory, TempTableOperator.Eq, aMainMasterFile.GetFieldValue<string>("Costcategory"))
                .And()
                .AppendExpression(CostRatesEntity.ColumnNames.ResourceTyp, TempTableOperator.Eq, aMainMasterFile.GetFieldValue<string>("ResourceTyp"))
                .And()
                .AppendExpression(CostRatesEntity.ColumnNames.PeriodFrom, TempTableOperator.Eq, aMainMasterFile.GetFieldValue<int>("PeriodFrom"))
                ;
        }

        protected internal override void MapToEntity(IMasterFile aMasterFile, CostRatesEntity basicEntity)
        {
            // Base mapping runs first, and then the generic field copy runs; no field here is
            // validated one by one.
            base.MapToEntity(aMasterFile, basicEntity);
            
            MapEntityFromMasterFile(basicEntity, aMasterFile);
        }

        protected internal override IRow GetRow(IMasterFile aMasterFile)
        {
            // The row comes from RetrieveEntity for this master file instead of from the base
            // implementation.
            return RetrieveEntity(aMasterFile);
        }
    }
}
