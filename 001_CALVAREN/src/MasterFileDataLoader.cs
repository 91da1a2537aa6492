using CALVAREN.Common.CommonStructures;
using CALVAREN.Common.Interface;
using CALVAREN.Common.Interface.Structures;
using CALVAREN.Common.Interface.Structures.UI;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

/// <summary>
/// Retrieves the records for the given table names and filters.
/// </summary>
internal static class MasterFileDataLoader
{
    /// <summary>
    /// Set by each BuildDataSet call and read by the helper methods, so concurrent calls would
    /// overwrite each other's master file and filters.
    /// </summary>
    private static IMasterFile currentMasterFile;
    private static Filter[] currentFilters;
    private static readonly IConnection connection = ServiceLocator.Resolve<IConnection>();

    /// <summary>
    /// Retrieves the records for the given table names and filters.
    /// </summary>
    /// <param name="masterFile">Master file structure.</param>
    /// <param name="structure">UI master file structure.</param>
    /// <param name="filter">Filter(s) to be used when retrieving records.</param>
    /// <returns>Returns a dataset of the retrieved records.</returns>
    internal static DataSet BuildDataSet(IMasterFile masterFile, IUiMasterFile structure, Filter[] filter)
    {
        // These fields must be assigned before the removal helpers run, because those helpers read
        // and change currentMasterFile.
        currentMasterFile = masterFile;
        currentFilters = filter;

        // Remove any flexi groups and related masterfiles that have not been selected.
        RemoveUnselectedRelatedMasterFiles(currentFilters, structure);
        // Removal happens before the import check and before any query is built, so unselected
        // related master files and flexi groups never reach a query.
        RemoveUnselectedFlexiGroups(currentFilters, structure);

        // Data Import
        if (masterFile.MasterFileName.StartsWith(ResourceStrings.Get(-994848544)))
        {
            // The import path reads only the first related master file, and reads it directly
            // through GetDataSet instead of through the main and child selects.
            return RetrieveImportData();
        }

        #region Main Table
        CALVAREN.Desktop.CALVARENServiceProxy.MainSelect mainSql = new CALVAREN.Desktop.CALVARENServiceProxy.MainSelect
        {
            Sql = QueryBuilder.BuildSelectQuery(currentMasterFile, currentFilters),
            TableName = currentMasterFile.TableName,
            DataSetTableName = currentMasterFile.DataSetTableName
        };
        #endregion

        #region Child Tables
        List<CALVAREN.Desktop.CALVARENServiceProxy.ChildSelect> childSelects = new List<CALVAREN.Desktop.CALVARENServiceProxy.ChildSelect>();

        #region Related Masterfiles
        // Related key columns are paired with these by position, so a related master file with
        // more key columns than the master file throws IndexOutOfRangeException.
        string[] keyColumns = masterFile.KeyColumns.ToArray();

        // For each select the key columns with the related key columns
        foreach (IRelatedMasterFile relatedTbl in currentMasterFile.RelatedMasterFiles.Where(v => v.MasterFileName != ResourceStrings.Get(-994845790)))
        {
            int i;
            string[] relatedKeyColumns = relatedTbl.KeyColumns.ToArray();

            // Create the key relations
            List<CALVAREN.Desktop.CALVARENServiceProxy.ParentColumnRelation> parentColumnRelations = new List<CALVAREN.Desktop.CALVARENServiceProxy.ParentColumnRelation>();
            // Only as many pairs as the related table has key columns are built, so extra master
            // key columns are ignored. For example, 3 master keys and 2 related keys give 2
            // relations.
            for (i = 0; i < relatedKeyColumns.Length; i++)
            {
                parentColumnRelations.Add(new CALVAREN.Desktop.CALVARENServiceProxy.ParentColumnRelation
                {
                    KeyColumn = keyColumns[i],
                    ChildColumn = relatedKeyColumns[i]
                });
            }

            // For this specific table pairing, add an extra key relation
            if (relatedTbl.TableName == ResourceStrings.Get(-994848526) && masterFile.MasterFileName == ResourceStrings.Get(-994890592))
            {
                // For this one table pairing, the same column name is matched on both sides as an
                // extra key.
                parentColumnRelations.Add(new CALVAREN.Desktop.CALVARENServiceProxy.ParentColumnRelation
                {
                    KeyColumn = ResourceStrings.Get(-994847040),
                    ChildColumn = ResourceStrings.Get(-994847040)
                });
            }

            FilterableSql relatedSql = QueryBuilder.BuildRelatedQueryPair(currentMasterFile, relatedTbl, currentFilters);
            // SqlWithFilter is left null when no filter applies to this related table, and
            // SqlNoFilter is always sent.
            childSelects.Add(new CALVAREN.Desktop.CALVARENServiceProxy.ChildSelect { SqlWithFilter = relatedSql.HasFilter() ? relatedSql.GetSqlWithFilter() : null, SqlNoFilter = relatedSql.GetSqlNoFilter(), KeyParentColumns = parentColumnRelations, TableName = relatedTbl.TableName, DataSetTableName = relatedTbl.DataSetTableName });
        }
        #endregion

        #region Flexi Groups
        foreach (IFlexiGroup group in currentMasterFile.FlexiGroups)
        {
            // Create the key relations
            List<CALVAREN.Desktop.CALVARENServiceProxy.ParentColumnRelation> parentColumnRelations;
            // For this master file the flexi group links through a fixed column instead of the
            // first key column.
            if (masterFile.MasterFileName == ResourceStrings.Get(-994890300))
            {
                parentColumnRelations = new List<CALVAREN.Desktop.CALVARENServiceProxy.ParentColumnRelation> { new CALVAREN.Desktop.CALVARENServiceProxy.ParentColumnRelation { KeyColumn = ResourceStrings.Get(-994848593), ChildColumn = ResourceStrings.Get(-994848609) } };
            }
            else
            {
                // Only the first key column links a flexi group, so composite keys are matched on
                // their leading column alone. First throws if the master file has no key columns.
                parentColumnRelations = new List<CALVAREN.Desktop.CALVARENServiceProxy.ParentColumnRelation> { new CALVAREN.Desktop.CALVARENServiceProxy.ParentColumnRelation { KeyColumn = masterFile.KeyColumns.First(), ChildColumn = ResourceStrings.Get(-994848609) } };
            }

            FilterableSql flexiGroupSql = QueryBuilder.BuildFlexiGroupQueryPair(currentMasterFile, group, currentFilters);
            // The group table name also serves as the data set table name, unlike related master
            // files, which have their own.
            childSelects.Add(new CALVAREN.Desktop.CALVARENServiceProxy.ChildSelect { SqlWithFilter = flexiGroupSql.HasFilter() ? flexiGroupSql.GetSqlWithFilter() : null, SqlNoFilter = flexiGroupSql.GetSqlNoFilter(), KeyParentColumns = parentColumnRelations, TableName = group.TableName, DataSetTableName = group.TableName });
        }
        #endregion
        #endregion

        DataSet ds = connection.RetrieveData(mainSql, childSelects);
        // Rules are reset only after data has been retrieved successfully, and the import path
        // returns before this reset.
        MasterFileRules.Reset();
        return ds;
    }

