/*
 * Builds the database retrieval for one master file and returns the result as a DataSet.
 * RetrieveDataSet stores the master file and filters in static fields that the private helpers
 * read, so it must set them before calling those helpers. It then removes, in place, the related
 * master files and flexi groups that are neither selected in the UI nor named by a filter. Master
 * files whose name starts with "Posting" run a single related query. Any other master file sends a
 * main select plus one child select per remaining related file and flexi group to the service.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CALVAREN.Common.CommonStructures;
using CALVAREN.Common.Log;
using CALVAREN.DataRetriever.Handlers;
using CALVAREN.Definition.Structures;
using CALVAREN.Definition.Structures.UI;
using CALVAREN.Service;
using CALVAREN.Service.Retrieve;

internal static class MasterFileDataRetriever
{
  private static IMasterFile currentMasterFile;

  private static Filter[] currentFilters;

  private static readonly CALVARENService service = new CALVARENService();

  internal static DataSet RetrieveDataSet(IMasterFile masterFile, IUiMasterFile uiMasterFile, Filter[] filters)
  {
    currentMasterFile = masterFile;
    currentFilters = filters;
    // Pruning runs before any query is built, so excluded related files and flexi groups are never
    // queried.
    RemoveUnusedRelatedMasterFiles(currentFilters, uiMasterFile);
    RemoveUnusedFlexiGroups(currentFilters, uiMasterFile);

    if (masterFile.MasterFileName.StartsWith("Posting"))
    {
      // Runs after pruning, so the posting path only sees the related files that survived it.
      return RetrievePostingDataSet();
    }

    MainSelect mainSelect = new MainSelect
    {
      Sql = RetrieveQueryBuilder.BuildSelectQuery(currentMasterFile, currentFilters),
      TableName = currentMasterFile.TableName,
      DataSetTableName = currentMasterFile.DataSetTableName
    };
    List<ChildSelect> childSelects = new List<ChildSelect>();
    string[] parentKeyColumns = masterFile.KeyColumns.ToArray();

    // DocumentArchive related files stay on the master file but never get a child select.
    foreach (IRelatedMasterFile related in currentMasterFile.RelatedMasterFiles.Where(r => r.MasterFileName != "DocumentArchive"))
    {
      string[] childKeyColumns = related.KeyColumns.ToArray();
      List<ParentColumnRelation> relations = new List<ParentColumnRelation>();
      // Keys are paired by position: parent keys [a, b] and child keys [x, y] give a=x and b=y.
      // The loop runs over the child count, so the parent needs at least that many key columns or
      // indexing throws.
      for (int i = 0; i < childKeyColumns.Length; i++)
      {
        relations.Add(new ParentColumnRelation { KeyColumn = parentKeyColumns[i], ChildColumn = childKeyColumns[i] });
      }
      // An employment master file joined to aprposrelvalue also matches on resource_id, added
      // after the positional key pairs.
      if (related.TableName == "aprposrelvalue" && masterFile.MasterFileName == "PersonnelEmployment")
      {
        relations.Add(new ParentColumnRelation { KeyColumn = "resource_id", ChildColumn = "resource_id" });
      }
      RetrieveQuery query = RetrieveQueryBuilder.BuildRelatedRetrieveQuery(currentMasterFile, related, currentFilters);
      childSelects.Add(new ChildSelect
      {
        SqlWithFilter = query.HasFilters ? query.QueryWithFilters : null,
        SqlNoFilter = query.QueryWithoutFilters,
        KeyParentColumns = relations,
        TableName = related.TableName,
        DataSetTableName = related.DataSetTableName
      });
    }

    foreach (IFlexiGroup flexiGroup in currentMasterFile.FlexiGroups)
    {
      List<ParentColumnRelation> relations = new List<ParentColumnRelation>();
      // Flexi group rows join their dim_value to the parent's article column for Product, and to
      // the first key column otherwise.
      if (masterFile.MasterFileName == "Product")
      {
        relations.Add(new ParentColumnRelation { KeyColumn = "article", ChildColumn = "dim_value" });
      }
      else
      {
        relations.Add(new ParentColumnRelation { KeyColumn = masterFile.KeyColumns.First(), ChildColumn = "dim_value" });
      }
      RetrieveQuery query = RetrieveQueryBuilder.BuildFlexiGroupRetrieveQuery(currentMasterFile, flexiGroup, currentFilters);
      childSelects.Add(new ChildSelect
      {
        SqlWithFilter = query.HasFilters ? query.QueryWithFilters : null,
        SqlNoFilter = query.QueryWithoutFilters,
        KeyParentColumns = relations,
        TableName = flexiGroup.TableName,
        DataSetTableName = flexiGroup.TableName
      });
    }

    Logger.Instance.LogVerbose("Retrieving data from DB");
    return service.RetrieveData(mainSelect, childSelects);
  }

  private static DataSet RetrievePostingDataSet()
  {
    // First() throws if pruning left no related master file.
    IRelatedMasterFile related = currentMasterFile.RelatedMasterFiles.First();
    string sql = RetrieveQueryBuilder.BuildRelatedSelectQuery(currentMasterFile, related, currentFilters);
    DataSet dataSet = service.GetDataSet(sql);
    dataSet.Tables[0].TableName = related.DataSetTableName;
    // The sequence_no column is dropped only when the result contains it.
    if (dataSet.Tables[0].Columns.Contains("sequence_no"))
    {
      dataSet.Tables[0].Columns.Remove("sequence_no");
    }
    return dataSet;
  }

  private static void RemoveUnusedRelatedMasterFiles(IEnumerable<Filter> filters, IUiMasterFile uiMasterFile)
  {
    List<string> names = uiMasterFile.RelatedMasterFiles
      .Where(r => r.IsSelected)
      .Select(r => r.MasterFileName)
      .ToList();
    if (filters != null)
    {
      // Adding filter names keeps any filtered related file even when it is not selected in the
      // UI.
      names.AddRange(filters.Select(f => f.MasterFileName).Where(name => !names.Contains(name)));
    }
    // ToList copies the matches first, so removing them does not change the collection while it is
    // being enumerated.
    currentMasterFile.RelatedMasterFiles
      .Where(r => !names.Contains(r.MasterFileName))
      .ToList()
      .ForEach(r => currentMasterFile.RelatedMasterFiles.Remove(r));
  }

  private static void RemoveUnusedFlexiGroups(IEnumerable<Filter> filters, IUiMasterFile uiMasterFile)
  {
    List<string> names = uiMasterFile.FlexiGroups
      .Where(g => g.IsSelected)
      .Select(g => g.MasterFileName)
      .ToList();
    if (filters != null)
    {
      names.AddRange(filters.Select(f => f.MasterFileName).Where(name => !names.Contains(name)));
    }
    currentMasterFile.FlexiGroups
      .Where(g => !names.Contains(g.FlexiGroupName))
      .ToList()
      .ForEach(g => currentMasterFile.FlexiGroups.Remove(g));
  }
}
