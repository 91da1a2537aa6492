// Stand-in for the ERP SDK (see README): the Attributes entities and use cases the
// plug-in's save services call, as thin declarations over the generic entity layer.
using System;
using System.Collections.Generic;
using Agresso.Foundation;
using Agresso.Meta;
using Agresso.Types;

namespace Agresso.Interface.Fundamentals.Attributes
{
    [Table("agladdress", "client", "attribute_id", "dim_value", "address_type", "sequence_no")]
    public class AddressEntity : EntityBase
    {
        public AddressEntity(IRow row) : base(row) { }
    }

    public class AttributeValueMasterFileEntity : EntityBase
    {
        public AttributeValueMasterFileEntity(IRow row) : base(row) { }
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
    }

    internal sealed class RelationPerAttributeUseCase : EntityUseCase, IRelationPerAttribute
    {
        public RelationPerAttributeUseCase() : base(typeof(Agresso.Interface.Fundamentals.Attributes.RelValueEntity)) { }
    }

    public class IdHeaderEntity : EntityBase
    {
        public IdHeaderEntity(IRow row) : base(row) { }
    }

    [Table("aglrelvalue", "client", "rel_id")]
    public class RelValueEntity : EntityBase
    {
        public RelValueEntity(IRow row) : base(row) { }
    }

    [Table("agldimvalue", "client", "attribute_id", "dim_value")]
    public class AttributeValueRelationEntity : EntityBase
    {
        public AttributeValueRelationEntity(IRow row) : base(row) { }
    }
}