    /// <summary>
    /// Retrieves the records from the database.
    /// </summary>
    /// <returns>Returns a dataset of the retrieved records.</returns>
    private static DataSet RetrieveImportData()
    {
        // First throws InvalidOperationException when removal has left no related master file.
        IRelatedMasterFile relatedMf = currentMasterFile.RelatedMasterFiles.First();
        string sql = QueryBuilder.BuildRelatedQuery(currentMasterFile, relatedMf, currentFilters);
        DataSet ds = connection.GetDataSet(sql);
        // The first table is renamed so callers can find it under the related table's name.
        ds.Tables[0].TableName = relatedMf.TableName;
        DataTable dt = ds.Tables[0];

        // Remove the record ID column
        if (dt.Columns.Contains(ResourceStrings.Get(-994848607)))
        {
            // This column is dropped only when present, so import results without it pass through
            // unchanged.
            dt.Columns.Remove(ResourceStrings.Get(-994848607));
        }

        return ds;
    }

    /// <summary>
    /// Removes any masterfiles that have not been selected
    /// </summary>
    /// <param name="filter"></param>
    /// <param name="structure"></param>
    private static void RemoveUnselectedRelatedMasterFiles(IEnumerable<Filter> filter, IUiMasterFile structure)
    {
        // Don't remove masterfiles that have a filter
        List<string> masterfileNames = structure.RelatedMasterFiles.Where(d => d.IsSelected).Select(d => d.MasterFileName).ToList();
        if (filter != null)
        {
            // A master file named by any filter is kept even if it was not selected, so that its
            // filter can still be applied. Null filters keep only the selected ones.
            masterfileNames.AddRange(filter.Select(e => e.MasterFileName).Where(f => !masterfileNames.Contains(f)));
        }

        // Remove the master files
        currentMasterFile.RelatedMasterFiles.Where(i => !masterfileNames.Contains(i.MasterFileName)).ToList().ForEach(i => currentMasterFile.RelatedMasterFiles.Remove(i));
    }

    /// <summary>
    /// Removes any subrecords that have not been selected
    /// </summary>
    /// <param name="filter"></param>
    /// <param name="structure"></param>
    private static void RemoveUnselectedFlexiGroups(IEnumerable<Filter> filter, IUiMasterFile structure)
    {
        // Don't remove subrecords that have a filter
        List<string> flexiGroupNames = structure.FlexiGroups.Where(a => a.IsSelected).Select(b => b.MasterFileName).ToList();
        if (filter != null)
        {
            // Selected group names come from MasterFileName but are compared with FlexiGroupName
            // below, so both must use the same naming.
            flexiGroupNames.AddRange(filter.Select(c => c.MasterFileName).Where(d => !flexiGroupNames.Contains(d)));
        }

        // Remove the flexigroups
        currentMasterFile.FlexiGroups.Where(a => !flexiGroupNames.Contains(a.FlexiGroupName)).ToList().ForEach(d => currentMasterFile.FlexiGroups.Remove(d));
    }
}
