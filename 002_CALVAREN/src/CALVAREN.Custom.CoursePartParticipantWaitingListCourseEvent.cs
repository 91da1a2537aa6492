/*
 * Syncs course participants from the "Wait" related records of a course event. Rows are matched by
 * client, parent course id and participant. Each mapped entity gets a change type of 1 and the
 * course and participant from the record. It gets a participant type derived from the optional
 * AparType field. When SuppressSetModified is set, it also gets the next sequence number, taken
 * from the carrier or, failing that, from the database.
 */
using CALVAREN.Definition.Structures;
using Agresso.Interface.HRMS.Training;
using Agresso.Meta;
using System;
using System.Linq;

internal sealed class CourseParticipantSync : RelatedEntitySyncBase<ICourseEvent, CourseParticipantEntity>
{
    protected override void BeforeEntityAction(CourseParticipantEntity entity)
    {
    }

    protected override string GetRelatedMasterFileName()
    {
        return "Wait";
    }

    protected override TempTableQuery GetFilterQuery(IRelatedMasterFile relatedMasterFile)
    {
        // The course id comes from the parent master file rather than from a field on the related
        // record.
        return new TempTableQuery().AppendExpression("client", TempTableOperator.Equal,
            GetServiceContext().Client).And()
            .AppendExpression("course_id", TempTableOperator.Equal, relatedMasterFile.ParentMasterFile.Id).And()
            .AppendExpression("participant", TempTableOperator.Equal,
                relatedMasterFile.GetFieldValue<string>("Participant"));
    }

    protected override void MapToRelatedEntity(IRelatedMasterFile relatedMasterFile, CourseParticipantEntity entity)
    {
        entity.CourseId = relatedMasterFile.ParentMasterFile.Id;
        entity.ChangeType = 1;
        entity.Participant = relatedMasterFile.GetFieldValue<string>("Participant");
        // Sequence numbers are assigned only when SuppressSetModified is true. Otherwise the
        // entity keeps whatever SequenceNo it already has.
        if (SuppressSetModified)
        {
            CalculateAndSetSequenceNumberForNewItem(relatedMasterFile, entity);
        }
        MapParticipantType(relatedMasterFile, entity);
        base.MapToRelatedEntity(relatedMasterFile, entity);
    }


    private void CalculateAndSetSequenceNumberForNewItem(IRelatedMasterFile relatedMasterFile, CourseParticipantEntity entity)
    {
        var participants = DataCarrier().GetEntities<CourseParticipantEntity>();
        var maxSequenceNo = participants.Max(p => p.SequenceNo);

        // if there are no participants - max is 0 - We ask for the biggest sequence no. from the database.
        if (maxSequenceNo == 0)
        {
            var secNo = GetMaxSequenceNumberFromDb();
            // For example, a database maximum of 7 gives 8, and an empty table gives 0 + 1 = 1.
            entity.SequenceNo = secNo + 1;
            return;
        }

        // For example, if the carrier already holds numbers 3 and 12, the new item gets 13.
        entity.SequenceNo = maxSequenceNo + 1;
    }

    private void MapParticipantType(IRelatedMasterFile relatedMasterFile, CourseParticipantEntity entity)
    {
        if (relatedMasterFile.FieldExists("AparType", true))
        {
            var aparType = relatedMasterFile.GetFieldValue<string>("AparType");
            // Only the exact value "C0" maps to "H"; every other value maps to "R". The field is
            // then removed from the record after being read.
            entity.AparType = aparType.Equals("C0") ? "H" : "R";
            RemoveField(relatedMasterFile, "AparType", false);
        }
    }

    private int GetMaxSequenceNumberFromDb()
    {
        // Single quotes are doubled because the client is embedded inside a quoted SQL literal.
        var client = (GetServiceContext().Client ?? string.Empty).Replace("'", "''");
        // The maximum spans every participant row for the client, not only this course.
        string sql = "SELECT MAX(sequence_no) FROM ataparticipants WHERE client = '" + client + "' ";

        var result = Agresso.Foundation.DatabaseContext.Current.ReadValue(new Agresso.Foundation.Sql(sql));
        // A NULL result, meaning no rows for the client, counts as 0.
        return result.IsNull ? 0 : result.GetInt();
    }
}
