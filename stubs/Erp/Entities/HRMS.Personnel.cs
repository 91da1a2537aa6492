// Stand-in for the ERP SDK (see README): the Personnel entities and use cases the
// plug-in's save services call, as thin declarations over the generic entity layer.
using System;
using System.Collections.Generic;
using System.Linq;
using Agresso.Foundation;
using Agresso.Meta;
using Agresso.Types;

namespace Agresso.Interface.HRMS.Personnel
{
    [Table("aprresourcepost", "client", "sequence_ref")]
    public class EmploymentEntity : EntityBase
    {
        public EmploymentEntity(IRow row) : base(row) { }
        public int SequenceRef { get => Get<int>(); set => Set(value); }
        public string PostId { get => Get<string>(); set => Set(value); }
        public double ParttimePct { get => Get<double>(); set => Set(value); }
        public bool BflagExclude { get => Get<bool>(); set => Set(value); }
        public DateTime DateFrom { get => Get<DateTime>(); set => Set(value); }
        public DateTime DateTo { get => Get<DateTime>(); set => Set(value); }
        public string ResourceId { get => Get<string>(); set => Set(value); }
    }

    [Table("aprposrelvalue", "client", "sequence_ref", "sequence_no")]
    public class EmploymentRelValueEntity : EntityBase
    {
        public EmploymentRelValueEntity(IRow row) : base(row) { }
        [Column("bflag_1")] public bool BFlag1 { get => Get<bool>(); set => Set(value); }
        [Column("bflag_2")] public bool BFlag2 { get => Get<bool>(); set => Set(value); }
        [Column("bflag_3")] public bool BFlag3 { get => Get<bool>(); set => Set(value); }
        [Column("bflag_4")] public bool BFlag4 { get => Get<bool>(); set => Set(value); }
        public int Bflag { get => Get<int>(); set => Set(value); }
        public DateTime DateFrom { get => Get<DateTime>(); set => Set(value); }
        public DateTime DateTo { get => Get<DateTime>(); set => Set(value); }
        public bool DefaultRelation { get => Get<bool>(); set => Set(value); }
        public double Percentage { get => Get<double>(); set => Set(value); }
        public string PostId { get => Get<string>(); set => Set(value); }
        public string RelAttrId { get => Get<string>(); set => Set(value); }
        public string RelValue { get => Get<string>(); set => Set(value); }
        public string ResourceId { get => Get<string>(); set => Set(value); }
        public int SequenceNo { get => Get<int>(); set => Set(value); }
        public int SequenceRef { get => Get<int>(); set => Set(value); }
        [Column("value_1")] public double Value1 { get => Get<double>(); set => Set(value); }
        /// <summary>Copies the column values of another row.</summary>
        public void Copy(EntityBase other) { foreach (var c in other.Columns) if (Columns.Contains(c)) SetValue(c, other.GetValue(c)); }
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
        void SyncParttimePctFromEmployments(PersonnelEntity personnel, DateTime date);
    }

    internal sealed class PersonnelUseCase : EntityUseCase, IPersonnel
    {
        public PersonnelUseCase() : base(typeof(Agresso.Interface.HRMS.Personnel.PersonnelEntity)) { }
        /// <summary>The selected resources come with their stored employments and the employments' relation values.</summary>
        public override DataCarrier Select(ClientContext client, EntityQuery query, DataCarrier dataCarrier)
        {
            var dc = base.Select(client, query, dataCarrier);
            foreach (var detail in new[] { typeof(EmploymentEntity), typeof(EmploymentRelValueEntity) })
            {
                var details = new EntityQuery(detail);
                foreach (var f in query.Filters) details.AddFilter(f.Column, f.Operator, f.Value);
                EntityStore.Load(dc, details);
            }
            return dc;
        }
        /// <summary>The part-time percentage follows the employment valid at the date.</summary>
        /// <summary>A new employment gets the client's next sequence_ref when saved, and its relation values with it.</summary>
        public override bool Save(DataCarrier dataCarrier)
        {
            NumberNewRows(dataCarrier, "aprresourcepost", "sequence_ref");
            return base.Save(dataCarrier);
        }
        public void SyncParttimePctFromEmployments(PersonnelEntity personnel, DateTime date) { var e = personnel.GetDataCarrier().GetEntities<EmploymentEntity>().FirstOrDefault(x => x.ResourceId == personnel.ResourceId && x.DateFrom <= date && date <= x.DateTo); if (e != null) personnel.ParttimePct = e.ParttimePct; }
    }

    public interface IRelatives : IUseCase
    {
    }

    internal sealed class RelativesUseCase : EntityUseCase, IRelatives
    {
        public RelativesUseCase() : base(typeof(Agresso.Interface.HRMS.Personnel.RelativesEntity)) { }
    }

    [Table("aprrules", "client", "pd")]
    public class PDRuleEntity : EntityBase
    {
        public PDRuleEntity(IRow row) : base(row) { }
        [Column("pd_cost_distr")] public bool PDCostDistribution { get => Get<bool>(); set => Set(value); }
    }

