/*
 * Maps the "Alternative" child rows of a pay scale master file onto wage rule entities.
 * GetFilterQuery locates an existing row by client, parent id, variant and period number.
 * MapToRelatedEntity writes those same key values plus the parent header's description before the
 * base mapping runs. BeforeEntityAction removes an existing, unmodified row whose state is
 * Deleted.
 */
using Agresso.Foundation;
using Agresso.Interface.HRMS.Payroll;
using Agresso.Interface.HRMS.Position;
using Agresso.Meta;
using Agresso.Types;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;
using CALVAREN.Service.Base;
using System.Collections.Generic;

namespace CALVAREN.Service.AgressoServices.PayScale
{
    internal sealed class PayScaleAlternativeService : BaseMultipleRelationService<IPayScale, WageRuleEntity>
    {
        internal PayScaleAlternativeService(CalvarenServiceContext ctx, Agresso.Meta.DataCarrier dataCarrier) : base(ctx, dataCarrier) { }

        protected override string RelatedMasterFileName
        {
            get { return "Alternative"; }
        }

        /// <summary>
        /// These four fields are the lookup key, and MapToRelatedEntity assigns the same values, so
        /// the two methods must stay in step or mapped rows will not be found again.
        /// </summary>
        protected override TempTableQuery GetFilterQuery(IRelatedMasterFile relatedMasterFile)
        {
            return new TempTableQuery()
                .AppendExpression("client", TempTableOperator.Eq, Ctx.Client)
                .And()
                .AppendExpression("wage_rule", TempTableOperator.Eq, relatedMasterFile.ParentMasterFile.Id)
                .And()
                .AppendExpression("variant", TempTableOperator.Eq, relatedMasterFile.GetFieldValue<int>("Variant"))
                .And()
                .AppendExpression("period_no", TempTableOperator.Eq, relatedMasterFile.GetFieldValue<int>("PeriodNo"));
        }

        protected override void BeforeEntityAction(WageRuleEntity relatedEntity)
        {
            base.BeforeEntityAction(relatedEntity);
            // A newly added row is never removed here. Removal happens only for a row that already
            // exists, was not modified and is in the Deleted state.
            if (!RowAdded)
            {
                if (!RowModified && RowExists && relatedEntity.RowState == RowStateType.Deleted)
                    relatedEntity.Remove();
            }
        }

        /// <summary>
        /// Turns the primary key off so the key columns can be assigned and then restored. Variant
        /// and period come from the alternative row, and the
        /// description comes from the current header entity.
        /// </summary>
        protected override void MapToRelatedEntity(IRelatedMasterFile relatedMasterFile, WageRuleEntity relatedEntity)
        {
            relatedEntity.GetDataCarrier().PrimaryKeyOff();
            relatedEntity.WageRule = relatedMasterFile.ParentMasterFile.Id;
            relatedEntity.Description = CurrentParentEntity.GetString("description");
            relatedEntity.Variant = relatedMasterFile.GetFieldValue<int>("Variant");
            relatedEntity.PeriodNo = relatedMasterFile.GetFieldValue<int>("PeriodNo");
            relatedEntity.GetDataCarrier().PrimaryKeyOn();
            // The base mapping runs after the key columns are set and the primary key is switched
            // back on.
            base.MapToRelatedEntity(relatedMasterFile, relatedEntity);
        }
    }
}
