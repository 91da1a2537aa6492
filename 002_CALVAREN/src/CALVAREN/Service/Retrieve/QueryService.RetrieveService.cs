/*
 * Builds a DataSet of one main table and its child tables, filtered on the database side through
 * temporary tables. The main query is first narrowed by each child that has a filter, joining on
 * that child's key pairs and keeping distinct parent rows. Every child query is then joined to the
 * narrowed parent set and read into its own table. That table is linked to the main table by a
 * DataRelation built from the same key pairs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Agresso.Driver.Database;
using Agresso.Foundation;
using CALVAREN.Common;
using CALVAREN.Service.Retrieve;

namespace CALVAREN.Service.Retrieve
{
	internal class RetrieveService
	{
		public DataSet RetrieveFilteredDataSet(MainSelect mainSelect, List<ChildSelect> childSelects)
		{
			using (DataSet dataSet = new DataSet())
			using (TempTableContext temporaryTables = new TempTableContext())
			{
				// The SQL may hold &lt; and &gt; escapes, which are turned back into comparison
				// operators before the query runs.
				string parentTempTable = temporaryTables.CreateTempTable(mainSelect.Sql.Replace("&lt;", "<").Replace("&gt;", ">"));

				// Only filtered children narrow the parent set: each one replaces parentTempTable
				// with the distinct parent rows that have at least one matching child row, so the
				// filters combine as an AND, e.g. 10 parents with 4 matching the first filter and
				// 2 of those matching the second leave 2.
				using (IEnumerator<ChildSelect> enumerator = childSelects.Where((ChildSelect select) => select.HasFilter).GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						ChildSelect childSelect = enumerator.Current;
						string childTempTable = temporaryTables.CreateTempTable(childSelect.SqlWithFilter.Replace("&lt;", "<").Replace("&gt;", ">"));
						StringBuilder stringBuilder = new StringBuilder();
						// Oracle uses CREATE TABLE AS SELECT and other providers use SELECT INTO,
						// both aimed at the ##TEMPTABLE## target handed to CreateTempTable.
						if (DatabaseContext.Current.Info.Provider == DatabaseProviderType.Oracle)
						{
							stringBuilder.Append("CREATE TABLE ##TEMPTABLE## AS SELECT DISTINCT m.* FROM " + parentTempTable + " m INNER JOIN " + childTempTable + " c ON ");
						}
						else
						{
							stringBuilder.Append("SELECT DISTINCT m.* INTO ##TEMPTABLE## FROM " + parentTempTable + " m INNER JOIN " + childTempTable + " c ON ");
						}
						// Key pairs are joined with AND in list order, e.g. two pairs give "m.A =
						// c.X AND m.B = c.Y ".
						for (int i = 0; i < childSelect.KeyParentColumns.Count; i++)
						{
							if (i > 0)
							{
								stringBuilder.Append("AND ");
							}
							stringBuilder.Append("m." + childSelect.KeyParentColumns[i].KeyColumn + " = c." + childSelect.KeyParentColumns[i].ChildColumn + " ");
						}
						parentTempTable = temporaryTables.CreateTempTable(stringBuilder.ToString());
					}
				}

				DataTable dataTable = dataSet.Tables.Add(mainSelect.DataSetTableName);
				DatabaseContext.Current.Read("SELECT * FROM " + parentTempTable, dataTable);
				foreach (ChildSelect child in childSelects)
				{
					// Unfiltered children use their plain SQL, but are still cut down to rows that
					// join to the remaining parents.
					string childSql = child.HasFilter ? child.SqlWithFilter.Replace("&lt;", "<").Replace("&gt;", ">") : child.SqlNoFilter.Replace("&lt;", "<").Replace("&gt;", ">");
					string childTempTable = temporaryTables.CreateTempTable(childSql);
					StringBuilder stringBuilder = new StringBuilder();
					if (DatabaseContext.Current.Info.Provider == DatabaseProviderType.Oracle)
					{
						stringBuilder.Append("CREATE TABLE ##TEMPTABLE## AS ");
						stringBuilder.Append("SELECT DISTINCT c.* FROM " + childTempTable + " c INNER JOIN " + parentTempTable + " m ON ");
					}
					else
					{
						stringBuilder.Append("SELECT DISTINCT c.* INTO ##TEMPTABLE## FROM " + childTempTable + " c INNER JOIN " + parentTempTable + " m ON ");
					}
					for (int i = 0; i < child.KeyParentColumns.Count; i++)
					{
						if (i > 0)
						{
							stringBuilder.Append("AND ");
						}
						stringBuilder.Append("m." + child.KeyParentColumns[i].KeyColumn + " = c." + child.KeyParentColumns[i].ChildColumn + " ");
					}
					string joinedTempTable = temporaryTables.CreateTempTable(stringBuilder.ToString());
					DataTable childDataTable = dataSet.Tables.Add(child.DataSetTableName);
					DatabaseContext.Current.Read("SELECT * FROM " + joinedTempTable, childDataTable);
					List<DataColumn> parentColumns = (from parentColumnRelation in child.KeyParentColumns
											 select dataSet.Tables[mainSelect.DataSetTableName].Columns[parentColumnRelation.KeyColumn]).ToList<DataColumn>();
					List<DataColumn> childColumns = (from parentColumnRelation in child.KeyParentColumns
											 select dataSet.Tables[child.DataSetTableName].Columns[parentColumnRelation.ChildColumn]).ToList<DataColumn>();
					// The relation pairs the key columns in the order of the key pairs, so both
					// arrays line up pair by pair.
					DataRelation dataRelation = new DataRelation(mainSelect.DataSetTableName + "_" + child.DataSetTableName, parentColumns.ToArray(), childColumns.ToArray());
					dataSet.Relations.Add(dataRelation);
				}

				// Unspecified mode keeps DateTime values from being shifted between local and UTC
				// time when the DataSet is serialized.
				foreach (DataTable table in dataSet.Tables)
				{
					foreach (DataColumn column in table.Columns)
					{
						if (column.DataType == typeof(DateTime))
						{
							column.DateTimeMode = DataSetDateTime.Unspecified;
						}
					}
				}
				return dataSet;
			}
		}
	}
}
