// Stand-in for the ERP SDK (see README): the WorkSchedule entities and use cases the
// plug-in's save services call, as thin declarations over the generic entity layer.
using System;
using System.Collections.Generic;
using System.Data;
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

        /// <summary>
        /// The ERP keeps no header table: a schedule is its day rows in ahsworkschedule, each holding
        /// the header values. A new header row (week and day 0) of a schedule that has day rows
        /// hands the values it was given to them and is not stored itself.
        /// </summary>
        public override bool Save(DataCarrier dataCarrier)
        {
            if (dataCarrier.Contains("ahsworkschedule"))
            {
                var table = dataCarrier.Set.Tables["ahsworkschedule"];
                var rows = table.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted).ToList();
                foreach (var header in rows.Where(r => r.RowState == DataRowState.Added && Convert.ToInt32(r["week_no"]) == 0 && Convert.ToInt32(r["day_no"]) == 0))
                {
                    var days = rows.Where(r => r != header && Equals(r["work_schedule"], header["work_schedule"])).ToList();
                    if (days.Count == 0) continue;
                    foreach (var day in days)
                        foreach (var column in new[] { "description", "status", "part_time_percentage" })
                            if (!Equals(header[column], table.Columns[column].DefaultValue) && !Equals(day[column], header[column]))
                                day[column] = header[column];
                    table.Rows.Remove(header);
                }
            }
            return base.Save(dataCarrier);
        }
    }

    [Table("ahsworkschedule", "client", "work_schedule", "week_no", "day_no")]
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

    [Table("ahsworkschedule", "client", "work_schedule", "week_no", "day_no")]
    public class WorkScheduleHeaderEntity : EntityBase
    {
        public WorkScheduleHeaderEntity(IRow row) : base(row) { }
        public int WeekNo { get => Get<int>(); set => Set(value); }
        public int DayNo { get => Get<int>(); set => Set(value); }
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
        public string ResourceId { get => Get<string>(); set => Set(value); }
        public string PostId { get => Get<string>(); set => Set(value); }
        public DateTime TransDate { get => Get<DateTime>(); set => Set(value); }
        public string WorkSchedule { get => Get<string>(); set => Set(value); }
        public int TimeFrom { get => Get<int>(); set => Set(value); }
        public int TimeTo { get => Get<int>(); set => Set(value); }
        public void SetBFlagsFromCheckBox() { }
    }

    public class ResScheduleHeaderVirtualEntity : EntityBase
    {
        public ResScheduleHeaderVirtualEntity(IRow row) : base(row) { }
    }
}
