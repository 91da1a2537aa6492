// Stand-in for the ERP SDK (see README): the Common entities and use cases the
// plug-in's save services call, as thin declarations over the generic entity layer.
using System;
using System.Collections.Generic;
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

    public class ResGLAnalysisEntity : EntityBase
    {
        public ResGLAnalysisEntity(IRow row) : base(row) { }
    }
}
