// Stand-in for the ERP SDK (see README): the Project entities and use cases the
// plug-in's save services call, as thin declarations over the generic entity layer.
using System;
using System.Collections.Generic;
using Agresso.Foundation;
using Agresso.Meta;
using Agresso.Types;

namespace Agresso.Interface.PCB.Project
{
    public class ActivityEntity : EntityBase
    {
        public ActivityEntity(IRow row) : base(row) { }
    }

    public class ConnectEntity : EntityBase
    {
        public ConnectEntity(IRow row) : base(row) { }
    }

    public class CostRatesEntity : EntityBase
    {
        public CostRatesEntity(IRow row) : base(row) { }
    }

    public interface ICostRates : IUseCase
    {
    }

    internal sealed class CostRatesUseCase : EntityUseCase, ICostRates
    {
        public CostRatesUseCase() : base(typeof(Agresso.Interface.PCB.Project.CostRatesEntity)) { }
    }

    public interface ICustomWorkOrder : IUseCase
    {
    }

    internal sealed class CustomWorkOrderUseCase : EntityUseCase, ICustomWorkOrder
    {
        public CustomWorkOrderUseCase() : base(typeof(Agresso.Interface.PCB.Project.WorkOrderEntity)) { }
    }

    public interface IProject : IUseCase
    {
    }

    internal sealed class ProjectUseCase : EntityUseCase, IProject
    {
        public ProjectUseCase() : base(typeof(Agresso.Interface.PCB.Project.ProjectEntity)) { }
    }

    public class InvinfoEntity : EntityBase
    {
        public InvinfoEntity(IRow row) : base(row) { }
    }

    public class MilestoneEntity : EntityBase
    {
        public MilestoneEntity(IRow row) : base(row) { }
    }

    public class ProjectEntity : EntityBase
    {
        public ProjectEntity(IRow row) : base(row) { }
    }

    public class WorkOrderEntity : EntityBase
    {
        public WorkOrderEntity(IRow row) : base(row) { }
    }
}
