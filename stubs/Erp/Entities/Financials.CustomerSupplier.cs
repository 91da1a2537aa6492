// Stand-in for the ERP SDK (see README): the CustomerSupplier entities and use cases the
// plug-in's save services call, as thin declarations over the generic entity layer.
using System;
using System.Collections.Generic;
using System.Linq;
using Agresso.Foundation;
using Agresso.Meta;
using Agresso.Types;

namespace Agresso.Interface.Financials.CustomerSupplier
{
    public class CustomerEntityBase : EntityBase
    {
        public CustomerEntityBase(IRow row) : base(row) { }
        public string Client { get => Get<string>(); set => Set(value); }
        public string CustomerID { get => Get<string>(); set => Set(value); }
        public string HeadOffice { get => Get<string>(); set => Set(value); }
    }

    [Table("acuheader", "client", "apar_id")]
    public class CustomerEntity : CustomerEntityBase
    {
        public CustomerEntity(IRow row) : base(row) { }
    }

    [Table("acufactor", "client", "factor_short")]
    public class CustomerFactoringEntity : EntityBase
    {
        public CustomerFactoringEntity(IRow row) : base(row) { }
        public string Client { get => Get<string>(); set => Set(value); }
    }

    [Table("acugrparid", "client", "apar_gr_id")]
    public class CustomerGroupEntity : EntityBase
    {
        public CustomerGroupEntity(IRow row) : base(row) { }
        public string Client { get => Get<string>(); set => Set(value); }
    }

    public interface ICustomer : IUseCase
    {
    }

    internal sealed class CustomerUseCase : EntityUseCase, ICustomer
    {
        public CustomerUseCase() : base(typeof(Agresso.Interface.Financials.CustomerSupplier.CustomerEntity)) { }
    }

    public interface ICustomerFactoring : IUseCase
    {
    }

    internal sealed class CustomerFactoringUseCase : EntityUseCase, ICustomerFactoring
    {
        public CustomerFactoringUseCase() : base(typeof(Agresso.Interface.Financials.CustomerSupplier.CustomerFactoringEntity)) { }
    }

    public interface ICustomerGroup : IUseCase
    {
    }

    internal sealed class CustomerGroupUseCase : EntityUseCase, ICustomerGroup
    {
        public CustomerGroupUseCase() : base(typeof(Agresso.Interface.Financials.CustomerSupplier.CustomerGroupEntity)) { }
    }

    public interface ISupplier : IUseCase
    {
    }

    internal sealed class SupplierUseCase : EntityUseCase, ISupplier
    {
        public SupplierUseCase() : base(typeof(Agresso.Interface.Financials.CustomerSupplier.SupplierEntity)) { }
    }

    public interface ISupplierFactoring : IUseCase
    {
    }

    internal sealed class SupplierFactoringUseCase : EntityUseCase, ISupplierFactoring
    {
        public SupplierFactoringUseCase() : base(typeof(Agresso.Interface.Financials.CustomerSupplier.SupplierFactoringEntity)) { }
    }

    public class SupplierEntityBase : EntityBase
    {
        public SupplierEntityBase(IRow row) : base(row) { }
        public string Client { get => Get<string>(); set => Set(value); }
        public string RealClient { get => Get<string>(); set => Set(value); }
        [Column("apar_id")] public string SupplierID { get => Get<string>(); set => Set(value); }
        [Column("apar_name")] [Mandatory] public string SupplierName { get => Get<string>(); set => Set(value); }
        public string ShortName { get => Get<string>(); set => Set(value); }
        [Column("apar_gr_id")] public string SupplierGroupID { get => Get<string>(); set => Set(value); }
        [Column("main_apar_id")] public string HeadOffice { get => Get<string>(); set => Set(value); }
        [Column("ext_apar_ref")] public string ExternalReference { get => Get<string>(); set => Set(value); }
        [Column("customer_id")] public string CustomerID { get => Get<string>(); set => Set(value); }
    }

    [Table("asuheader", "client", "apar_id")]
    public class SupplierEntity : SupplierEntityBase
    {
        public SupplierEntity(IRow row) : base(row) { }
        public const string EntityTable_apar_id = "apar_id";
    }

    public class SupplierFactoringEntityBase : EntityBase
    {
        public SupplierFactoringEntityBase(IRow row) : base(row) { }
        public string Client { get => Get<string>(); set => Set(value); }
    }

    [Table("asufactor", "client", "factor_short")]
    public class SupplierFactoringEntity : SupplierFactoringEntityBase
    {
        public SupplierFactoringEntity(IRow row) : base(row) { }
    }

    public interface ISupplierGroup : IUseCase
    {
    }

    internal sealed class SupplierGroupUseCase : EntityUseCase, ISupplierGroup
    {
        public SupplierGroupUseCase() : base(typeof(Agresso.Interface.Financials.CustomerSupplier.SupplierGroupEntity)) { }
    }

    [Table("asugrparid", "client", "apar_gr_id")]
    public class SupplierGroupEntity : EntityBase
    {
        public SupplierGroupEntity(IRow row) : base(row) { }
        public string Client { get => Get<string>(); set => Set(value); }
    }
}
