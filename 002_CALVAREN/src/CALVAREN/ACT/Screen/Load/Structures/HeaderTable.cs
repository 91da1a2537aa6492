using System.Data;
using Agresso.Interface.CommonExtension.Data;

namespace CALVAREN.ACT.Screen.Load
{
   /// <summary>
   /// dtlHeader of the load screen: the report variant to order and the uploaded file.
   /// </summary>
   internal class HeaderTable : TableDefinition
   {
      public static DataTable GetAsDataTable()
      {
         DataTable lParameters = new DataTable("dtlHeader");
         lParameters.Columns.Add("variant", typeof(int));
         lParameters.Columns.Add("fileUpload", typeof(string));
         return lParameters;
      }
   }
}
