// Stand-in for the ERP SDK (see README): the Position entities and use cases the
// plug-in's save services call, as thin declarations over the generic entity layer.
using System;
using System.Collections.Generic;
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
    }

    internal sealed class PositionRoleUseCase : EntityUseCase, IPositionRole
    {
        public PositionRoleUseCase() : base(typeof(Agresso.Interface.HRMS.Position.PositionRoleEntity)) { }
    }

    public class PositionCodeEntity : EntityBase
    {
        public PositionCodeEntity(IRow row) : base(row) { }
    }

    public class PositionEntity : EntityBase
    {
        public PositionEntity(IRow row) : base(row) { }
    }

    public class PositionRoleEntity : EntityBase
    {
        public PositionRoleEntity(IRow row) : base(row) { }
    }
}
