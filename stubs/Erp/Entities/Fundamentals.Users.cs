// Stand-in for the ERP SDK (see README): the Users entities and use cases the
// plug-in's save services call, as thin declarations over the generic entity layer.
using System;
using System.Collections.Generic;
using System.Linq;
using Agresso.Foundation;
using Agresso.Meta;
using Agresso.Types;

namespace Agresso.Interface.Fundamentals.Users
{
    public interface IUser : IUseCase
    {
        void AddUserDetailRow(DataCarrier dataCarrier, string client, string roleId, bool status, string userId, string notification = null);
        void AddDefaultSecurityRow(DataCarrier dataCarrier, string userId);
        void UpdateDimValueOnUserLink(DataCarrier dataCarrier, string client, string userId, string dimValue);
    }

    internal sealed class UserUseCase : EntityUseCase, IUser
    {
        public UserUseCase() : base(typeof(Agresso.Interface.Fundamentals.Users.UserEntity)) { }
        /// <summary>Adds a role-and-client row for the user.</summary>
        public void AddUserDetailRow(DataCarrier dataCarrier, string client, string roleId, bool status, string userId, string notification = null) { var d = dataCarrier.Create<UserDetailEntity>(); d.Client = client; d.RoleId = roleId; d.UserId = userId; }
        public void AddDefaultSecurityRow(DataCarrier dataCarrier, string userId) { var s = dataCarrier.Create<UsersecEntity>(); s.UserId = userId; }
        public void UpdateDimValueOnUserLink(DataCarrier dataCarrier, string client, string userId, string dimValue) { foreach (var l in dataCarrier.GetEntities<UserLinkEntity>().Where(x => x.UserId == userId && x.Client == client)) l.DimValue = dimValue; }
    }

    [Table("aagroledetail", "client", "role_id")]
    public class RoleDetailEntity : EntityBase
    {
        public RoleDetailEntity(IRow row) : base(row) { }
        public string Client { get => Get<string>(); set => Set(value); }
        public string RoleId { get => Get<string>(); set => Set(value); }
        public string UserId { get => Get<string>(); set => Set(value); }
    }

    [Table("aagrole", "role_id")]
    public class RoleHeaderEntity : EntityBase
    {
        public RoleHeaderEntity(IRow row) : base(row) { }
        public long Bflag { get => Get<long>(); set => Set(value); }
        public DateTime DateFrom { get => Get<DateTime>(); set => Set(value); }
        public DateTime DateTo { get => Get<DateTime>(); set => Set(value); }
        public string RoleId { get => Get<string>(); set => Set(value); }
        public string Description { get => Get<string>(); set => Set(value); }
        public string Status { get => Get<string>(); set => Set(value); }
        public string UserId { get => Get<string>(); set => Set(value); }
        public string Usertype { get => Get<string>(); set => Set(value); }
        public DateTime LastUpdate { get => Get<DateTime>(); set => Set(value); }
    }

    [Table("aaguserdetail", "client", "user_id", "role_id")]
    public class UserDetailEntity : EntityBase
    {
        public UserDetailEntity(IRow row) : base(row) { }
        public string Client { get => Get<string>(); set => Set(value); }
        public string RoleId { get => Get<string>(); set => Set(value); }
        public string UserId { get => Get<string>(); set => Set(value); }
    }

    [Table("aaguser", "user_id")]
    public class UserEntity : EntityBase
    {
        public UserEntity(IRow row) : base(row) { }
        public string Administrator { get => Get<string>(); set => Set(value); }
        public string AdministratorFlag { get => Get<string>(); set => Set(value); }
        public string DefClient { get => Get<string>(); set => Set(value); }
        public string MenuAccess { get => Get<string>(); set => Set(value); }
        public string MenuAccessFlag { get => Get<string>(); set => Set(value); }
        public int TimeFrom { get => Get<int>(); set => Set(value); }
        public int TimeTo { get => Get<int>(); set => Set(value); }
        public string UserId { get => Get<string>(); set => Set(value); }
        public string WorkFlow { get => Get<string>(); set => Set(value); }
        public string WorkFlowFlag { get => Get<string>(); set => Set(value); }
    }

    [Table("aagusersec", "user_id")]
    public class UsersecEntity : EntityBase
    {
        public UsersecEntity(IRow row) : base(row) { }
        public string UserId { get => Get<string>(); set => Set(value); }
        public bool PasswordNeverExpires { get => Get<bool>(); set => Set(value); }
        public string IdentityServicesInfo { get => Get<string>(); set => Set(value); }
        public bool ForcePasswordChange { get => Get<bool>(); set => Set(value); }
        public string DomainInfo { get => Get<string>(); set => Set(value); }
        public string ConfirmABWPassword { get => Get<string>(); set => Set(value); }
        [Column("abw_password")] public string ABWPassword { get => Get<string>(); set => Set(value); }
        public int Variant { get => Get<int>(); set => Set(value); }
        public string UserStamp { get => Get<string>(); set => Set(value); }
    }

    [Table("acruserlink", "client", "user_id")]
    public class UserLinkEntity : EntityBase
    {
        public UserLinkEntity(IRow row) : base(row) { }
        public string Client { get => Get<string>(); set => Set(value); }
        public string UserId { get => Get<string>(); set => Set(value); }
        public string DimValue { get => Get<string>(); set => Set(value); }
    }

    public interface IRoleAccess
    {
        void GetRoleAccessThroughDimValue(string client, DataCarrier dataCarrier, string attributeId, string dimValue, string roleId);
        void LoadData(string client, DataCarrier dataCarrier);
        void AddItem(string client, DataCarrier dataCarrier, string dimValue, string roleId);
        bool Save(string client, DataCarrier dataCarrier);
    }

    internal sealed class ErpRoleAccess : IRoleAccess
    {
        public void GetRoleAccessThroughDimValue(string client, DataCarrier dataCarrier, string attributeId, string dimValue, string roleId) { }
        public void LoadData(string client, DataCarrier dataCarrier) { }
        public void AddItem(string client, DataCarrier dataCarrier, string dimValue, string roleId) { }
        public bool Save(string client, DataCarrier dataCarrier) { EntityStore.Save(dataCarrier); return true; }
    }
}
