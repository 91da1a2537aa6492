/*
 * Maps waiting-list rows of a course event onto course participant entities, one per related
 * master file named "Wait". Each row is matched to stored data by client, parent course id and
 * participant, and is given change type 1. A new row gets a sequence number one above the highest
 * already loaded in the data carrier. When that highest is 0, it gets one above the highest stored
 * for the client in the ataparticipants table instead. An "AparType" field, when present, is
 * converted to "H" or "R" and removed before the base mapping runs.
 */
using System;
using System.Linq;
using Agresso.Foundation;
using Agresso.Interface.HRMS.Training;
using Agresso.Meta;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;
using CALVAREN.Service.AgressoServices.Shared;

namespace CALVAREN.Service.AgressoServices.CourseEvent
{
    internal sealed class CourseEventWaitService : BaseMultipleRelationService<ICourseEvent, CourseParticipantEntity>
    {
        internal CourseEventWaitService(CALVAREN.Service.Base.CalvarenServiceContext ctx, Agresso.Meta.DataCarrier dataCarrier) : base(ctx, dataCarrier) { }

        protected override void BeforeEntityAction(CourseParticipantEntity courseParticipant)
        {
        }

        protected override string RelatedMasterFileName => "Wait";
    
        protected override TempTableQuery GetFilterQuery(IRelatedMasterFile relatedMasterFile)
        {
            // The three keys are joined with AND: the context client, the parent master file id
            // and the row's Participant field value.
            return new TempTableQuery()
                .AppendExpression("client", Ctx.Client)
                .And()
                .AppendExpression("course_id", relatedMasterFile.ParentMasterFile.Id)
                .And()
                .AppendExpression("participant", relatedMasterFile.GetFieldValue<string>("Participant"));
        }
    
        protected override void MapToRelatedEntity(IRelatedMasterFile relatedMasterFile,
            CourseParticipantEntity entity)
        {
            entity.CourseId = relatedMasterFile.ParentMasterFile.Id;
            entity.ChangeType = 1;
            entity.Participant = relatedMasterFile.GetFieldValue<string>("Participant");

            // Sequence numbers are assigned only when RowAdded is set; otherwise SequenceNo is
            // left untouched here.
            if (RowAdded)
            {
                SetSequenceNo(relatedMasterFile, entity);
            }
        
            // Runs before base.MapToRelatedEntity, so the AparType field has already been removed
            // when the base mapping runs.
            SetAparTypeAndRemoveField(relatedMasterFile, entity);
        
            base.MapToRelatedEntity(relatedMasterFile, entity);
        }
    
        private void SetSequenceNo(IRelatedMasterFile relatedMasterFile, CourseParticipantEntity entity)
        {
            // Takes the highest SequenceNo among all participant entities in the data carrier;
            // with entities at 3 and 5, the new entity gets 6.
            int maxSequenceNoInMasterFile = CalvarenDataCarrier.GetEntities<CourseParticipantEntity>().Max(courseParticipant => courseParticipant.SequenceNo);
            
            // A maximum of 0 means no loaded entity carries a number above 0, so the highest value
            // in the database for the client is used instead.
            if (maxSequenceNoInMasterFile == 0)
            {
                var maxSequenceNoInDatabase = GetMaxSequenceNo();
                // A database maximum of 7 gives 8; an empty table or a maximum of 0 gives 1.
                entity.SequenceNo = maxSequenceNoInDatabase + 1;
            }
            else
            {
                entity.SequenceNo = maxSequenceNoInMasterFile + 1;
            }
        }

        private void SetAparTypeAndRemoveField(IRelatedMasterFile relatedMasterFile, CourseParticipantEntity entity)
        {
            if (!relatedMasterFile.FieldExists("AparType", true))
            {
                return;
            }
            
            var aparType = relatedMasterFile.GetFieldValue<string>("AparType");
            // Only the exact string "C0" gives "H"; any other value gives "R".
            entity.AparType = aparType.Equals("C0") ? "H" : "R";
            RemoveField(relatedMasterFile, "AparType", false);
        }

        private int GetMaxSequenceNo()
        {
            // Single quotes in the client are doubled so the value stays inside the quoted SQL
            // literal; a null client stays null.
            var client = Ctx.Client?.Replace("'", "''");
            var query = new Sql($"SELECT MAX(sequence_no) FROM ataparticipants WHERE client = '{client}' ");
            var sequenceNoValueHolder = DatabaseContext.Current.ReadValue(query);

            // A NULL result, which MAX returns when no row matches the client, is read as 0.
            return sequenceNoValueHolder.IsNull ? 0 : sequenceNoValueHolder.GetInt();
        }
    }
}
