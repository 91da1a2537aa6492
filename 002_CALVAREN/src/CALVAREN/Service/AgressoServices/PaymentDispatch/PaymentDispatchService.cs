/*
 * Saves payment transfer records, which are identified by a resource and a sequence number within
 * the client. Automatic numbering is off, and the id filter is redirected to the ResourceId field.
 * As a result, the select query matches every sequence row of a resource, while the temp-table
 * filter narrows to one row by adding SequenceNo.
 */
using Agresso.Foundation;
using Agresso.Interface.HRMS.Personnel;
using Agresso.Meta;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;
using CALVAREN.Service.Base;

namespace CALVAREN.Service.AgressoServices.PaymentDispatch
{
    internal sealed class
        PaymentDispatchService : BaseMasterFileService<IPaytransfer, PaytransferEntity>
    {
        internal PaymentDispatchService(CalvarenServiceContext ctx) : base(ctx) { }

        protected override bool HasAutoNumbering
        {
            get { return false; }
        }

        /// <summary>
        /// Makes the base id filter use the ResourceId field, which GetSelectQuery relies on below.
        /// </summary>
        protected override string GetIdFilter()
        {
            return GetIdFilter("ResourceId");
        }

        protected internal override EntityQuery GetSelectQuery()
        {
            var query = new EntityQuery(typeof(PaytransferEntity));
            query.AddFilter(PaytransferEntity.ColumnNames.Client, Client);
            // No sequence number filter is added here, so all transfer rows of the resource are
            // selected.
            query.AddFilter(PaytransferEntity.ColumnNames.ResourceId, BinOpType.Eq, GetIdFilter());

            return query;
        }

        protected internal override TempTableQuery GetFilterQuery(IMasterFile aMainMasterFile)
        {
            return new TempTableQuery()
                .AppendExpression(PaytransferEntity.ColumnNames.Client, TempTableOperator.Eq, Client)
                .And()
                .AppendExpression(PaytransferEntity.ColumnNames.ResourceId, TempTableOperator.Eq, aMainMasterFile.Id)
                .And()
                .AppendExpression(PaytransferEntity.ColumnNames.SequenceNo, TempTableOperator.Eq, aMainMasterFile.GetFieldValue<int>("SequenceNo"));
            
            }

        protected internal override void MapToEntity(IMasterFile aMasterFile, PaytransferEntity basicEntity)
        {
            base.MapToEntity(aMasterFile, basicEntity);
            // Both key fields are set and validated before the generic copy, which runs last.
            SetAndValidateIfValueIsDifferent(basicEntity, aMasterFile, "SequenceNo", PaytransferEntity.ColumnNames.SequenceNo);
            SetAndValidateIfValueIsDifferent(basicEntity, aMasterFile, "ResourceId", PaytransferEntity.ColumnNames.ResourceId);
            MapEntityFromMasterFile(basicEntity, aMasterFile);
        }

    }
}
