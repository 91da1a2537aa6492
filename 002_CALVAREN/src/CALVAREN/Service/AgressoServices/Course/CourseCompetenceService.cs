/*
 * Maps "Competence" related master files of a course onto course competence rows, and can also add
 * a default competence row for each new course. GetFilterQuery finds an existing row by client,
 * attribute "IA", the parent course id and the related file's SequenceNo. MapToRelatedEntity ties
 * the row to the parent course, copies the relation fields through validation, and then hands over
 * to the base mapping. CreateDefaultCompetences does not use master files; it reads courses
 * straight from the data carrier.
 */
namespace CALVAREN.Service.AgressoServices.Course
{
    using System.Linq;
    using Agresso.Interface.HRMS.Training;
    using Agresso.Meta;
    using Agresso.Types;
    using JetBrains.Annotations;
    using CALVAREN.Definition.Structures;
    using CALVAREN.Service.AgressoServices.Base;

    /// <summary>
    /// Service for working with Agresso Entity - <see cref="ICourse"/>.
    /// </summary>
    /// <seealso cref="BaseMultipleRelationService{TUseCase,TEntity}" />
    internal sealed class CourseCompetenceService : BaseMultipleRelationService<ICourse, CourseCompetenceEntity>
    {
        internal CourseCompetenceService(CALVAREN.Service.Base.CalvarenServiceContext ctx, Agresso.Meta.DataCarrier dataCarrier) : base(ctx, dataCarrier) { }

        /// <inheritdoc />
        protected override string RelatedMasterFileName => "Competence";

        /// <inheritdoc />
        protected override TempTableQuery GetFilterQuery(IRelatedMasterFile mf)
        {
            // Sequence number comes from the related master file, so two competences on the same
            // course are told apart only by SequenceNo.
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
        protected override void MapToRelatedEntity(IRelatedMasterFile mf, CourseCompetenceEntity relatedEntity)
        {
            // These key values match what GetFilterQuery searches on, so a row created here can be
            // found again later.
            relatedEntity.AttributeId = "IA";
            relatedEntity.DimValue = mf.ParentMasterFile.Id;
            // Master file field names are paired with column names, such as "RelAttrId" with
            // rel_attr_id.
            this.SetAndValidateIfValueIsDifferent(relatedEntity, mf, "RelAttrId", "rel_attr_id");
            this.SetAndValidateIfValueIsDifferent(relatedEntity, mf, "RelValue", "rel_value");
            // Base mapping runs after the course-specific fields are set.
            base.MapToRelatedEntity(mf, relatedEntity);
        }

        /// <summary>
        /// For each course whose RowState is Detached, adds an atacompetence row that relates the
        /// course to itself, with RelAttrId "IA" and RelValue set to the course's own code.
        /// </summary>
        internal void CreateDefaultCompetences()
        {
            CourseEntity parent = null;

            // Iterate through all courses. We can't guaranteed the order of the attached rows. Could be out of order.
            foreach (var course in this.CalvarenDataCarrier.GetEntities<CourseEntity>().Where(x => x.RowState == RowStateType.Detached))
            {
                parent = course;

                var cc = new CourseCompetenceEntity(this.UseCase.AddRow(this.Ctx.Client, this.CalvarenDataCarrier, "atacompetence", parent))
                {
                    AttributeId = "IA",
                    DimValue = parent.Course,
                    RelAttrId = "IA"
                };

                // rel_attr_id is validated before RelValue is assigned.
                this.UseCase.ValidateField(this.Ctx.Client, cc, "rel_attr_id");

                cc.RelValue = parent.Course;
                // Pending edits are accepted first; the row is then attached and flagged as added.
                cc.AcceptChanges();
                cc.Attach();
                cc.SetAdded();
            }
        }
    }
}
