/*
 * Decides whether the session user holds a given right on a CALVAREN import menu. UserHasAccess
 * turns a key into a menu id through MenuIds and looks for that menu under CALVAREN1100. It then
 * loads the user's rights tree for the session client, turns each element's rights bits into a
 * letter string, and checks that string for the requested letter. The menu and rights handlers are
 * created on first use and kept in static fields shared by every call in the process.
 * MasterfileMenuIdsEquivalent pairs the same keys with other menu ids and is not read by
 * UserHasAccess.
 */
using Agresso.Fundamentals.ViewTemplate.MenuHandler;
using Agresso.Interface.CoreServices;
using Agresso.Foundation;
using System.Linq;
using ValueTuples = System.ValueTuple<string, string>;
using System.Collections.Generic;

namespace CALVAREN.Common.Access
{
   /// <summary>
   /// Checks the current user's rights on the menus under CALVAREN1100 in the session client.
   /// </summary>
   internal class MenuAccess
   {
      /// <summary>
      /// Created by the MenuHandler property on first use and reused afterwards;
      /// AccessRightsHandler fills _accessRightsHandler the same way.
      /// </summary>
      private static IObjectMenuHandler _menuHandler;
      private static IAccessRights _accessRightsHandler;
      
      /// <summary>
      /// pMenuId is a key of MenuIds such as "Account", not a menu id, and an unknown key throws
      /// KeyNotFoundException. pAccessFlag is cast to char, so its values must be the codes of 'C',
      /// 'R', 'U' or 'D'. Returns false when the menu is not found under CALVAREN1100 or the user has no
      /// rights entry for it.
      /// </summary>
      public static bool UserHasAccess(string pMenuId, AccessFlags pAccessFlag)
      {
         // MenuIds[pMenuId] is evaluated inside the predicate, once per returned menu. An unknown
         // key therefore throws only when the query returns at least one menu; with no menus it
         // simply yields false.
         var lMenuEntity = MenuHandler.Select(AppContext.Session.Client, new EntityQuery(typeof(MenuEntityBase))
               .AddFilter("tree_type", BinOpType.EQ, 2)
               .AddFilter("module", BinOpType.EQ, "CALVAREN")
               .AddFilter("parent_menu_id", BinOpType.EQ, "CALVAREN1100"),
               MenuHandler.GetEmpty(AppContext.Session.Client))
            .GetEntities<MenuEntity>()
            .FirstOrDefault(pEntity => pEntity.MenuId == MenuIds[pMenuId]);

         // Every call loads and converts the whole rights tree for the user. Bits 4, 8, 2 and 1
         // map to C, R, U and D in that order, so Rights 13 (8+4+1) becomes "CRD" and Rights 2
         // becomes "U". ToDictionary throws if the tree holds two elements with the same Id. The
         // final Contains compares against the enum value cast to char, so a flag whose value is
         // 82 matches 'R'.
         return lMenuEntity != null
                && AccessRightsHandler.LoadTree(AppContext.Session.UserId, AppContext.Session.Client, 2).Select(pElement => new ValueTuples(pElement.Id, (((int)pElement.Rights & 4) == 4 ? "C" : "")
                                                                                                                                             + (((int)pElement.Rights & 8) == 8 ? "R" : "")
                                                                                                                                             + (((int)pElement.Rights & 2) == 2 ? "U" : "")
                                                                                                                                             + (((int)pElement.Rights & 1) == 1 ? "D" : "")
                                                                                                                                             .Trim()))
                                  .ToDictionary(pKeys => pKeys.Item1, pValues => pValues.Item2)
                                  .TryGetValue(lMenuEntity.MenuId, out string lRights)
                && lRights.Contains((char)pAccessFlag);
      }

