// Stand-in for the ERP SDK (see README): the WorkSchedule entities and use cases the
// plug-in's save services call, as thin declarations over the generic entity layer.
using System;
using System.Collections.Generic;
using Agresso.Foundation;
using Agresso.Meta;
using Agresso.Types;

namespace Agresso.Interface.HRMS.WorkSchedule
{
    public interface IWorkSchedule : IUseCase
    {
    }

    internal sealed class WorkScheduleUseCase : EntityUseCase, IWorkSchedule
    {
        public WorkScheduleUseCase() : base(typeof(Agresso.Interface.HRMS.WorkSchedule.WorkScheduleHeaderEntity)) { }
    }

    public class WorkScheduleEntity : EntityBase
    {
        public WorkScheduleEntity(IRow row) : base(row) { }
    }

    public class WorkScheduleHeaderEntity : EntityBase
    {
        public WorkScheduleHeaderEntity(IRow row) : base(row) { }
    }

    public interface IResSchedule : IUseCase
    {
    }

    internal sealed class ResScheduleUseCase : EntityUseCase, IResSchedule
    {
        public ResScheduleUseCase() : base(typeof(Agresso.Interface.HRMS.WorkSchedule.ResScheduleEntity)) { }
    }

    public class ResScheduleEntity : EntityBase
    {
        public ResScheduleEntity(IRow row) : base(row) { }
    }
}
