/*
 * Maps "Participant" records related to a course onto course participant entities, through the
 * hooks of RelatedEntitySyncBase. An existing row is matched by client, parent course id and
 * participant. MapToRelatedEntity fills the keys, the course and the change type, then optionally
 * a sequence number and AparType, and then hands over to the base mapping.
 */
#nullable disable
internal sealed class CourseParticipantImport : RelatedEntitySyncBase<Agresso.Interface.HRMS.Training.ICourseEvent, Agresso.Interface.HRMS.Training.CourseParticipantEntity>
{
    protected override void BeforeEntityAction(
      Agresso.Interface.HRMS.Training.CourseParticipantEntity entity)
    {
    }

    protected override string GetRelatedMasterFileName() => "Participant";

    protected override Agresso.Meta.TempTableQuery GetFilterQuery(
      CALVAREN.Definition.Structures.IRelatedMasterFile relatedMasterFile)
    {
      // All three conditions must hold, so the same participant on another course, or under
      // another client, matches a different row.
      return new Agresso.Meta.TempTableQuery().AppendExpression("client", (Agresso.Meta.TempTableOperator) 5, (object) this.GetServiceContext().Client).And().AppendExpression("course_id", (Agresso.Meta.TempTableOperator) 5, (object) relatedMasterFile.ParentMasterFile.Id).And().AppendExpression("participant", (Agresso.Meta.TempTableOperator) 5, (object) ((CALVAREN.Definition.Structures.IMasterFileBase) relatedMasterFile).GetFieldValue<string>("Participant"));
    }

    protected override void MapToRelatedEntity(
      CALVAREN.Definition.Structures.IRelatedMasterFile relatedMasterFile,
      Agresso.Interface.HRMS.Training.CourseParticipantEntity entity)
    {
      entity.CourseId = relatedMasterFile.ParentMasterFile.Id;
      // The course code comes from the use case's current row, not from the related record.
      entity.Course = ((Agresso.Meta.RowBase) this.GetUseCaseEntity()).GetString("course");
      entity.Participant = ((CALVAREN.Definition.Structures.IMasterFileBase) relatedMasterFile).GetFieldValue<string>("Participant");
      entity.ChangeType = 1;
      // SequenceNo is set here only when SuppressSetModified is true; otherwise this method leaves
      // it alone.
      if (this.SuppressSetModified)
        this.AssignSequenceNo(relatedMasterFile, entity);
      // Order matters: MapAparType calls RemoveField for AparType before base.MapToRelatedEntity
      // runs.
      this.MapAparType(relatedMasterFile, entity);
      base.MapToRelatedEntity(relatedMasterFile, entity);
    }

    private void AssignSequenceNo(
      CALVAREN.Definition.Structures.IRelatedMasterFile relatedMasterFile,
      Agresso.Interface.HRMS.Training.CourseParticipantEntity entity)
    {
      Agresso.Meta.IEntityCollection<Agresso.Interface.HRMS.Training.CourseParticipantEntity> entities = this.dje_z7CYMZ6GZPBAFUDC65TVALUB378LQ_dortatix().GetEntities<Agresso.Interface.HRMS.Training.CourseParticipantEntity>();
      // This is the largest SequenceNo among the entities already in the collection. If they hold
      // 3 and 7, the new entity gets 8.
      int num = System.Linq.Enumerable.Max(entities, participant => participant.SequenceNo);
      // The database is read only when the entities in memory all carry 0, so numbers handed out
      // during this run keep counting up without another query.
      if (num == 0)
      {
        int maxStoredSequenceNo = this.GetMaxSequenceNo();
        // With participants already stored at 1..5 the first new one gets 6; when nothing is
        // stored the stored maximum is 0 and numbering starts at 1.
        entity.SequenceNo = maxStoredSequenceNo + 1;
      }
      else
        entity.SequenceNo = num + 1;
    }

    private void MapAparType(
      CALVAREN.Definition.Structures.IRelatedMasterFile relatedMasterFile,
      Agresso.Interface.HRMS.Training.CourseParticipantEntity entity)
    {
      // A record without AparType leaves the entity's AparType unset and the record unchanged.
      if (!((CALVAREN.Definition.Structures.IMasterFileBase) relatedMasterFile).FieldExists("AparType", true))
        return;
      string fieldValue = ((CALVAREN.Definition.Structures.IMasterFileBase) relatedMasterFile).GetFieldValue<string>("AparType");
      // This is an exact, case-sensitive match: "C0" gives "H", and any other value, including
      // "c0" or empty text, gives "R".
      entity.AparType = fieldValue.Equals("C0") ? "H" : "R";
      this.RemoveField(relatedMasterFile, "AparType", false);
    }

    /// <summary>
    /// Returns the highest stored sequence_no over every course of the service context's client,
    /// not only the current course.
    /// </summary>
    private int GetMaxSequenceNo()
    {
      string client = this.GetServiceContext().Client;
      // Quotes in the client are doubled so they stay inside the literal, and a null client
      // becomes empty text.
      Agresso.Foundation.ValueHolder valueHolder = Agresso.Foundation.DatabaseContext.Current.ReadValue((Agresso.Foundation.ISql) new Agresso.Foundation.Sql("SELECT MAX(sequence_no) FROM ataparticipants WHERE client = '" + (client ?? string.Empty).Replace("'", "''") + "' "));
      return valueHolder.IsNull ? 0 : valueHolder.GetInt();
    }
}
