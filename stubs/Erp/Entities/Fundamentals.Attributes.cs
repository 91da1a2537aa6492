// Stand-in for the ERP SDK (see README): the Attributes entities and use cases the
// plug-in's save services call, as thin declarations over the generic entity layer.
using System;
using System.Collections.Generic;
using System.Linq;
using Agresso.Foundation;
using Agresso.Meta;
using Agresso.Types;

namespace Agresso.Interface.Fundamentals.Attributes
{
    [Table("agladdress", "client", "attribute_id", "dim_value", "address_type", "sequence_no")]
    /// <summary>The columns AddressEntity shares with the ERP's other views of the table.</summary>
    public abstract class AddressEntityBase : EntityBase
    {
        protected AddressEntityBase(IRow row) : base(row) { }
        public string DimValue { get => Get<string>(); set => Set(value); }
    }

    public class AddressEntity : AddressEntityBase
    {
        public AddressEntity(IRow row) : base(row) { }
        public string Client { get => Get<string>(); set => Set(value); }
        public string AttributeId { get => Get<string>(); set => Set(value); }
        public string AddressType { get => Get<string>(); set => Set(value); }
        public int SequenceNo { get => Get<int>(); set => Set(value); }
        public string Address { get => Get<string>(); set => Set(value); }
        public string Place { get => Get<string>(); set => Set(value); }
        public string Province { get => Get<string>(); set => Set(value); }
        public string ZipCode { get => Get<string>(); set => Set(value); }
    }

    [Table("agldimension", "client", "attribute_id")]
    public class AttributeEntity : EntityBase
    {
        public AttributeEntity(IRow row) : base(row) { }
    }

    [Table("agldimvalue", "client", "attribute_id", "dim_value")]
    /// <summary>The columns AttributeValueMasterFileEntity shares with the ERP's other views of the table.</summary>
    public abstract class AttributeValueEntityBase : EntityBase
    {
        protected AttributeValueEntityBase(IRow row) : base(row) { }
        public string DimValue { get => Get<string>(); set => Set(value); }
    }

    public class AttributeValueMasterFileEntity : AttributeValueEntityBase
    {
        public AttributeValueMasterFileEntity(IRow row) : base(row) { }
        public int PeriodTo { get => Get<int>(); set => Set(value); }
        public string AttributeId { get => Get<string>(); set => Set(value); }
        public int PeriodFrom { get => Get<int>(); set => Set(value); }
        public string Status { get => Get<string>(); set => Set(value); }
        public double Value1 { get => Get<double>(); set => Set(value); }
        public string Description { get => Get<string>(); set => Set(value); }
        public string RelValue { get => Get<string>(); set => Set(value); }
    }

    public interface IAddress : IUseCase
    {
    }

    internal sealed class AddressUseCase : EntityUseCase, IAddress
    {
        public AddressUseCase() : base(typeof(Agresso.Interface.Fundamentals.Attributes.AddressEntity)) { }
    }

    public interface IAttributeValueMasterFile : IUseCase
    {
    }

    internal sealed class AttributeValueMasterFileUseCase : EntityUseCase, IAttributeValueMasterFile
    {
        public AttributeValueMasterFileUseCase() : base(typeof(Agresso.Interface.Fundamentals.Attributes.AttributeValueRelationEntity)) { }
        /// <summary>The selected attribute values come with their stored relation values (aglrelvalue).</summary>
        public override DataCarrier Select(ClientContext client, EntityQuery query, DataCarrier dataCarrier)
        {
            var dc = base.Select(client, query, dataCarrier);
            var relations = new EntityQuery(typeof(RelValueEntity));
            foreach (var f in query.Filters) relations.AddFilter(f.Column == "dim_value" ? "att_value" : f.Column, f.Operator, f.Value);
            EntityStore.Load(dc, relations);
            return dc;
        }
    }

    public interface IRelValue : IUseCase
    {
    }

    internal sealed class RelValueUseCase : EntityUseCase, IRelValue
    {
        public RelValueUseCase() : base(typeof(Agresso.Interface.Fundamentals.Attributes.RelValueEntity)) { }
    }

    public interface IRelationPerAttribute : IUseCase
    {
        void SetAttribute(string attributeId);
    }

    internal sealed class RelationPerAttributeUseCase : EntityUseCase, IRelationPerAttribute
    {
        public RelationPerAttributeUseCase() : base(typeof(Agresso.Interface.Fundamentals.Attributes.RelValueEntity)) { }
        private string _attributeId;
        public void SetAttribute(string attributeId) => _attributeId = attributeId;
    }

    [Table("aagidheader", "client", "attribute_id", "no_series_id")]
    /// <summary>The columns IdHeaderEntity shares with the ERP's other views of the table.</summary>
    public abstract class IdHeaderEntityBase : EntityBase
    {
        protected IdHeaderEntityBase(IRow row) : base(row) { }
        public string NoSeriesId { get => Get<string>(); set => Set(value); }
    }

    public class IdHeaderEntity : IdHeaderEntityBase
    {
        public IdHeaderEntity(IRow row) : base(row) { }
        public string Client { get => Get<string>(); set => Set(value); }
        public string AttributeId { get => Get<string>(); set => Set(value); }
        public const string EntityTable = "aagidheader";
    }

    [Table("aglrelvalue", "client", "rel_id")]
    /// <summary>The columns RelValueEntity shares with the ERP's other views of the table. A row is
    /// keyed on its own id rel_id, so an edit of its relation value or dates changes that row.</summary>
    public abstract class RelValueEntityBase : EntityBase
    {
        protected RelValueEntityBase(IRow row) : base(row) { }
        public string AttValue { get => Get<string>(); set => Set(value); }
        public string RelValue { get => Get<string>(); set => Set(value); }
    }

    public class RelValueEntity : RelValueEntityBase
    {
        public RelValueEntity(IRow row) : base(row) { }
        public string Client { get => Get<string>(); set => Set(value); }
        public Guid RelId { get => Get<Guid>(); set => Set(value); }
        public string AttributeId { get => Get<string>(); set => Set(value); }
        public string RelAttrId { get => Get<string>(); set => Set(value); }
        public DateTime DateFrom { get => Get<DateTime>(); set => Set(value); }
        public DateTime DateTo { get => Get<DateTime>(); set => Set(value); }
        public decimal Percentage { get => Get<decimal>(); set => Set(value); }
        [Column("value_1")] public decimal Value1 { get => Get<decimal>(); set => Set(value); }
        [Column("att_val_from")] public string AttValFrom { get => Get<string>(); set => Set(value); }
        [Column("att_val_to")] public string AttValTo { get => Get<string>(); set => Set(value); }
    }

    [Table("agldimvalue", "client", "attribute_id", "dim_value")]
    public class AttributeValueRelationEntity : EntityBase
    {
        public AttributeValueRelationEntity(IRow row) : base(row) { }
        public string Client { get => Get<string>(); set => Set(value); }
        public string AttributeId { get => Get<string>(); set => Set(value); }
        public string DimValue { get => Get<string>(); set => Set(value); }
        public string Description { get => Get<string>(); set => Set(value); }
    }
}
