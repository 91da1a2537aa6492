// Stand-in for the ERP SDK (see README): the Training entities and use cases the
// plug-in's save services call, as thin declarations over the generic entity layer.
using System;
using System.Collections.Generic;
using System.Linq;
using Agresso.Foundation;
using Agresso.Meta;
using Agresso.Types;

namespace Agresso.Interface.HRMS.Training
{
    [Table("atacompetence", "client", "dim_value", "rel_attr_id", "rel_value")]
    public class CourseCompetenceEntity : EntityBase
    {
        public CourseCompetenceEntity(IRow row) : base(row) { }
        public int SequenceNo { get => Get<int>(); set => Set(value); }
        public string AttributeId { get => Get<string>(); set => Set(value); }
        public string DimValue { get => Get<string>(); set => Set(value); }
        public string RelAttrId { get => Get<string>(); set => Set(value); }
        public string RelValue { get => Get<string>(); set => Set(value); }
    }

    [Table("atacourse", "client", "course")]
    public class CourseEntity : EntityBase
    {
        public CourseEntity(IRow row) : base(row) { }
        public string Description { get => Get<string>(); set => Set(value); }
        public string Course { get => Get<string>(); set => Set(value); }
    }

    [Table("atacalendar", "client", "course_id")]
    public class CourseEventEntity : EntityBase
    {
        public CourseEventEntity(IRow row) : base(row) { }
        public string Description { get => Get<string>(); set => Set(value); }
        public string Course { get => Get<string>(); set => Set(value); }
        public string CourseId { get => Get<string>(); set => Set(value); }
        public int TimeFrom { get => Get<int>(); set => Set(value); }
        public int TimeTo { get => Get<int>(); set => Set(value); }
    }

    [Table("ataparticipants", "client", "course_id", "participant")]
    public class CourseParticipantEntity : EntityBase
    {
        public CourseParticipantEntity(IRow row) : base(row) { }
        public string AparType { get => Get<string>(); set => Set(value); }
        public int ChangeType { get => Get<int>(); set => Set(value); }
        public string Course { get => Get<string>(); set => Set(value); }
        public string CourseId { get => Get<string>(); set => Set(value); }
        public string Participant { get => Get<string>(); set => Set(value); }
        public int SequenceNo { get => Get<int>(); set => Set(value); }
    }

    [Table("ataschedule", "client", "course_id", "date_1")]
    public class CourseScheduleEntity : EntityBase
    {
        public CourseScheduleEntity(IRow row) : base(row) { }
        public string CourseId { get => Get<string>(); set => Set(value); }
        [Column("date_1")] public DateTime Date1 { get => Get<DateTime>(); set => Set(value); }
        public DateTime LastUpdate { get => Get<DateTime>(); set => Set(value); }
        public int SequenceNo { get => Get<int>(); set => Set(value); }
        public int TimeFrom { get => Get<int>(); set => Set(value); }
        public int TimeTo { get => Get<int>(); set => Set(value); }
    }

    [Table("ataequipment", "client", "dim_value", "sequence_no")]
    public class EquipmentEntity : EntityBase
    {
        public EquipmentEntity(IRow row) : base(row) { }
        public string RelValue { get => Get<string>(); set => Set(value); }
        public string AttributeId { get => Get<string>(); set => Set(value); }
        public string DimValue { get => Get<string>(); set => Set(value); }
        public int SequenceNo { get => Get<int>(); set => Set(value); }
        public void SetBFlagsFromCheckBox() { }
    }

    public interface ICourse : IUseCase
    {
    }

    internal sealed class CourseUseCase : EntityUseCase, ICourse
    {
        public CourseUseCase() : base(typeof(Agresso.Interface.HRMS.Training.CourseEntity)) { }
    }

    public interface ICourseEvent : IUseCase
    {
    }

    internal sealed class CourseEventUseCase : EntityUseCase, ICourseEvent
    {
        public CourseEventUseCase() : base(typeof(Agresso.Interface.HRMS.Training.CourseEventEntity)) { }

        /// <summary>A course event is read with its schedule lines.</summary>
        public override DataCarrier Select(ClientContext client, EntityQuery query, DataCarrier dataCarrier)
        {
            var dc = base.Select(client, query, dataCarrier);
            var ids = dc.GetEntities<CourseEventEntity>().Select(e => "'" + e.CourseId.Replace("'", "''") + "'");
            EntityStore.Load(dc, new EntityQuery(typeof(CourseScheduleEntity)).AddFilter("client", client.Client).AddFilter("course_id", BinOpType.In, "(" + string.Join(",", ids) + ")"));
            return dc;
        }
    }

    [Table("ataoutlineinfo", "client", "attribute_id", "dim_value", "type")]
    public class OutlineInfoEntity : EntityBase
    {
        public OutlineInfoEntity(IRow row) : base(row) { }
        public string Description { get => Get<string>(); set => Set(value); }
        public string AttributeId { get => Get<string>(); set => Set(value); }
        public string DimValue { get => Get<string>(); set => Set(value); }
        public int SequenceNo { get => Get<int>(); set => Set(value); }
        public string Type { get => Get<string>(); set => Set(value); }
    }

    [Table("ahstrainingreq", "client", "resource_id", "rel_attr_id", "rel_value")]
    public class TrainingReqEntity : EntityBase
    {
        public TrainingReqEntity(IRow row) : base(row) { }
        public string ResourceId { get => Get<string>(); set => Set(value); }
        public string RelAttrId { get => Get<string>(); set => Set(value); }
        public string RelValue { get => Get<string>(); set => Set(value); }
        public string AttributeId { get => Get<string>(); set => Set(value); }
    }

    public interface ITrainingReq : IUseCase
    {
    }

    internal sealed class TrainingReqUseCase : EntityUseCase, ITrainingReq
    {
        public TrainingReqUseCase() : base(typeof(Agresso.Interface.HRMS.Training.TrainingReqEntity)) { }
    }

    [Table("atarelcourse", "client", "attribute_id", "dim_value", "rel_course")]
    public class RelatedCourseEntity : EntityBase
    {
        public RelatedCourseEntity(IRow row) : base(row) { }
        public string AttributeId { get => Get<string>(); set => Set(value); }
        public int Bflag { get => Get<int>(); set => Set(value); }
        public string Client { get => Get<string>(); set => Set(value); }
        public string Comments { get => Get<string>(); set => Set(value); }
        public string DimValue { get => Get<string>(); set => Set(value); }
        public string RelCourse { get => Get<string>(); set => Set(value); }
        public int SequenceNo { get => Get<int>(); set => Set(value); }
    }
}
