/*
 * Builds the DataSet for one master file. It first prunes the master file's related master files
 * and flexigroups down to those the UI marked selected or the filters name. If the master file
 * name starts with "Posting", it then runs a single transactions query. Otherwise it sends one
 * main select plus one child select per remaining related file and flexigroup to the service. The
 * master file and filters are kept in static fields that the private helpers read, and the pruning
 * removes entries from the passed master file's own collections.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CALVAREN.Common.CommonStructures;
using CALVAREN.Common.Log;
using CALVAREN.Definition.Structures;
using CALVAREN.Definition.Structures.UI;
using CALVAREN.Service;
using CALVAREN.Service.Retrieve;

namespace CALVAREN.DataRetriever.Handlers
{
    internal static class DataSetHandler
    {
        /// <summary>
        /// Set at the start of each RetrieveDataSetFromAgresso call and read by the helpers, so it
        /// always holds the master file of the most recent call.
        /// </summary>
        private static IMasterFile _masterFile;
        private static Filter[] _filters;
        private static readonly CALVARENService CalvarenService = new CALVARENService();

        internal static DataSet RetrieveDataSetFromAgresso(IMasterFile masterFile, IUiMasterFile uiMasterFile,
            Filter[] filters)
        {
            _masterFile = masterFile;
            _filters = filters;

            // Pruning runs before the Posting branch, so RetrieveTransactions picks its related
            // file from the already reduced list.
            RemoveUnselectedRelatedMasterFiles(_filters, uiMasterFile);
            RemoveUnselectedFlexiGroups(_filters, uiMasterFile);

            if (masterFile.MasterFileName.StartsWith("Posting"))
                return RetrieveTransactions();

            var mainSelect = new MainSelect
            {
                Sql = QueryHandler.GetMasterFileQuery(_masterFile, _filters),
                TableName = _masterFile.TableName,
                DataSetTableName = _masterFile.DataSetTableName
            };

            var childHistoricalTableSelects = new List<ChildSelect>();
            // Parent and child key columns are paired by position, so the parent needs at least as
            // many key columns as each child or the indexing throws; e.g. parent [a, b] with child
            // [x] yields the single relation a to x.
            var parentKeyColumns = masterFile.KeyColumns.ToArray();

            // DocumentArchive stays in the model but never gets a child select.
            foreach (var relatedMasterFile in _masterFile.RelatedMasterFiles
                         .Where(rmf => rmf.MasterFileName != "DocumentArchive"))
            {
                var childKeyColumns = relatedMasterFile.KeyColumns.ToArray();
                var keyRelations = new List<ParentColumnRelation>();
                for (var i = 0; i < childKeyColumns.Length; i++)
                    keyRelations.Add(new ParentColumnRelation
                        { KeyColumn = parentKeyColumns[i], ChildColumn = childKeyColumns[i] });

                // For this one pairing, resource_id is joined in addition to the positional key
                // pairs.
                if (relatedMasterFile.TableName == "aprposrelvalue" &&
                    masterFile.MasterFileName == "PersonnelEmployment")
                    keyRelations.Add(new ParentColumnRelation { KeyColumn = "resource_id", ChildColumn = "resource_id" });

                var relatedQueries = QueryHandler.GetRelatedMasterFileQuery(_masterFile, relatedMasterFile, _filters);

                // SqlWithFilter is left null when the related query has no filters, leaving only
                // the unfiltered SQL for this child.
                childHistoricalTableSelects.Add(new ChildSelect
                {
                    SqlWithFilter = relatedQueries.HasFilters ? relatedQueries.QueryWithFilters : null,
                    SqlNoFilter = relatedQueries.QueryWithoutFilters,
                    KeyParentColumns = keyRelations,
                    TableName = relatedMasterFile.TableName,
                    DataSetTableName = relatedMasterFile.DataSetTableName
                });
            }

            foreach (var flexiGroup in _masterFile.FlexiGroups)
            {
                // Each flexigroup joins on dim_value: for Product the parent column is "article",
                // otherwise it is the master file's first key column.
                var columnRelations = new List<ParentColumnRelation>
                {
                    masterFile.MasterFileName == "Product"
                        ? new ParentColumnRelation { KeyColumn = "article", ChildColumn = "dim_value" }
                        : new ParentColumnRelation
                            { KeyColumn = masterFile.KeyColumns.First(), ChildColumn = "dim_value" }
                };

                var queries = QueryHandler.GetFlexiGroupQuery(_masterFile, flexiGroup, _filters);

                childHistoricalTableSelects.Add(new ChildSelect
                {
                    SqlWithFilter = queries.HasFilters ? queries.QueryWithFilters : null,
                    SqlNoFilter = queries.QueryWithoutFilters,
                    KeyParentColumns = columnRelations,
                    TableName = flexiGroup.TableName,
                    DataSetTableName = flexiGroup.TableName
                });
            }

            Logger.Instance.LogVerbose("Retrieving data from DB");
            DataSet dataSet = CalvarenService.RetrieveData(mainSelect, childHistoricalTableSelects);

            return dataSet;
        }

        private static DataSet RetrieveTransactions()
        {
            // Uses the first related master file left after pruning; First() throws if pruning
            // removed them all.
            var relatedMasterFile = _masterFile.RelatedMasterFiles.First();

            var sql = QueryHandler.GetTransactionsQuery(_masterFile, relatedMasterFile, _filters);

            var dataSet = CalvarenService.GetDataSet(sql);

            // The single result table is renamed to the related file's data-set table name, so later
            // code finds it under that name rather than the default.
            dataSet.Tables[0].TableName = relatedMasterFile.DataSetTableName;
            // The sequence_no column is dropped when present and left alone otherwise.
            if (dataSet.Tables[0].Columns.Contains("sequence_no"))
                dataSet.Tables[0].Columns.Remove("sequence_no");

            return dataSet;
        }

        private static void RemoveUnselectedRelatedMasterFiles(IEnumerable<Filter> filters, IUiMasterFile uiMasterFile)
        {
            // Holds master file names used by filters but not selected in the UI, so filtered
            // files are kept even when not selected.
            var fieldsInFilters = new List<string>();

            var relatedMasterFilesWithSelectedFields = uiMasterFile.RelatedMasterFiles
                .Where(ui => ui.IsSelected)
                .Select(ui => ui.MasterFileName)
                .ToList();

            if (filters != null)
                fieldsInFilters.AddRange(filters.Select(f => f.MasterFileName).Where(f =>
                    !relatedMasterFilesWithSelectedFields.Contains(f)));

            // A related file survives if it is selected or named by a filter; e.g. selected {A}, a
            // filter on B and related {A, B, C} removes only C. ToList snapshots the matches
            // before removal so the collection is not changed while it is being enumerated.
            _masterFile.RelatedMasterFiles
                .Where(rmf => !relatedMasterFilesWithSelectedFields.Contains(rmf.MasterFileName) &&
                              !fieldsInFilters.Contains(rmf.MasterFileName))
                .ToList()
                .ForEach(relatedFile => _masterFile.RelatedMasterFiles.Remove(relatedFile));
        }

        private static void RemoveUnselectedFlexiGroups(IEnumerable<Filter> filters, IUiMasterFile uiMasterFile)
        {
            // Check if user selected any flexigroup. If not, remove all related flexigroups from the model as no need to retrieve
            // them from DB.
            var flexisWithSelectedFields = uiMasterFile.FlexiGroups.Where(ui => ui.IsSelected)
                .Select(ui => ui.MasterFileName).ToList();

            // The flexigroups used as filters need to be retrieved, so ignore them when checking flexigroups to remove
            var flexisUsedAsFilters = new List<string>();
            if (filters != null)
                flexisUsedAsFilters.AddRange(filters.Select(f => f.MasterFileName).Where(f =>
                    !flexisWithSelectedFields.Contains(f)));

            // FlexiGroupName is matched against the MasterFileName values from the UI entries and
            // filters; ToList again snapshots the matches before removal.
            _masterFile
                .FlexiGroups.Where(ui => !flexisWithSelectedFields.Contains(ui.FlexiGroupName) &&
                                         !flexisUsedAsFilters.Contains(ui
                                             .FlexiGroupName))
                .ToList()
                .ForEach(flexiGroup => _masterFile.FlexiGroups.Remove(flexiGroup));
        }
    }
}
