// Stand-in for the ERP SDK (see README): the menu tree (asysmenu, read through the entity layer) and
// the users' access rights on its entries (asysuseraccess), as the plug-in's access checks call them.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Agresso.Foundation;
using Agresso.Interface.CoreServices;
using Agresso.Meta;
using Agresso.Types;

namespace Agresso.Interface.CoreServices
{
    [Flags]
    public enum AccessRights
    {
        None = 0,
        Read = 1,
        Create = 2,
        Update = 4,
        Delete = 8
    }

    public enum TreeType
    {
        Menu = 0,
        Objects = 1
    }

    public sealed class AccessRightsNode
    {
        public string Id { get; set; }
        public AccessRights Rights { get; set; }
    }

    public interface IAccessRights
    {
        IEnumerable<AccessRightsNode> LoadTree(string userId, string client, TreeType treeType);
    }

    /// <summary>The user's rights per menu entry of the tree, from asysuseraccess.</summary>
    internal sealed class AccessRightsService : IAccessRights
    {
        public IEnumerable<AccessRightsNode> LoadTree(string userId, string client, TreeType treeType)
        {
            var sql = new Sql("SELECT menu_id, rights FROM asysuseraccess WHERE user_id = @user_id AND client = @client AND tree_type = @tree_type");
            sql["user_id"] = userId;
            sql["client"] = client;
            sql["tree_type"] = (int)treeType;
            var table = new DataTable();
            DatabaseContext.Current.Read(sql, table);
            return table.Rows.Cast<DataRow>()
                .Select(r => new AccessRightsNode { Id = r["menu_id"].ToString(), Rights = (AccessRights)Convert.ToInt32(r["rights"]) })
                .ToList();
        }
    }
}

namespace Agresso.Fundamentals.ViewTemplate.MenuHandler
{
    [Table("asysmenu", "menu_id")]
    public class MenuEntityBase : EntityBase
    {
        public MenuEntityBase(IRow row) : base(row) { }

        public string MenuId { get => GetString("menu_id"); set => SetString("menu_id", value); }
    }

    public class MenuEntity : MenuEntityBase
    {
        public MenuEntity(IRow row) : base(row) { }
    }

    public interface IObjectMenuHandler : IUseCase
    {
    }

    internal sealed class ObjectMenuHandler : EntityUseCase, IObjectMenuHandler
    {
        public ObjectMenuHandler() : base(typeof(MenuEntity)) { }
    }
}
