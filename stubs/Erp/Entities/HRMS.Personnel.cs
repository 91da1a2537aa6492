// Stand-in for the ERP SDK (see README): the Personnel entities and use cases the
// plug-in's save services call, as thin declarations over the generic entity layer.
using System;
using System.Collections.Generic;
using Agresso.Foundation;
using Agresso.Meta;
using Agresso.Types;

namespace Agresso.Interface.HRMS.Personnel
{
    public class EmploymentEntity : EntityBase
    {
        public EmploymentEntity(IRow row) : base(row) { }
    }

    public class EmploymentRelValueEntity : EntityBase
    {
        public EmploymentRelValueEntity(IRow row) : base(row) { }
    }

    public interface IEmployment : IUseCase
    {
    }

    internal sealed class EmploymentUseCase : EntityUseCase, IEmployment
    {
        public EmploymentUseCase() : base(typeof(Agresso.Interface.HRMS.Personnel.EmploymentRelValueEntity)) { }
    }

    public interface IPaytransfer : IUseCase
    {
    }

    internal sealed class PaytransferUseCase : EntityUseCase, IPaytransfer
    {
        public PaytransferUseCase() : base(typeof(Agresso.Interface.HRMS.Personnel.PaytransferEntity)) { }
    }

    public interface IPersonnel : IUseCase
    {
    }

    internal sealed class PersonnelUseCase : EntityUseCase, IPersonnel
    {
        public PersonnelUseCase() : base(typeof(Agresso.Interface.HRMS.Personnel.PersonnelEntity)) { }
    }

    public interface IRelatives : IUseCase
    {
    }

    internal sealed class RelativesUseCase : EntityUseCase, IRelatives
    {
        public RelativesUseCase() : base(typeof(Agresso.Interface.HRMS.Personnel.RelativesEntity)) { }
    }

    public class PaytransferEntity : EntityBase
    {
        public PaytransferEntity(IRow row) : base(row) { }
    }

    public class PersonnelEntityBase : EntityBase
    {
        public PersonnelEntityBase(IRow row) : base(row) { }
    }

    [Table("ahsresources", "client", "resource_id")]
    public class PersonnelEntity : PersonnelEntityBase
    {
        public PersonnelEntity(IRow row) : base(row) { }
    }

    public class RelativesEntity : EntityBase
    {
        public RelativesEntity(IRow row) : base(row) { }
    }

    public class ResourceRelValueEntity : EntityBase
    {
        public ResourceRelValueEntity(IRow row) : base(row) { }
    }
}
