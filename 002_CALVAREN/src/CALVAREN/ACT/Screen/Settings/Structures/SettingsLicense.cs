/*
 * Builds the one-row dtlLicense table holding a fixed version string and fixed texts for the web,
 * support and documentation fields. All four columns are strings.
 */
using System.Data;
using Agresso.Interface.CommonExtension.Data;

namespace CALVAREN.ACT.Screen.Settings.Structures
{
   internal class SettingsLicense : TableDefinition
   {
      public static DataTable GetAsDataTable()
      {
         DataTable lReturn = null;

         using (DataTable lParameters = new DataTable())
         {
            lParameters.TableName = "dtlLicense";
            lParameters.Columns.Add("version", typeof(string));
            lParameters.Columns.Add("lanlerio_web", typeof(string));
            lParameters.Columns.Add("support", typeof(string));
            lParameters.Columns.Add("documentation", typeof(string));

            lParameters.Rows.Add(lParameters.NewRow());

            DataRow lRow = lParameters.Rows[0];
            // The version text is a literal, so a new release only shows up here if this string is
            // edited.
            lRow["version"] = "CALVAREN 7.0.2.25070";

            lRow["lanlerio_web"] = "LANLERIO";
            lRow["support"] = "SUPPORT";
            lRow["documentation"] = "DOCUMENTATION";
            lReturn = lParameters;
         }

         return lReturn;
      }
   }
}