    [Table("aprpaytransfer", "client", "resource_id", "sequence_no")]
    public class PaytransferEntity : EntityBase
    {
        public PaytransferEntity(IRow row) : base(row) { }
        public string ResourceId { get => Get<string>(); set => Set(value); }
        public int SequenceNo { get => Get<int>(); set => Set(value); }
        public static class ColumnNames
        {
            public const string Client = "client";
            public const string ResourceId = "resource_id";
            public const string SequenceNo = "sequence_no";
        }
    }

    public class PersonnelEntityBase : EntityBase
    {
        public PersonnelEntityBase(IRow row) : base(row) { }
        public string Client { get => Get<string>(); set => Set(value); }
        public string ResourceId { get => Get<string>(); set => Set(value); }
        [Mandatory] public string Name { get => Get<string>(); set => Set(value); }
        public string FirstName { get => Get<string>(); set => Set(value); }
        public string Surname { get => Get<string>(); set => Set(value); }
        public string MainResId { get => Get<string>(); set => Set(value); }
        [Column("supplier_id")] public string SupplierId { get => Get<string>(); set => Set(value); }
        public string ShortName { get => Get<string>(); set => Set(value); }
        public DateTime DateFrom { get => Get<DateTime>(); set => Set(value); }
        public DateTime DateTo { get => Get<DateTime>(); set => Set(value); }
        public double ParttimePct { get => Get<double>(); set => Set(value); }
    }

    [Table("ahsresources", "client", "resource_id")]
    public class PersonnelEntity : PersonnelEntityBase
    {
        public PersonnelEntity(IRow row) : base(row) { }
        public const string EntityTable = "ahsresources";
        public const string EntityTable_resource_id = "resource_id";
        public const string EntityTable_date_from = "date_from";
    }

    [Table("ahsrelatives", "client", "resource_id", "name")]
    public class RelativesEntity : EntityBase
    {
        public RelativesEntity(IRow row) : base(row) { }
        public int Bflag { get => Get<int>(); set => Set(value); }
        public double Percentage { get => Get<double>(); set => Set(value); }
        public bool IsBeneficiary { get => Get<bool>(); set => Set(value); }
        public bool IsEmergencyContact { get => Get<bool>(); set => Set(value); }
        public bool IsRelative { get => Get<bool>(); set => Set(value); }
        public string Name { get => Get<string>(); set => Set(value); }
        public string ResContact { get => Get<string>(); set => Set(value); }
        public string ResourceId { get => Get<string>(); set => Set(value); }
        /// <summary>Sets bflag from the three check boxes (relative 1, emergency contact 2, beneficiary 4).</summary>
        public void SetBFlagFromCheckBoxes() => Bflag = (IsRelative ? 1 : 0) | (IsEmergencyContact ? 2 : 0) | (IsBeneficiary ? 4 : 0);
    }

    [Table("ahsrelvalue", "client", "resource_id", "rel_attr_id", "rel_value", "date_from")]
    public class ResourceRelValueEntity : EntityBase
    {
        public ResourceRelValueEntity(IRow row) : base(row) { }
        public string Client { get => Get<string>(); set => Set(value); }
        public string ResourceId { get => Get<string>(); set => Set(value); }
        public string RelAttrId { get => Get<string>(); set => Set(value); }
        public string RelValue { get => Get<string>(); set => Set(value); }
        public DateTime DateFrom { get => Get<DateTime>(); set => Set(value); }
        public DateTime DateTo { get => Get<DateTime>(); set => Set(value); }
        public double Percentage { get => Get<double>(); set => Set(value); }
    }

    public interface IPersonnelDefaulter
    {
        void DefaultNameField(string client, string column, EntityBase entity);
    }

    internal sealed class ErpPersonnelDefaulter : IPersonnelDefaulter
    {
        /// <summary>An empty name is made from the first name and surname.</summary>
        public void DefaultNameField(string client, string column, EntityBase entity) { if (!string.IsNullOrEmpty(entity.GetString(column))) return; var name = (entity.GetString("first_name") + " " + entity.GetString("surname")).Trim(); if (name.Length > 0) entity.SetString(column, name); }
    }

    public interface IPersonnelSupplierHandler
    {
        void AddSupplierToDataCarrier(PersonnelEntity personnel);
    }

    internal sealed class ErpPersonnelSupplierHandler : IPersonnelSupplierHandler
    {
        /// <summary>Adds the personnel's supplier row (key: the personnel's supplier id) to its carrier.</summary>
        public void AddSupplierToDataCarrier(PersonnelEntity personnel) { var supplier = personnel.GetDataCarrier().Create<Agresso.Interface.Financials.CustomerSupplier.SupplierEntity>(); supplier.Client = personnel.Client; supplier.RealClient = personnel.Client; supplier.SupplierID = personnel.SupplierId; }
    }

    public interface IEmploymentRelValueHandler
    {
        void ApplyDefaultRelations(EmploymentEntity employment);
    }

    internal sealed class ErpEmploymentRelValueHandler : IEmploymentRelValueHandler
    {
        /// <summary>Default relations come from the set-up; the stand-in has none.</summary>
        public void ApplyDefaultRelations(EmploymentEntity employment) { }
    }

    public interface IPDRule
    {
        DataCarrier Select(ClientContext client, EntityQuery query, string table);
    }

    internal sealed class ErpPDRule : IPDRule
    {
        public DataCarrier Select(ClientContext client, EntityQuery query, string table) { var dc = new DataCarrier(); EntityStore.Load(dc, query); return dc; }
    }
}
