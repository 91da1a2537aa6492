using System.Data;
using Agresso.Interface.CommonExtension.Data;

namespace CALVAREN.ACT.Screen.Generate
{
   /// <summary>
   /// header_table: the chosen master file and, for attribute master files, the attribute.
   /// </summary>
   internal class GenerateTableDefinitionA : TableDefinition
   {
      public static DataTable GetAsDataTable()
      {
         DataTable lParameters = new DataTable("header_table");
         lParameters.Columns.Add("masterfile", typeof(string));
         lParameters.Columns.Add("attribute", typeof(string));
         return lParameters;
      }
   }

   /// <summary>
   /// filter_table: one row per filter (master file, field, operator, value), each with its
   /// description, and the "1"/"0" readonly flag of operators that take no value.
   /// </summary>
   internal class AttributesTableDx : TableDefinition
   {
      public static DataTable GetAsDataTable()
      {
         DataTable lParameters = new DataTable("filter_table");
         lParameters.Columns.Add("masterfile", typeof(string));
         lParameters.Columns.Add("masterfile_descr", typeof(string));
         lParameters.Columns.Add("field", typeof(string));
         lParameters.Columns.Add("field_descr", typeof(string));
         lParameters.Columns.Add("operator", typeof(string));
         lParameters.Columns.Add("operator_descr", typeof(string));
         lParameters.Columns.Add("value", typeof(string));
         lParameters.Columns.Add("readonly", typeof(string));
         return lParameters;
      }
   }

   /// <summary>
   /// template_table: the fields template to upload.
   /// </summary>
   internal class GenerateTableDefinitionC : TableDefinition
   {
      public static DataTable GetAsDataTable()
      {
         DataTable lParameters = new DataTable("template_table");
         lParameters.Columns.Add("template_upload", typeof(string));
         return lParameters;
      }
   }

   /// <summary>
   /// options_table: the workbook options, "1" or "0".
   /// </summary>
   internal class OptionsTable : TableDefinition
   {
      public static DataTable GetAsDataTable()
      {
         DataTable lParameters = new DataTable("options_table");
         lParameters.Columns.Add("protected_workbook", typeof(string));
         lParameters.Columns.Add("accepted_values", typeof(string));
         return lParameters;
      }
   }
}
