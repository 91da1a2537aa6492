/*
 * Syncs related-course rows, the "RelatedCourse" master file, with the atarelcourse table. Each
 * row belongs to a parent master file, whose id is stored as dim_value, under the fixed attribute
 * id "IA". The filter query and the mapping use those same two values, so a mapped row is found
 * again by its filter. SaveRelatedCourses writes entities by row state: inserted ones become new
 * rows, modified ones only get their comments updated, and all other states are skipped.
 */
using System.Linq;
using Agresso.Foundation;
using Agresso.Interface.HRMS.Training;
using Agresso.Meta;
using Agresso.Types;
using CALVAREN.Common.Utils;
using CALVAREN.Definition.MasterFiles;
using CALVAREN.Definition.Structures;

internal sealed class RelatedCourseRepository : RelatedEntitySyncBase<ICourse, RelatedCourseEntity>
{
    protected override string GetRelatedMasterFileName()
    {
        return "RelatedCourse";
    }

    protected override TempTableQuery GetFilterQuery(IRelatedMasterFile relatedCourse)
    {
        // Example: parent id P and RelCourse C select the current client's row with attribute_id
        // "IA", dim_value P and rel_course C.
        return new TempTableQuery()
                    .AppendExpression("client", TempTableOperator.Equal, GetServiceContext().Client).And()
                    .AppendExpression("attribute_id", TempTableOperator.Equal, "IA").And()
                    .AppendExpression("rel_course", TempTableOperator.Equal, relatedCourse.GetFieldValue<string>("RelCourse")).And()
                    .AppendExpression("dim_value", TempTableOperator.Equal, relatedCourse.ParentMasterFile.Id);
    }

    protected override void MapToRelatedEntity(IRelatedMasterFile relatedCourse, RelatedCourseEntity relatedCourseEntity)
    {
        // Set before the base mapping runs.
        relatedCourseEntity.AttributeId = "IA";
        relatedCourseEntity.DimValue = relatedCourse.ParentMasterFile.Id;
        base.MapToRelatedEntity(relatedCourse, relatedCourseEntity);
    }

    internal void SaveRelatedCourses(RelatedCourseEntity[] entity)
    {
        Sql sql;

        // Rows whose RowState is Insert are inserted here; modified rows have their comments
        // updated below.
        foreach (var e in entity.Where(x => x.RowState == RowStateType.Insert))
        {
            // Each row gets new statement text assigned to sql before its parameters are set.
            sql = "INSERT INTO atarelcourse ";
            sql.Append(" (attribute_id, bflag, client, comments,");
            sql.Append(" dim_value, rel_course, sequence_no)");
            sql.Append(" VALUES ");
            sql.Append(" (@attribute_id,@bflag, @client, @comments,");
            sql.Append(" @dim_value, @rel_course, @sequence_no)");

            sql["attribute_id"] = e.AttributeId;
            sql["bflag"] = e.Bflag;
            sql["client"] = e.Client;
            sql["comments"] = e.Comments;
            sql["dim_value"] = e.DimValue;
            sql["rel_course"] = e.RelCourse;
            sql["sequence_no"] = e.SequenceNo;

            DatabaseContext.Current.Execute(sql);
        }

        // Only comments change; every other column is in the WHERE clause, so a modified entity
        // whose key values differ from the stored row matches nothing.
        foreach (var e in entity.Where(x => x.RowState == RowStateType.Modified))
        {
            sql = "  UPDATE atarelcourse SET";
            sql.Append("        comments = @comments");
            sql.Append(" WHERE");
            sql.Append("        attribute_id = @attribute_id AND bflag = @bflag AND client = @client ");
            sql.Append("        AND dim_value = @dim_value AND rel_course = @rel_course ");
            sql.Append("        AND sequence_no = @sequence_no");

            sql["attribute_id"] = e.AttributeId;
            sql["bflag"] = e.Bflag;
            sql["client"] = e.Client;
            sql["comments"] = e.Comments;
            sql["dim_value"] = e.DimValue;
            sql["rel_course"] = e.RelCourse;
            sql["sequence_no"] = e.SequenceNo;

            DatabaseContext.Current.Execute(sql);
        }
    }
}
