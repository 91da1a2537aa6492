/*
 * Maps "Equipment" related master files of a course onto equipment rows. Rows are looked up by
 * client, attribute "IA", the parent course id and the master file's SequenceNo. Mapping writes
 * these same key values onto the row and runs the base mapping. It then derives the flags from the
 * checkbox values. The BeforeEntityAction override has an empty body, so no extra step runs here
 * before the entity action.
 */
namespace CALVAREN.Service.AgressoServices.Course
{
    using Agresso.Interface.HRMS.Training;
    using Agresso.Meta;
    using CALVAREN.Definition.Structures;
    using CALVAREN.Service.AgressoServices.Base;

    /// <summary>
    /// Service for working with Agresso Entity - <see cref="ICourse"/>.
    /// </summary>
    /// <seealso cref="BaseMultipleRelationService{TUseCase,TEntity}" />
    internal sealed class CourseEquipmentService : BaseMultipleRelationService<ICourse, EquipmentEntity>
    {
        internal CourseEquipmentService(CALVAREN.Service.Base.CalvarenServiceContext ctx, Agresso.Meta.DataCarrier dataCarrier) : base(ctx, dataCarrier) { }

        /// <inheritdoc />
        protected override string RelatedMasterFileName => "Equipment";

        /// <inheritdoc />
        protected override TempTableQuery GetFilterQuery(IRelatedMasterFile mf)
        {
            // Uses the same key fields as the competence relation, so equipment rows are told
            // apart by SequenceNo within a course.
            return
                new TempTableQuery()
                    .AppendExpression("client", TempTableOperator.Equal, this.Ctx.Client)
                    .And()
                    .AppendExpression("attribute_id", TempTableOperator.Equal, "IA")
                    .And()
                    .AppendExpression("dim_value", TempTableOperator.Equal, mf.ParentMasterFile.Id)
                    .And()
                    .AppendExpression("sequence_no", TempTableOperator.Equal, mf.GetFieldValue<int>("SequenceNo"));
        }

        /// <inheritdoc />
        protected override void MapToRelatedEntity(IRelatedMasterFile mf, EquipmentEntity relatedEntity)
        {
            relatedEntity.DimValue = mf.ParentMasterFile.Id;
            relatedEntity.AttributeId = "IA";
            // SequenceNo is copied from the master file so it matches the filter used to find the
            // row.
            relatedEntity.SequenceNo = mf.GetFieldValue<int>("SequenceNo");

            base.MapToRelatedEntity(mf, relatedEntity);
            // Flags are set after the base mapping, so they use the checkbox values as mapped.
            relatedEntity.SetBFlagsFromCheckBox();
        }

        /// <inheritdoc />
        protected override void BeforeEntityAction(EquipmentEntity relatedEntity)
        {
        }
    }
}
