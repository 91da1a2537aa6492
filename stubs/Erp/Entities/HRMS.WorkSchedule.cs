// Stand-in for the ERP SDK (see README): the WorkSchedule entities and use cases the
// plug-in's save services call, as thin declarations over the generic entity layer.
using System;
using System.Collections.Generic;
using System.Linq;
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
        public bool PartTimePercentage { get => Get<bool>(); set => Set(value); }
        public int DayNo { get => Get<int>(); set => Set(value); }
        public string Description { get => Get<string>(); set => Set(value); }
        public string Status { get => Get<string>(); set => Set(value); }
        public int WeekNo { get => Get<int>(); set => Set(value); }
        public string WorkSchedule { get => Get<string>(); set => Set(value); }
    }

    [Table("ahsworkschedule", "client", "work_schedule")]
    public class WorkScheduleHeaderEntity : EntityBase
    {
        public WorkScheduleHeaderEntity(IRow row) : base(row) { }
        public bool PartTimePercentage { get => Get<bool>(); set => Set(value); }
        public string Client { get => Get<string>(); set => Set(value); }
        public string Description { get => Get<string>(); set => Set(value); }
        public string Status { get => Get<string>(); set => Set(value); }
        public string WorkSchedule { get => Get<string>(); set => Set(value); }
    }

    public interface IResSchedule : IUseCase
    {
    }

    internal sealed class ResScheduleUseCase : EntityUseCase, IResSchedule
    {
        public ResScheduleUseCase() : base(typeof(Agresso.Interface.HRMS.WorkSchedule.ResScheduleEntity)) { }
    }

    [Table("ahsresschedule", "client", "resource_id", "post_id", "trans_date", "work_schedule")]
    public class ResScheduleEntity : EntityBase
    {
        public ResScheduleEntity(IRow row) : base(row) { }
        public int TimeFrom { get => Get<int>(); set => Set(value); }
        public int TimeTo { get => Get<int>(); set => Set(value); }
        public void SetBFlagsFromCheckBox() { }
    }

    public class ResScheduleHeaderVirtualEntity : EntityBase
    {
        public ResScheduleHeaderVirtualEntity(IRow row) : base(row) { }
    }
}
