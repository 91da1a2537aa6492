// Stand-in for the ERP SDK (see README): the Users entities and use cases the
// plug-in's save services call, as thin declarations over the generic entity layer.
using System;
using System.Collections.Generic;
using Agresso.Foundation;
using Agresso.Meta;
using Agresso.Types;

namespace Agresso.Interface.Fundamentals.Users
{
    public interface ICustomRoles : IUseCase
    {
    }

    internal sealed class CustomRolesUseCase : EntityUseCase, ICustomRoles
    {
        public CustomRolesUseCase() : base(typeof(Agresso.Interface.Fundamentals.Users.RoleHeaderEntity)) { }
    }

    public interface IUser : IUseCase
    {
    }

    internal sealed class UserUseCase : EntityUseCase, IUser
    {
        public UserUseCase() : base(typeof(Agresso.Interface.Fundamentals.Users.UserEntity)) { }
    }

    public class RoleDetailEntity : EntityBase
    {
        public RoleDetailEntity(IRow row) : base(row) { }
    }

    public class RoleHeaderEntity : EntityBase
    {
        public RoleHeaderEntity(IRow row) : base(row) { }
    }

    public class UserDetailEntity : EntityBase
    {
        public UserDetailEntity(IRow row) : base(row) { }
    }

    public class UserEntity : EntityBase
    {
        public UserEntity(IRow row) : base(row) { }
    }
}
