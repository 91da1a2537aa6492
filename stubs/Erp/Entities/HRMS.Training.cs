// Stand-in for the ERP SDK (see README): the Training entities and use cases the
// plug-in's save services call, as thin declarations over the generic entity layer.
using System;
using System.Collections.Generic;
using Agresso.Foundation;
using Agresso.Meta;
using Agresso.Types;

namespace Agresso.Interface.HRMS.Training
{
    public class CourseCompetenceEntity : EntityBase
    {
        public CourseCompetenceEntity(IRow row) : base(row) { }
    }

    public class CourseEntity : EntityBase
    {
        public CourseEntity(IRow row) : base(row) { }
    }

    public class CourseEventEntity : EntityBase
    {
        public CourseEventEntity(IRow row) : base(row) { }
    }

    public class CourseParticipantEntity : EntityBase
    {
        public CourseParticipantEntity(IRow row) : base(row) { }
    }

    public class CourseScheduleEntity : EntityBase
    {
        public CourseScheduleEntity(IRow row) : base(row) { }
    }

    public class EquipmentEntity : EntityBase
    {
        public EquipmentEntity(IRow row) : base(row) { }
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
    }

    public class OutlineInfoEntity : EntityBase
    {
        public OutlineInfoEntity(IRow row) : base(row) { }
    }

    public class TrainingReqEntity : EntityBase
    {
        public TrainingReqEntity(IRow row) : base(row) { }
    }

    public interface ITrainingReq : IUseCase
    {
    }

    internal sealed class TrainingReqUseCase : EntityUseCase, ITrainingReq
    {
        public TrainingReqUseCase() : base(typeof(Agresso.Interface.HRMS.Training.TrainingReqEntity)) { }
    }

    public class DE_RelatedCourseEntity : EntityBase
    {
        public DE_RelatedCourseEntity(IRow row) : base(row) { }
    }
}
