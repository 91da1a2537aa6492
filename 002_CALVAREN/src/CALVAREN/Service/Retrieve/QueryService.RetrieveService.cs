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
				// The parent query becomes the first temporary table. Each filtered child below
				// replaces it with a narrower one.
				string text = temporaryTables.CreateTempTable(mainSelect.Sql.Replace("&lt;", "<").Replace("&gt;", ">"));
				List<ChildSelect> list = childSelects;
				
				// Only filtered children narrow the parents. A parent survives only if it has
				// matching rows in every filtered child, so each filter acts as an AND.
				using (IEnumerator<ChildSelect> enumerator = list.Where((ChildSelect select) => select.HasFilter).GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						ChildSelect childSelect = enumerator.Current;
						string text2 = temporaryTables.CreateTempTable(childSelect.SqlWithFilter.Replace("&lt;", "<").Replace("&gt;", ">"));
						StringBuilder stringBuilder = new StringBuilder();
						// Oracle needs CREATE TABLE AS; other providers use SELECT INTO to build
						// the table from the query.
						if (DatabaseContext.Current.Info.Provider == DatabaseProviderType.Oracle)
						{
							// DISTINCT keeps a parent once even when several child rows match it.
							stringBuilder.Append("CREATE TABLE ##TEMPTABLE## AS SELECT DISTINCT m.* FROM " + text + " m INNER JOIN " + text2 + " c ON ");
						}
						else
						{
							stringBuilder.Append("SELECT DISTINCT m.* INTO ##TEMPTABLE## FROM " + text + " m INNER JOIN " + text2 + " c ON ");
						}
						for (int i = 0; i < childSelect.KeyParentColumns.Count; i++)
						{
							// With several key pairs, each ON condition after the first is joined
							// with AND.
							if (i > 0)
							{
								stringBuilder.Append("AND ");
							}
							stringBuilder.Append("m." + childSelect.KeyParentColumns[i].KeyColumn + " = c." + childSelect.KeyParentColumns[i].ChildColumn + " ");
						}
						// The narrowed parents become the input for the next filtered child and
						// for the final read.
						text = temporaryTables.CreateTempTable(stringBuilder.ToString());
					}
				}

				DataTable dataTable = dataSet.Tables.Add(mainSelect.DataSetTableName);
				DatabaseContext.Current.Read("SELECT * FROM " + text, dataTable);
				// Every child, filtered or not, is cut down to rows whose parent survived.
				// DataRelation then finds a parent for each child row.
				foreach (ChildSelect child in childSelects)
				{
					string text3 = child.HasFilter ? child.SqlWithFilter.Replace("&lt;", "<").Replace("&gt;", ">") : child.SqlNoFilter.Replace("&lt;", "<").Replace("&gt;", ">");
					string text4 = temporaryTables.CreateTempTable(text3);
					StringBuilder stringBuilder2 = new StringBuilder();
					if (DatabaseContext.Current.Info.Provider == DatabaseProviderType.Oracle)
					{
						stringBuilder2.Append("CREATE TABLE ##TEMPTABLE## AS ");
						stringBuilder2.Append("SELECT DISTINCT c.* FROM " + text4 + " c INNER JOIN " + text + " m ON ");
					}
					else
					{
						stringBuilder2.Append("SELECT DISTINCT c.* INTO ##TEMPTABLE## FROM " + text4 + " c INNER JOIN " + text + " m ON ");
					}
					for (int i = 0; i < child.KeyParentColumns.Count; i++)
					{
						if (i > 0)
						{
							stringBuilder2.Append("AND ");
						}
						stringBuilder2.Append("m." + child.KeyParentColumns[i].KeyColumn + " = c." + child.KeyParentColumns[i].ChildColumn + " ");
					}
					string text5 = temporaryTables.CreateTempTable(stringBuilder2.ToString());
					DataTable dataTable2 = dataSet.Tables.Add(child.DataSetTableName);
					DatabaseContext.Current.Read("SELECT * FROM " + text5, dataTable2);
					List<DataColumn> list2 = (from parentColumnRelation in child.KeyParentColumns
											 select dataSet.Tables[mainSelect.DataSetTableName].Columns[parentColumnRelation.KeyColumn]).ToList<DataColumn>();
					List<DataColumn> list3 = (from parentColumnRelation in child.KeyParentColumns
											 select dataSet.Tables[child.DataSetTableName].Columns[parentColumnRelation.ChildColumn]).ToList<DataColumn>();
					// The relation pairs the key columns in the order of the key pairs, so both
					// arrays line up pair by pair.
					DataRelation dataRelation = new DataRelation(mainSelect.DataSetTableName + "_" + child.DataSetTableName, list2.ToArray(), list3.ToArray());
					dataSet.Relations.Add(dataRelation);
				}

				foreach (DataTable dataTable3 in dataSet.Tables)
				{
					foreach (DataColumn dataColumn2 in dataTable3.Columns)
					{
						if (dataColumn2.DataType == typeof(DateTime))
						{
							// Unspecified keeps date values from being shifted by time zone when
							// the DataSet is serialized.
							dataColumn2.DateTimeMode = DataSetDateTime.Unspecified;
						}
					}
				}
				return dataSet;
			}
		}
	}
}
