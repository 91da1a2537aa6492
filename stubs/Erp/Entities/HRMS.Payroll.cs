// Stand-in for the ERP SDK (see README): the Payroll entities and use cases the
// plug-in's save services call, as thin declarations over the generic entity layer.
using System;
using System.Collections.Generic;
using Agresso.Foundation;
using Agresso.Meta;
using Agresso.Types;

namespace Agresso.Interface.HRMS.Payroll
{
    public interface IPDRegister : IUseCase
    {
    }

    internal sealed class PDRegisterUseCase : EntityUseCase, IPDRegister
    {
        public PDRegisterUseCase() : base(typeof(Agresso.Interface.HRMS.Payroll.PDRegisterEntity)) { }
    }

    public interface IPayScale : IUseCase
    {
    }

    internal sealed class PayScaleUseCase : EntityUseCase, IPayScale
    {
        public PayScaleUseCase() : base(typeof(Agresso.Interface.HRMS.Payroll.PayScaleHeaderEntity)) { }
    }

    public class PDRegisterEntity : EntityBase
    {
        public PDRegisterEntity(IRow row) : base(row) { }
    }

    public class PDRegisterLimitEntity : EntityBase
    {
        public PDRegisterLimitEntity(IRow row) : base(row) { }
    }

    public class PayScaleHeaderEntity : EntityBase
    {
        public PayScaleHeaderEntity(IRow row) : base(row) { }
    }

    public class PdrelEntity : EntityBase
    {
        public PdrelEntity(IRow row) : base(row) { }
    }

    public class WageRuleEntity : EntityBase
    {
        public WageRuleEntity(IRow row) : base(row) { }
    }
}
