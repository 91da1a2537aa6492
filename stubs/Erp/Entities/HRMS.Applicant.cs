// Stand-in for the ERP SDK (see README): the Applicant entities and use cases the
// plug-in's save services call, as thin declarations over the generic entity layer.
using System;
using System.Collections.Generic;
using System.Linq;
using Agresso.Foundation;
using Agresso.Meta;
using Agresso.Types;

namespace Agresso.Interface.HRMS.Applicant
{
    [Table("apsapplicant", "client", "applicant")]
    public class ApplicantEntity : EntityBase
    {
        public ApplicantEntity(IRow row) : base(row) { }
        public string Applicant { get => Get<string>(); set => Set(value); }
        public int SequenceNo { get => Get<int>(); set => Set(value); }
    }

    public interface IApplicant : IUseCase
    {
    }

    internal sealed class ApplicantUseCase : EntityUseCase, IApplicant
    {
        public ApplicantUseCase() : base(typeof(Agresso.Interface.HRMS.Applicant.ApplicantEntity)) { }
    }
}
