/*
 * Keeps the courses related to a course in the atarelcourse table, with attribute_id fixed to "IA"
 * and the parent course id stored as dim_value. GetFilterQuery and MapToRelatedEntity override
 * hooks of the base relation service to select and fill these rows. HandleRelatedCourses writes
 * entities straight to the database: new rows are inserted, modified rows get only their comments
 * updated, and other row states are skipped.
 */
using System.Linq;
using Agresso.Interface.HRMS.Training;
using Agresso.Foundation;
using Agresso.Types;
using DE_RelatedCourseEntity = Agresso.Interface.HRMS.Training.RelatedCourseEntity;
using CALVAREN.Service.AgressoServices.Base;
using CALVAREN.Definition.Structures;
using Agresso.Meta;

namespace CALVAREN.Service.AgressoServices.Course
{
    internal sealed class CourseRelatedCourseService : BaseMultipleRelationService<ICourse, DE_RelatedCourseEntity>
    {
        internal CourseRelatedCourseService(CALVAREN.Service.Base.CalvarenServiceContext ctx, Agresso.Meta.DataCarrier dataCarrier) : base(ctx, dataCarrier) { }

        protected override string RelatedMasterFileName => "RelatedCourse";

        /// <summary>
        /// Matches rows for the current client with attribute "IA", the related file's RelCourse
        /// field and the parent course id, which are the same attribute and dim_value that
        /// MapToRelatedEntity writes.
        /// </summary>
        protected override TempTableQuery GetFilterQuery(IRelatedMasterFile relatedMasterFile)
        {
            return new TempTableQuery().AppendExpression("client", TempTableOperator.EqualsTo, Ctx.Client)
                .And().AppendExpression("attribute_id", TempTableOperator.EqualsTo, "IA")
                .And().AppendExpression("rel_course", TempTableOperator.EqualsTo, relatedMasterFile.GetFieldValue<string>("RelCourse"))
                .And().AppendExpression("dim_value", TempTableOperator.EqualsTo, relatedMasterFile.ParentMasterFile.Id);
        }

        protected override void MapToRelatedEntity(IRelatedMasterFile relatedMasterFile, DE_RelatedCourseEntity entity)
        {
            // Setting the fixed attribute and the parent id keeps each mapped entity inside the
            // row set that GetFilterQuery selects.
            entity.AttributeId = "IA";
            entity.DimValue = relatedMasterFile.ParentMasterFile.Id;

            base.MapToRelatedEntity(relatedMasterFile, entity);
        }

        /// <summary>
        /// Each entity is sent in its own Execute call. Only New and Modified rows are written, and
        /// nothing runs for an empty array.
        /// </summary>
        internal void HandleRelatedCourses(DE_RelatedCourseEntity[] entities)
        {
            Sql sql;
            foreach (DE_RelatedCourseEntity relatedCourse in entities.Where(related => related.RowState == RowStateType.New))
            {
                // Assigning a string starts a new statement for each entity before its parameters
                // are bound.
                sql = "INSERT INTO atarelcourse ";
                sql.Append(" (attribute_id, bflag, client, comments,");
                sql.Append(" dim_value, rel_course, sequence_no)");
                sql.Append(" VALUES ");
                sql.Append(" (@attribute_id,@bflag, @client, @comments,");
                sql.Append(" @dim_value, @rel_course, @sequence_no)");
                sql["attribute_id"] = relatedCourse.AttributeId;
                sql["bflag"] = relatedCourse.Bflag;
                sql["client"] = relatedCourse.Client;
                sql["comments"] = relatedCourse.Comments;
                sql["dim_value"] = relatedCourse.DimValue;
                sql["rel_course"] = relatedCourse.RelCourse;
                sql["sequence_no"] = relatedCourse.SequenceNo;
                DatabaseContext.Current.Execute(sql);
            }

            foreach (DE_RelatedCourseEntity relatedCourse in entities.Where(related => related.RowState == RowStateType.Modified))
            {
                // Every column except comments is part of the WHERE key, so an entity whose key
                // fields changed matches no row and nothing is updated.
                sql = "  UPDATE atarelcourse SET";
                sql.Append("        comments = @comments");

                sql.Append(" WHERE");
                sql.Append("        attribute_id = @attribute_id AND bflag = @bflag AND client = @client ");
                sql.Append("        AND dim_value = @dim_value AND rel_course = @rel_course ");
                sql.Append("        AND sequence_no = @sequence_no");
                sql["attribute_id"] = relatedCourse.AttributeId;
                sql["bflag"] = relatedCourse.Bflag;
                sql["client"] = relatedCourse.Client;
                sql["comments"] = relatedCourse.Comments;
                sql["dim_value"] = relatedCourse.DimValue;
                sql["rel_course"] = relatedCourse.RelCourse;
                sql["sequence_no"] = relatedCourse.SequenceNo;
                DatabaseContext.Current.Execute(sql);
            }
        }
    }
}
