/*
 * Imports course event master file rows into CourseEventEntity records, building on
 * MasterFileImporter through its override hooks. Before parsing, it refuses to run when
 * IsEnabledByDefault is true. Each row is mapped onto the entity, converting clock-style times to
 * integers. Three relation helpers are then applied, each built fresh from the shared service
 * context and log. When an autonumber is assigned, the new number is copied onto the entity and
 * every detail record that carries the course id.
 */
using System;
using Agresso.Foundation;
using Agresso.Interface.Fundamentals.Attributes;
using Agresso.Interface.HRMS.Training;
using Agresso.Meta;
using CALVAREN.Definition.Structures;

internal sealed class CourseEventMasterFile : MasterFileImporter<ICourseEvent, CourseEventEntity>
{
    private OutlineInfoMap RelValueRelation() =>
        new OutlineInfoMap(this.GetServiceContext(), this.GetLog());

    private CourseParticipantSync ScheduleRelation() =>
        new CourseParticipantSync(this.GetServiceContext(), this.GetLog());

    private CourseParticipantImport ParticipantRelation() =>
        new CourseParticipantImport(this.GetServiceContext(), this.GetLog());
   
    protected override string TemplateName => "atacalendar";

    protected override string IdColumnName => "course_id";

    protected internal override bool IsAutonumberEnabled => true;

    protected internal override bool BeforeStartParsing()
    {
        // When this is true, an error is recorded and false is returned, so the base class check
        // never runs.
        if (this.IsEnabledByDefault())
        {
            this.GetServiceContext().AddError(
                new Exception("Due to UBW limitations, this masterfile does not accept autonumbering"));
            return false;
        }
        return base.BeforeStartParsing();
    }

    protected internal override FlexiFieldManager<ICourseEvent, CourseEventEntity> CreateEntityFactory =>
        new FlexiFieldManager<ICourseEvent, CourseEventEntity>(this.GetServiceContext(), this.GetLog());
    
    protected internal override AddressImport CreateWildcardQuery =>
        new AddressImport(this.GetServiceContext(), this.GetLog(), null);
    
    protected internal override AssetBookSaverBase CreateAttachmentHandler =>
        new RelValueRelationLoader(this.GetServiceContext(), this.GetLog());
    
    protected internal override void CallCustomRelationServices(IMasterFile masterFile, CourseEventEntity entity)
    {
        // Each helper is created fresh on every call. They run in this fixed order: outline info,
        // then participant import, then participant sync.
        this.RelValueRelation().SetRelations(masterFile, entity);
        this.ParticipantRelation().SetRelations(masterFile, entity);
        this.ScheduleRelation().SetRelations(masterFile, entity);
    }

    protected internal override EntityQuery GetSelectQuery()
    {
        var selectQuery = new EntityQuery(typeof(CourseEventEntity));
        selectQuery.AddFilter("client", this.GetClient());
        
        // The client filter keeps other clients' rows out of the lookup, and course_id is matched
        // against whatever GetIdFilter supplies.
        selectQuery.AddFilter("course_id", BinOpType.Eq, this.GetIdFilter());
        
        return selectQuery;
    }
    
    /// <summary>
    /// This matches the one master file row by client plus its own Id, unlike GetSelectQuery, which
    /// uses the shared id filter.
    /// </summary>
    protected internal override TempTableQuery GetFilterQuery(IMasterFile masterFile) =>
        new TempTableQuery()
            .AppendExpression("client", TempTableOperator.Eq, this.GetClient())
            .And()
            .AppendExpression("course_id", TempTableOperator.Eq, masterFile.Id);

    protected internal override void MapToEntity(IMasterFile masterFile, CourseEventEntity entity)
    {
        base.MapToEntity(masterFile, entity);
        this.SetAndValidateIfValueIsDifferent(entity, masterFile, nameof(entity.Course), "course");
        this.SetAndValidateIfValueIsDifferent(entity, masterFile, nameof(entity.CourseId), "course_id");
        if (masterFile.FieldExists("TimeFrom"))
        {
            // Colons are stripped before parsing, so "08:30" becomes "0830" and is stored as 830.
            // If the value does not parse, the entity keeps its old value.
            if (int.TryParse(masterFile.GetFieldValue<string>("TimeFrom").Replace(":", ""), out var timeFrom))
                entity.TimeFrom = timeFrom;

            // The field is removed whether or not it parsed, so the generic mapping below no
            // longer sees it.
            this.RemoveField(masterFile, "TimeFrom", false);
        }

        if (masterFile.FieldExists("TimeTo"))
        {
            if (int.TryParse(masterFile.GetFieldValue<string>("TimeTo").Replace(":", ""), out int timeTo))
                entity.TimeTo = timeTo;

            this.RemoveField(masterFile, "TimeTo", false);
        }
        this.MapEntityFromMasterFile(entity, masterFile);
    }
    
    protected override void SetAutonumberIdOnMainAndRelatedEntities(CourseEventEntity courseEvent, string newNumber, IMasterFile masterFile)
    {
        foreach (RelValueEntity relValue in courseEvent.Details<RelValueEntity>())
        {
            // RelValue is replaced only on rows tied to this master file's attribute and old id,
            // while the AttVal fields below are overwritten on every row.
            if (relValue.RelAttrId == masterFile.AttributeId && relValue.RelValue == masterFile.Id)
                relValue.RelValue = newNumber;

            relValue.AttValFrom = newNumber;
            relValue.AttValTo = newNumber;
            relValue.AttValue = newNumber;
        }
     
        foreach (CourseParticipantEntity courseParticipant in courseEvent.Details<CourseParticipantEntity>())
            courseParticipant.CourseId = newNumber;
        
        foreach (CourseScheduleEntity courseSchedule in courseEvent.Details<CourseScheduleEntity>())
            courseSchedule.CourseId = newNumber;

        foreach (OutlineInfoEntity courseOutline in courseEvent.Details<OutlineInfoEntity>())
            courseOutline.DimValue = newNumber;

        // The main entity's CourseId is set last, after all of its details have been renumbered.
        courseEvent.CourseId = newNumber;
    }
}
