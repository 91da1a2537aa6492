/*
 * Maps the "Limit" child rows of a payment-and-deduction register master file onto limit entities,
 * identified by client, parent pd id and sequence number. GetFilterQuery finds an existing row by
 * those three values. MapToRelatedEntity assigns the same keys and then copies the balance, limit
 * field and alternative reference fields before running the base mapping.
 */
using Agresso.Interface.HRMS.Payroll;
using Agresso.Meta;
using CALVAREN.Service.AgressoServices.Base;
using CALVAREN.Service.Base;
using CALVAREN.Definition.Structures;

namespace CALVAREN.Service.AgressoServices.PaymentAndDeduction
{
    internal sealed class PaymentAndDeductionLimitService : BaseMultipleRelationService<IPDRegister, PDRegisterLimitEntity>
    {
        internal PaymentAndDeductionLimitService(CalvarenServiceContext ctx, Agresso.Meta.DataCarrier dataCarrier) : base(ctx, dataCarrier) { }

        protected override string RelatedMasterFileName
        {
            get { return "Limit"; }
        }

        protected override TempTableQuery GetFilterQuery(IRelatedMasterFile relatedMasterFile)
        {
            return new TempTableQuery()
                .AppendExpression("client", TempTableOperator.Eq, Ctx.Client)
                .And()
                .AppendExpression("pd", TempTableOperator.Eq, relatedMasterFile.ParentMasterFile.Id)
                .And()
                .AppendExpression("sequence_no", TempTableOperator.Eq, relatedMasterFile.GetFieldValue<int>("SequenceNo"));
        }

        protected override void MapToRelatedEntity(IRelatedMasterFile relatedMasterFile, PDRegisterLimitEntity relatedEntity)
        {
            // The key columns match the filter query, so a row found by GetFilterQuery is written
            // back under the same key.
            relatedEntity.Pd = relatedMasterFile.ParentMasterFile.Id;
            relatedEntity.SequenceNo = relatedMasterFile.GetFieldValue<int>("SequenceNo");
            // These three fields go through SetAndValidateIfValueIsDifferent instead of direct
            // assignment, as the dim value does in PayScaleService.
            SetAndValidateIfValueIsDifferent(relatedEntity, relatedMasterFile, "BalanceId", "balance_id");
            SetAndValidateIfValueIsDifferent(relatedEntity, relatedMasterFile, "LimitField", "limit_field");
            SetAndValidateIfValueIsDifferent(relatedEntity, relatedMasterFile, "AlternativePdAndValueReference", "alt_pd_value_ref");
            base.MapToRelatedEntity(relatedMasterFile, relatedEntity);
        }
    }
}