      /// <summary>
      /// Uses the same keys as MenuIds but maps them to other menu ids. An empty string marks a key
      /// that has no equivalent, so callers must check for it before using the value.
      /// </summary>
      public static readonly Dictionary<string, string> MasterfileMenuIdsEquivalent = new Dictionary<string, string>
      {
         {"Account", "GL376"},
         {"Applicant", "HS372"},
         {"Asset", "AT111"},
         {"Attribute", "CR403"},
         {"Balance", ""},
         {"BalanceValueReference", ""},
         {"Course", ""},
         {"CourseEvent", ""},
         {"Customer", ""},
         {"CustomerGroup", ""},
         {"CustomerFactor", ""},
         {"ExchangeRate", "AG727"},
         {"GoodsReceived", ""},
         {"PaymentAndDeduction", "PR676"},
         {"PaymentDispatch", ""},
         {"PayScale", "PR663"},
         {"Personnel", ""},
         {"PersonnelCostDistribution", ""},
         {"PersonnelEmployment", ""},
         {"PersonnelRate", ""},
         {"PersonnelWorkSchedule", ""},
         {"Position", "PS350"},
         {"PositionCode","PS455"},
         {"PostingAp", ""},
         {"PostingAr", ""},
         {"PostingGl", ""},
         {"Product", ""},
         {"Project", "TS291"},
         {"PurchaseOrder", ""},
         {"PurchaseOrderAmendment", "PO285"},
         {"Rate", ""},
         {"RateValueReference", ""},
         {"Requisition", "PO282"},
         {"Role", ""},
         {"SalesOrder", "SO189"},
         {"StockEntry", ""},
         {"StockWithdrawal", ""},
         {"Supplier", ""},
         {"SupplierGroup", ""},
         {"SupplierFactor", ""},
         {"TrainingNeed", "TA366"},
         {"TransactionDocumentArchive", ""},
         {"User", "AG746"},
         {"WorkOrder", "TS498"},
         {"WorkSchedule", ""},
      };

      /// <summary>
      /// Each id must exist with module CALVAREN, tree_type 2 and parent CALVAREN1100; otherwise
      /// UserHasAccess always returns false for that key.
      /// </summary>
      public static readonly Dictionary<string, string> MenuIds = new Dictionary<string, string>
      {
         {"Account", "CALVAREN1110"},
         {"Applicant", "CALVAREN1120"},
         {"Asset", "CALVAREN1130"},
         {"Attribute", "CALVAREN1140"},
         {"Balance", "CALVAREN1150"},
         {"BalanceValueReference", "CALVAREN1160"},
         {"Course", "CALVAREN1170"},
         {"CourseEvent", "CALVAREN1180"},
         {"Customer", "CALVAREN1190"},
         {"CustomerGroup", "CALVAREN1200"},
         {"CustomerFactor", "CALVAREN1210"},
         {"ExchangeRate", "CALVAREN1220"},
         {"GoodsReceived", "CALVAREN1230"},
         {"PaymentAndDeduction", "CALVAREN1240"},
         {"PaymentDispatch", "CALVAREN1250"},
         {"PayScale", "CALVAREN1260"},
         {"Personnel", "CALVAREN1270"},
         {"PersonnelCostDistribution", "CALVAREN1280"},
         {"PersonnelEmployment", "CALVAREN1290"},
         {"PersonnelRate", "CALVAREN1300"},
         {"PersonnelWorkSchedule", "CALVAREN1310"},
         {"Position", "CALVAREN1320"},
         {"PositionCode","CALVAREN1330"},
         {"PostingAp", "CALVAREN1340"},
         {"PostingAr", "CALVAREN1350"},
         {"PostingGl", "CALVAREN1360"},
         {"Product", "CALVAREN1370"},
         {"Project", "CALVAREN1380"},
         {"PurchaseOrder", "CALVAREN1390"},
         {"PurchaseOrderAmendment", "CALVAREN1400"},
         {"Rate", "CALVAREN1410"},
         {"RateValueReference", "CALVAREN1420"},
         {"Requisition", "CALVAREN1430"},
         {"Role", "CALVAREN1440"},
         {"SalesOrder", "CALVAREN1450"},
         {"StockEntry", "CALVAREN1460"},
         {"StockWithdrawal", "CALVAREN1470"},
         {"Supplier", "CALVAREN1480"},
         {"SupplierGroup", "CALVAREN1490"},
         {"SupplierFactor", "CALVAREN1500"},
         {"TrainingNeed", "CALVAREN1510"},
         {"TransactionDocumentArchive", "CALVAREN1520"},
         {"User", "CALVAREN1530"},
         {"WorkOrder", "CALVAREN1540"},
         {"WorkSchedule", "CALVAREN1550"},
      };
      
      /// <summary>
      /// Both handlers are obtained from ObjectFactory the first time they are needed; there is no
      /// lock around the assignment.
      /// </summary>
      private static IObjectMenuHandler MenuHandler => _menuHandler ??= ObjectFactory.CreateInstance<IObjectMenuHandler>();
      private static IAccessRights AccessRightsHandler => _accessRightsHandler ??= ObjectFactory.CreateInstance<IAccessRights>();
   }
}
