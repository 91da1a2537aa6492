/*
 * Maps the plug-in's entity type names to codes and to menu ids under "CALVAREN1100", and checks
 * the current user's object-tree access rights on those menus. GetUserRights and HasEntityAccess
 * both query the menu entries of module "CALVAREN" under that parent. Each then loads the user's
 * rights tree for the session client and keeps only those menu ids. The menu handler and access
 * rights services are created on first use and cached in static fields shared by both methods.
 * HasEntityAccess turns each entry's rights flags into a string of the letters C, R, U and D, then
 * looks for the requested right in it.
 */
using Agresso.Interface.CoreServices;
using Agresso.Fundamentals.ViewTemplate.MenuHandler;
using CALVAREN.Common;
using System.Collections.Generic;
using System.Linq;

internal sealed class EntityMenuAccess
{
   /// <summary>
   /// Codes per entity type name, keyed by the same names and in the same order as EntityMenuIds.
   /// </summary>
   public static readonly Dictionary<string, string> EntityCodes = new Dictionary<string, string>
   {
      ["Account"] = "GL376",
      ["Applicant"] = "HS372",
      ["Asset"] = "AT111",
      ["Attribute"] = "CR403",
      ["Balance"] = "",
      ["BalanceValueReference"] = "",
      ["Course"] = "",
      ["CourseEvent"] = "",
      ["Customer"] = "",
      ["CustomerGroup"] = "",
      ["CustomerFactor"] = "",
      ["ExchangeRate"] = "AG727",
      ["GoodsReceived"] = "",
      ["PaymentAndDeduction"] = "PR676",
      ["PaymentDispatch"] = "",
      ["PayScale"] = "PR663",
      ["Personnel"] = "",
      ["PersonnelCostDistribution"] = "",
      ["PersonnelEmployment"] = "",
      ["PersonnelRate"] = "",
      ["PersonnelWorkSchedule"] = "",
      ["Position"] = "PS350",
      ["PositionCode"] = "PS455",
      ["PostingAp"] = "",
      ["PostingAr"] = "",
      ["PostingGl"] = "",
      ["Product"] = "",
      ["Project"] = "TS291",
      ["PurchaseOrder"] = "",
      ["PurchaseOrderAmendment"] = "PO285",
      ["Rate"] = "",
      ["RateValueReference"] = "",
      ["Requisition"] = "PO282",
      ["Role"] = "",
      ["SalesOrder"] = "SO189",
      ["StockEntry"] = "",
      ["StockWithdrawal"] = "",
      ["Supplier"] = "",
      ["SupplierGroup"] = "",
      ["SupplierFactor"] = "",
      ["TrainingNeed"] = "TA366",
      ["TransactionDocumentArchive"] = "",
      ["User"] = "AG746",
      ["WorkOrder"] = "TS498",
      ["WorkSchedule"] = ""
   };

   /// <summary>
   /// Every type name has a menu id under the parent entry "CALVAREN1100". HasEntityAccess indexes this
   /// dictionary directly, so a name missing here throws KeyNotFoundException instead of returning
   /// false.
   /// </summary>
   public static readonly Dictionary<string, string> EntityMenuIds = new Dictionary<string, string>
   {
      ["Account"] = "CALVAREN1110",
      ["Applicant"] = "CALVAREN1120",
      ["Asset"] = "CALVAREN1130",
      ["Attribute"] = "CALVAREN1140",
      ["Balance"] = "CALVAREN1150",
      ["BalanceValueReference"] = "CALVAREN1160",
      ["Course"] = "CALVAREN1170",
      ["CourseEvent"] = "CALVAREN1180",
      ["Customer"] = "CALVAREN1190",
      ["CustomerGroup"] = "CALVAREN1200",
      ["CustomerFactor"] = "CALVAREN1210",
      ["ExchangeRate"] = "CALVAREN1220",
      ["GoodsReceived"] = "CALVAREN1230",
      ["PaymentAndDeduction"] = "CALVAREN1240",
      ["PaymentDispatch"] = "CALVAREN1250",
      ["PayScale"] = "CALVAREN1260",
      ["Personnel"] = "CALVAREN1270",
      ["PersonnelCostDistribution"] = "CALVAREN1280",
      ["PersonnelEmployment"] = "CALVAREN1290",
      ["PersonnelRate"] = "CALVAREN1300",
      ["PersonnelWorkSchedule"] = "CALVAREN1310",
      ["Position"] = "CALVAREN1320",
      ["PositionCode"] = "CALVAREN1330",
      ["PostingAp"] = "CALVAREN1340",
      ["PostingAr"] = "CALVAREN1350",
      ["PostingGl"] = "CALVAREN1360",
      ["Product"] = "CALVAREN1370",
      ["Project"] = "CALVAREN1380",
      ["PurchaseOrder"] = "CALVAREN1390",
      ["PurchaseOrderAmendment"] = "CALVAREN1400",
      ["Rate"] = "CALVAREN1410",
      ["RateValueReference"] = "CALVAREN1420",
      ["Requisition"] = "CALVAREN1430",
      ["Role"] = "CALVAREN1440",
      ["SalesOrder"] = "CALVAREN1450",
      ["StockEntry"] = "CALVAREN1460",
      ["StockWithdrawal"] = "CALVAREN1470",
      ["Supplier"] = "CALVAREN1480",
      ["SupplierGroup"] = "CALVAREN1490",
      ["SupplierFactor"] = "CALVAREN1500",
      ["TrainingNeed"] = "CALVAREN1510",
      ["TransactionDocumentArchive"] = "CALVAREN1520",
      ["User"] = "CALVAREN1530",
      ["WorkOrder"] = "CALVAREN1540",
      ["WorkSchedule"] = "CALVAREN1550"
   };

