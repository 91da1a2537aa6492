// Stand-in for the ERP SDK (see README): the Common entities and use cases the
// plug-in's save services call, as thin declarations over the generic entity layer.
using System;
using System.Collections.Generic;
using System.Linq;
using Agresso.Foundation;
using Agresso.Meta;
using Agresso.Types;

namespace Agresso.Interface.HRMS.Common
{
    public interface IResourceGLAnalysis : IUseCase
    {
    }

    internal sealed class ResourceGLAnalysisUseCase : EntityUseCase, IResourceGLAnalysis
    {
        public ResourceGLAnalysisUseCase() : base(typeof(Agresso.Interface.HRMS.Common.ResGLAnalysisEntity)) { }
    }

    [Table("aprresglanalysis", "client", "resource_id", "post_id", "sequence_no", "date_from", "date_to")]
    public class ResGLAnalysisEntity : EntityBase
    {
        public ResGLAnalysisEntity(IRow row) : base(row) { }
        public double Percentage { get => Get<double>(); set => Set(value); }
        public DateTime DateFrom { get => Get<DateTime>(); set => Set(value); }
        public DateTime DateTo { get => Get<DateTime>(); set => Set(value); }
        public string PostId { get => Get<string>(); set => Set(value); }
        public string ResourceId { get => Get<string>(); set => Set(value); }
        public int SequenceRef { get => Get<int>(); set => Set(value); }
    }

    public class VirtualResGLAnalysisEntity : EntityBase
    {
        public VirtualResGLAnalysisEntity(IRow row) : base(row) { }
        public bool PdCostDistrFlag { get => Get<bool>(); set => Set(value); }
        public string Client { get => Get<string>(); set => Set(value); }
        public string PostId { get => Get<string>(); set => Set(value); }
        public int SequenceRef { get => Get<int>(); set => Set(value); }
        public DateTime DateFrom { get => Get<DateTime>(); set => Set(value); }
        public DateTime DateTo { get => Get<DateTime>(); set => Set(value); }
    }

    public interface IResource
    {
    }

    internal sealed class ErpResource : IResource
    {
    }
}
