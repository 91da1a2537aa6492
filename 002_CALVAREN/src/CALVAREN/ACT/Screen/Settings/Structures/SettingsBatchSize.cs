/*
 * Builds an empty table named dtlBatchSize with a text name, an integer batch size and a boolean
 * lock flag column; no rows are added, so callers fill it themselves.
 */
using System.Data;
using Agresso.Interface.CommonExtension.Data;

namespace CALVAREN.ACT.Screen.Settings.Structures
{
   internal class SettingsBatchSize : TableDefinition
   {
      public static DataTable GetAsDataTable()
      {
         DataTable lReturn = null;

         using (DataTable lParameters = new DataTable())
         {
            lParameters.TableName = "dtlBatchSize";
            lParameters.Columns.Add("name", typeof(string));
            lParameters.Columns.Add("batch_size", typeof(int));
            lParameters.Columns.Add("lock_batch_size", typeof(bool));

            lReturn = lParameters;
         }

         return lReturn;
      }
   }
}