   /// <summary>
   /// Filled on first read of the property below through ObjectFactory, then reused by every later
   /// call for as long as the static field lives.
   /// </summary>
   private static IObjectMenuHandler _iObjectMenuHandler;
   private static IObjectMenuHandler iObjectMenuHandler => _iObjectMenuHandler ?? (_iObjectMenuHandler = Agresso.Foundation.ObjectFactory.CreateInstance<IObjectMenuHandler>());

   /// <summary>
   /// The naming is the reverse of the menu handler pair: this field is iAccessRights and the
   /// lazily filling property is _iAccessRights, so callers should go through the property, which
   /// creates the instance when the field is still null.
   /// </summary>
   private static IAccessRights iAccessRights;

   private static IAccessRights _iAccessRights => iAccessRights ?? (iAccessRights = Agresso.Foundation.ObjectFactory.CreateInstance<IAccessRights>());

   /// <summary>
   /// The current user's rights on each of the plug-in's entries under "CALVAREN1100" (the same entries
   /// HasEntityAccess searches), by menu id.
   /// </summary>
   public static Dictionary<string, Agresso.Interface.CoreServices.AccessRights> GetUserRights()
   {
      Agresso.Foundation.EntityQuery entQry = new Agresso.Foundation.EntityQuery(typeof(MenuEntityBase));
      entQry.AddFilter("tree_type", Agresso.Foundation.BinOpType.Equal, (int)TreeType.Objects);
      entQry.AddFilter("module", Agresso.Foundation.BinOpType.Equal, "CALVAREN");
      entQry.AddFilter("parent_menu_id", Agresso.Foundation.BinOpType.Equal, "CALVAREN1100");
      // Only the MenuId of each matching menu row is kept, so the result is a plain list of ids
      // used as a filter below.
      var menuIds = iObjectMenuHandler.Select(Agresso.Foundation.AppContext.Session.Client, entQry, iObjectMenuHandler.GetEmpty(Agresso.Foundation.AppContext.Session.Client)).GetEntities<MenuEntity>().Select(m => m.MenuId).ToList();
      // LoadTree returns the user's rights for object-tree entries, and only ids found by the menu
      // query survive the filter; if the query finds CALVAREN1110 and CALVAREN1130 and the tree
      // holds both, the result has those two keys. ToDictionary throws if LoadTree yields the same
      // Id twice.
      return _iAccessRights.LoadTree(Agresso.Foundation.AppContext.Session.UserId, Agresso.Foundation.AppContext.Session.Client, TreeType.Objects)
         .Where(x => menuIds.Contains(x.Id)).ToDictionary(x => x.Id, x => x.Rights);
   }

   public static bool HasEntityAccess(string entityName, CALVAREN.Common.AccessFlags rights)
   {
      Agresso.Foundation.EntityQuery entQry = new Agresso.Foundation.EntityQuery(typeof(MenuEntityBase));
      // Only object-tree entries of module "CALVAREN" directly under "CALVAREN1100" are searched, so menu
      // ids elsewhere never match.
      entQry.AddFilter("tree_type", Agresso.Foundation.BinOpType.Equal, (int)TreeType.Objects);
      entQry.AddFilter("module", Agresso.Foundation.BinOpType.Equal, "CALVAREN");
      entQry.AddFilter("parent_menu_id", Agresso.Foundation.BinOpType.Equal, "CALVAREN1100");
      // EntityMenuIds[entityName] is evaluated inside the predicate, so it runs only when the
      // query returns at least one row; with no rows an unknown name returns false instead of
      // throwing.
      MenuEntity myMenu = iObjectMenuHandler.Select(Agresso.Foundation.AppContext.Session.Client, entQry, iObjectMenuHandler.GetEmpty(Agresso.Foundation.AppContext.Session.Client)).GetEntities<MenuEntity>().FirstOrDefault(rec => rec.MenuId == EntityMenuIds[entityName]);
      if (myMenu != null)
      {
         // Each tree entry's Rights becomes a letter string in fixed C, R, U, D order; for
         // example, Create|Read gives "CR" and Read|Update|Delete gives "RUD".
         var userrights = _iAccessRights.LoadTree(Agresso.Foundation.AppContext.Session.UserId, Agresso.Foundation.AppContext.Session.Client, TreeType.Objects).Select(x => {
            string access = "";
            if ((x.Rights & Agresso.Interface.CoreServices.AccessRights.Create) == Agresso.Interface.CoreServices.AccessRights.Create)
               access += "C";
            if ((x.Rights & Agresso.Interface.CoreServices.AccessRights.Read) == Agresso.Interface.CoreServices.AccessRights.Read)
               access += "R";
            if ((x.Rights & Agresso.Interface.CoreServices.AccessRights.Update) == Agresso.Interface.CoreServices.AccessRights.Update)
               access += "U";
            access += (x.Rights & Agresso.Interface.CoreServices.AccessRights.Delete) == Agresso.Interface.CoreServices.AccessRights.Delete ? "D" : "";
            return (x.Id, Access: access.Trim());
         }).ToDictionary(x => x.Id, x => x.Access);
         // A menu entry that exists but has no entry in the user's tree falls through to false.
         if (userrights.TryGetValue(myMenu.MenuId,out string useraccess))
         {
            // The AccessFlags value is cast to a char and searched for in the letter string, so a
            // flag matches only when its numeric value equals the character code of 'C', 'R', 'U'
            // or 'D'.
            return useraccess.Contains((char)rights);
         }
      }
      return false;
   }
}
