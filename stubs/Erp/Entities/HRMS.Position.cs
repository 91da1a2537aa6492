// Stand-in for the ERP SDK (see README): the Position entities and use cases the
// plug-in's save services call, as thin declarations over the generic entity layer.
using System;
using System.Collections.Generic;
using System.Linq;
using Agresso.Foundation;
using Agresso.Meta;
using Agresso.Types;

namespace Agresso.Interface.HRMS.Position
{
    public interface IPosition : IUseCase
    {
    }

    internal sealed class PositionUseCase : EntityUseCase, IPosition
    {
        public PositionUseCase() : base(typeof(Agresso.Interface.HRMS.Position.PositionEntity)) { }
    }

    public interface IPositionCode : IUseCase
    {
    }

    internal sealed class PositionCodeUseCase : EntityUseCase, IPositionCode
    {
        public PositionCodeUseCase() : base(typeof(Agresso.Interface.HRMS.Position.PositionCodeEntity)) { }
    }

    public interface IPositionRole : IUseCase
    {
        void LoadData(string client, DataCarrier dataCarrier);
        DataCarrier GetTransferListRole(string client, string dimValue);
    }

    internal sealed class PositionRoleUseCase : EntityUseCase, IPositionRole
    {
        public PositionRoleUseCase() : base(typeof(Agresso.Interface.HRMS.Position.PositionRoleEntity)) { }
        public void LoadData(string client, DataCarrier dataCarrier) => EntityStore.Load(dataCarrier, new EntityQuery(typeof(PositionRoleEntity)).AddFilter("client", client));
        public DataCarrier GetTransferListRole(string client, string dimValue) { var dc = new DataCarrier(); EntityStore.Load(dc, new EntityQuery(typeof(PositionRoleEntity)).AddFilter("client", client).AddFilter("dim_value", dimValue)); return dc; }
    }

    [Table("aprposcode", "client", "post_code")]
    public class PositionCodeEntity : EntityBase
    {
        public PositionCodeEntity(IRow row) : base(row) { }
        public string Client { get => Get<string>(); set => Set(value); }
        public DateTime DateTo { get => Get<DateTime>(); set => Set(value); }
        public string PostCode { get => Get<string>(); set => Set(value); }
    }

    [Table("aprpost", "client", "post_id")]
    public class PositionEntity : EntityBase
    {
        public PositionEntity(IRow row) : base(row) { }
        public DateTime DateTo { get => Get<DateTime>(); set => Set(value); }
        public string PostId { get => Get<string>(); set => Set(value); }
    }

    [Table("aagroleattr", "client", "dim_value", "role_id")]
    public class PositionRoleEntity : EntityBase
    {
        public PositionRoleEntity(IRow row) : base(row) { }
        public string AttributeId { get => Get<string>(); set => Set(value); }
        public string Client { get => Get<string>(); set => Set(value); }
        public string DimValue { get => Get<string>(); set => Set(value); }
        public DateTime LastUpdate { get => Get<DateTime>(); set => Set(value); }
        public string RoleId { get => Get<string>(); set => Set(value); }
        public string UserId { get => Get<string>(); set => Set(value); }
    }
}
