/*
 * Maps a course event's "Schedule" records onto schedule entities, one per course and date. The
 * filter locates an existing row by client, parent course id and Date1. Mapping then sets the keys
 * and LastUpdate, turns the TimeFrom and TimeTo text into integers and removes those fields,
 * assigns the next sequence number when SuppressSetModified is set, and finally calls the base
 * mapping.
 */
using Agresso.Interface.HRMS.Training;
using CALVAREN.Definition.Structures;
using System;
using System.Linq;
using Agresso.Meta;
using Agresso.Foundation;

sealed class CourseSchedule : RelatedEntitySyncBase<ICourseEvent, CourseScheduleEntity>
{
    protected override string GetRelatedMasterFileName()
    {
        return "Schedule";
    }

    /// <summary>
    /// The course id and Date1 used here are the values MapToRelatedEntity writes, so a mapped row
    /// matches its own filter on a later run.
    /// </summary>
    protected override TempTableQuery GetFilterQuery(IRelatedMasterFile relatedMasterFile)
    {
        return new TempTableQuery()
                .AppendExpression("client", TempTableOperator.Equals, GetServiceContext().Client)
                .And()
                .AppendExpression("course_id", TempTableOperator.Equals, relatedMasterFile.ParentMasterFile.Id)
                .And()
                .AppendExpression("date_1", TempTableOperator.Equals, relatedMasterFile.GetFieldValue<DateTime>("Date1"));
    }

    protected override void MapToRelatedEntity(IRelatedMasterFile relatedMasterFile, CourseScheduleEntity relatedEntity)
    {
        relatedEntity.CourseId = relatedMasterFile.ParentMasterFile.Id;
        // This is stamped with local time on every mapping, whether or not any value changed.
        relatedEntity.LastUpdate = DateTime.Now;

        relatedEntity.Date1 = relatedMasterFile.GetFieldValue<DateTime>("Date1");
        MapTime(relatedMasterFile, relatedEntity);

        // Sequence numbers are assigned only when SuppressSetModified is true; otherwise the
        // entity keeps the number it already has.
        if (SuppressSetModified)
        {
            SetSequenceNo(relatedMasterFile, relatedEntity);
        }

        base.MapToRelatedEntity(relatedMasterFile, relatedEntity);
    }

    private void MapTime(IRelatedMasterFile relatedMasterFile, CourseScheduleEntity relatedEntity)
    {
        if (relatedMasterFile.FieldExists("TimeFrom", true))
        {
            int timeFrom;
            // "09:30" becomes 930; a value that does not parse leaves the existing time unchanged,
            // but the field is still removed. The base mapping no longer sees the field, so a
            // changed time marks the row changed here.
            if (Int32.TryParse(relatedMasterFile.GetFieldValue<string>("TimeFrom").Replace(":", ""), out timeFrom))
            {
                ValueChanged |= relatedEntity.TimeFrom != timeFrom;
                relatedEntity.TimeFrom = timeFrom;
            }
            RemoveField(relatedMasterFile, "TimeFrom", false);
        }

        // TimeTo is handled in the same way as TimeFrom, so "17:00" becomes 1700.
        if (relatedMasterFile.FieldExists("TimeTo", true))
        {
            int timeTo;
            if (Int32.TryParse(relatedMasterFile.GetFieldValue<string>("TimeTo").Replace(":", ""), out timeTo))
            {
                ValueChanged |= relatedEntity.TimeTo != timeTo;
                relatedEntity.TimeTo = timeTo;
            }
            RemoveField(relatedMasterFile, "TimeTo", false);
        }
    }
    /// <summary>
    /// The number is one above the highest among the collected entities, so 7 gives 8. A maximum of
    /// 0 counts as no number being assigned yet, and the stored numbers are used instead.
    /// </summary>
    private void SetSequenceNo(IRelatedMasterFile relatedMasterFile, CourseScheduleEntity relatedEntity)
    {
        int sequenceNo = GetEntityCollection().GetEntities<CourseScheduleEntity>().Max(e => e.SequenceNo);
        if (sequenceNo == 0)
        {
            int lastUsedSequenceNo = GetSequenceNoFromDB();

            // When nothing has been collected yet, it continues from the highest number stored for
            // the client, e.g. 41 gives 42; an empty table gives 1.
            relatedEntity.SequenceNo = lastUsedSequenceNo + 1;
            return;
        }
        relatedEntity.SequenceNo = sequenceNo + 1;
    }

    /// <summary>
    /// Returns the highest stored sequence_no for the client. When the client has no rows, MAX
    /// returns NULL and the method returns 0.
    /// </summary>
    private int GetSequenceNoFromDB()
    {
        string client = GetServiceContext().Client;
        // Single quotes in the client value are doubled so that the value stays inside the SQL
        // string literal.
        Sql sql = new Sql("SELECT MAX(sequence_no) FROM ataschedule WHERE client = '" + (client == null ? null : client.Replace("'", "''")) + "' ");
        ValueHolder valueHolder = DatabaseContext.Current.ReadValue(sql);

        if (valueHolder.IsNull)
        {
            return 0;
        }
        return valueHolder.GetInt();
    }
}
