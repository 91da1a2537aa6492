/*
 * Builds a DataSet from one main query and a list of child queries, staging every query in temp
 * tables. Child queries that carry a filter first narrow the main rows to those with a matching
 * child. Each child is then cut down to rows joined to that final main set, loaded into its own
 * table and linked to the main table by a DataRelation. Finally, DateTime columns are switched to
 * Unspecified mode.
 */
using CALVAREN.Common.Log;
using CALVAREN.ErrorHandling;
using System.Data;
using System;
using CALVAREN.Service.Retrieve;
using System.Collections.Generic;
using Agresso.Foundation;
using System.Linq;
using CALVAREN.Common;
using System.Text;

sealed class XsdRetrieve
{
    public DataSet BuildDataSet(MainSelect mainSelect, List<ChildSelect> childrenSelect)
    {
        using (DataSet dsRetrieve = new DataSet())
        using (var tempTableContext = new TempTableContext())
        {
            // Escaped "&lt;" and "&gt" in the stored SQL are turned back into comparison signs
            // before the query runs.
            string mainTempTableName = tempTableContext.CreateTempTable(
                mainSelect.Sql.Replace("&lt;", "<").Replace("&gt;", ">").Replace("&gt", ">")
            );

            // Each filtered child replaces the main temp table with the distinct main rows that
            // have at least one matching child row, so two filtered children keep only main rows
            // that match both.
            foreach (var child in childrenSelect.Where(w => w.HasFilter))
            {
                string childTempTable = tempTableContext.CreateTempTable(
                    child.SqlWithFilter.Replace("&lt;", "<").Replace("&gt;", ">").Replace("&gt", ">")
                );

                StringBuilder query = new StringBuilder();
                // Oracle needs CREATE TABLE AS SELECT where other providers use SELECT INTO; both
                // forms write into the ##TEMPTABLE## token passed to CreateTempTable.
                if (DatabaseContext.Current.Info.Provider == Agresso.Driver.Database.DatabaseProviderType.Oracle)
                {
                    query.Append($"CREATE TABLE ##TEMPTABLE## AS SELECT DISTINCT m.* FROM {mainTempTableName} m INNER JOIN {childTempTable} c ON ");
                }
                else
                {
                    query.Append($"SELECT DISTINCT m.* INTO ##TEMPTABLE## FROM {mainTempTableName} m INNER JOIN {childTempTable} c ON ");
                }

                // Key pairs are joined with AND; for example, two pairs give "m.a = c.x AND m.b =
                // c.y ".
                for (int i = 0; i < child.KeyParentColumns.Count; i++)
                {
                    if (i > 0)
                        query.Append("AND ");
                    query.Append($"m.{child.KeyParentColumns[i].KeyColumn} = c.{child.KeyParentColumns[i].ChildColumn} ");
                }

                mainTempTableName = tempTableContext.CreateTempTable(query.ToString());
            }

            // The main table is read only after every filter has narrowed mainTempTableName.
            DataTable dt_Main = dsRetrieve.Tables.Add(mainSelect.DataSetTableName);
            DatabaseContext.Current.Read($"SELECT * FROM {mainTempTableName}", dt_Main);

            // Every child, filtered or not, is joined back to the final main set, so child tables
            // hold only rows whose parent row was loaded.
            foreach (var child in childrenSelect)
            {
                string childTempTableName = child.HasFilter ? child.SqlWithFilter.Replace("&lt;", "<").Replace("&gt;", ">").Replace("&gt", ">") : child.SqlNoFilter.Replace("&lt;", "<").Replace("&gt;", ">").Replace("&gt", ">");

                string tempTableName = tempTableContext.CreateTempTable(childTempTableName);

                StringBuilder query = new StringBuilder();
                if (DatabaseContext.Current.Info.Provider == Agresso.Driver.Database.DatabaseProviderType.Oracle)
                {
                    query.Append($"CREATE TABLE ##TEMPTABLE## AS ");
                    query.Append($"SELECT DISTINCT c.* FROM {tempTableName} c INNER JOIN {mainTempTableName} m ON ");
                }
                else
                {
                    query.Append($"SELECT DISTINCT c.* INTO ##TEMPTABLE## FROM {tempTableName} c INNER JOIN {mainTempTableName} m ON ");
                }

                for (int i = 0; i < child.KeyParentColumns.Count; i++)
                {
                    if (i > 0)
                        query.Append("AND ");

                    query.Append($"m.{child.KeyParentColumns[i].KeyColumn} = c.{child.KeyParentColumns[i].ChildColumn} ");
                }

                string subTempTable = tempTableContext.CreateTempTable(query.ToString());

                DataTable dt_Child = dsRetrieve.Tables.Add(child.DataSetTableName);
                DatabaseContext.Current.Read($"SELECT * FROM {subTempTable}", dt_Child);

                // Key columns are looked up by name in the loaded tables, and names absent from a
                // table are dropped.
                var parentColumns = child.KeyParentColumns.Select(keyParentCol => dsRetrieve.Tables[mainSelect.DataSetTableName].Columns.Cast<DataColumn>().FirstOrDefault(dataColumn => keyParentCol.KeyColumn == dataColumn.ColumnName)).Where(dataColumn => dataColumn != null).ToList();
                var childColumns = child.KeyParentColumns.Select(keyParentCol => dsRetrieve.Tables[child.DataSetTableName].Columns.Cast<DataColumn>().FirstOrDefault(dataColumn => keyParentCol.ChildColumn == dataColumn.ColumnName)).Where(dataColumn => dataColumn != null).ToList();

                // The relation is named from both table names, for example "Orders_Lines" for a
                // main table Orders and a child table Lines.
                var relation = new DataRelation($"{mainSelect.DataSetTableName}_{child.DataSetTableName}", parentColumns.ToArray(), childColumns.ToArray());
                dsRetrieve.Relations.Add(relation);
            }

            // Unspecified mode makes DateTime values serialize without a time zone offset.
            foreach (DataTable table in dsRetrieve.Tables)
                foreach (DataColumn column in table.Columns)
                    if (column.DataType == typeof(DateTime))
                        column.DateTimeMode = DataSetDateTime.Unspecified;

            return dsRetrieve;
        }
    }
}
