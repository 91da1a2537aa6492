/*
 * Maps "Information" related master files of a course onto outline info rows. These are looked up
 * by client, attribute "IA", the master file's Type field and the parent course id. Unlike the
 * other course relations, no sequence number is used in the lookup. Mapping ties the row to the
 * parent course, sets SequenceNo to 0 and then runs the base mapping.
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
    internal sealed class CourseInformationService : BaseMultipleRelationService<ICourse, OutlineInfoEntity>
    {
        internal CourseInformationService(CALVAREN.Service.Base.CalvarenServiceContext ctx, Agresso.Meta.DataCarrier dataCarrier) : base(ctx, dataCarrier) { }

        /// <inheritdoc />
        protected override string RelatedMasterFileName => "Information";

        /// <inheritdoc />
        protected override TempTableQuery GetFilterQuery(IRelatedMasterFile mf)
        {
            // Type takes the place of SequenceNo, so rows for one course are told apart by type.
            return
                new TempTableQuery()
                    .AppendExpression("client", TempTableOperator.Equal, this.Ctx.Client)
                    .And()
                    .AppendExpression("attribute_id", TempTableOperator.Equal, "IA")
                    .And()
                    .AppendExpression("type", TempTableOperator.Equal, mf.GetFieldValue<string>("Type"))
                    .And()
                    .AppendExpression("dim_value", TempTableOperator.Equal, mf.ParentMasterFile.Id);
        }

        /// <inheritdoc />
        protected override void MapToRelatedEntity(IRelatedMasterFile mf, OutlineInfoEntity relatedEntity)
        {
            relatedEntity.DimValue = mf.ParentMasterFile.Id;
            relatedEntity.AttributeId = "IA";
            // Always 0, since the filter above does not key on sequence number.
            relatedEntity.SequenceNo = 0;

            base.MapToRelatedEntity(mf, relatedEntity);
        }
    }
}
