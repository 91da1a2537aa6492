/*
 * Turns a filtered request for master-file records into populated record objects. The definition
 * for the master file and attribute is resolved first. MasterFileDataLoader.BuildDataSet then
 * fetches a DataSet, and Load walks its main table, cloning the definition once per row. Related
 * records and flexi-groups are reached through DataSet relations named parent table, underscore,
 * child table. Each column that matches a template field by database name is copied into a cloned
 * field as text.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CALVAREN.Common.CommonStructures;
using CALVAREN.Common.Helpers;
using CALVAREN.Common.Interface;
using CALVAREN.Common.Interface.Structures;
using CALVAREN.Common.Interface.Structures.UI;

namespace CALVAREN.Definition.Implementation
{
    using IDefinition = CALVAREN.Common.Interface.IDefinition;

    /// <summary>
    /// Retrieves the records a filtered template is filled with: the data set MasterFileDataLoader
    /// asks the service for, turned into records of the definition (the server does the second
    /// half in its own MasterFileDataLoader.LoadMasterFiles). Without filters nothing is retrieved.
    /// </summary>
    internal sealed class MasterFileRetriever : IDataRetriever
    {
        /// <summary>
        /// The result is a finished list. With no filters, the definition service is not even
        /// resolved and no data set is built.
        /// </summary>
        public IEnumerable<IMasterFile> RetrieveData(IUiMasterFile uiMasterFile, Filter[] filters, string attribute)
        {
            if (filters == null || !filters.Any())
            {
                return new List<IMasterFile>();
            }

            // An explicit attribute wins over the one held by the UI master file. Passing null
            // falls back to uiMasterFile.Attribute, so both callers with and without an override
            // share this path.
            var definition = ServiceLocator.Resolve<IDefinition>().GetMasterFileDefinition(uiMasterFile.MasterFileName, attribute ?? uiMasterFile.Attribute);
            // The data set is disposed when this block ends. That is fine because Load copies
            // every cell into strings and returns a complete List, not a lazy sequence that would
            // read the rows later.
            using (var data = MasterFileDataLoader.BuildDataSet(definition, uiMasterFile, filters))
            {
                return Load(definition, data);
            }
        }

        private static List<IMasterFile> Load(IMasterFile template, DataSet data)
        {
            var records = new List<IMasterFile>();
            // Each row of the main table becomes one record. The table is found by the
            // definition's DataSetTableName, so the loader must build the data set with that same
            // table name.
            foreach (DataRow row in data.Tables[template.DataSetTableName].Rows)
            {
                var record = (IMasterFile)template.ShallowClone();
                MapFields(data, template, row, record);
                foreach (var relatedTemplate in template.RelatedMasterFiles)
                {
                    // The relation name is main table + "_" + related table: a main table X with a
                    // related table Y needs a relation named X_Y. GetChildRows throws
                    // ArgumentException when the data set has no relation of that name.
                    foreach (var childRow in row.GetChildRows(template.DataSetTableName + "_" + relatedTemplate.DataSetTableName))
                    {
                        var related = (IRelatedMasterFile)relatedTemplate.ShallowClone();
                        // The back-reference is set before the fields are mapped, so each related
                        // clone already knows its parent while MapFields fills it.
                        related.ParentMasterFile = record;
                        MapFields(data, relatedTemplate, childRow, related);
                        record.RelatedMasterFiles.Add(related);
                    }
                }

                foreach (var groupTemplate in template.FlexiGroups)
                {
                    foreach (var childRow in row.GetChildRows(template.DataSetTableName + "_" + groupTemplate.TableName))
                    {
                        var group = groupTemplate.ShallowClone();
                        group.OwnerMasterFile = record;
                        foreach (DataColumn column in data.Tables[groupTemplate.TableName].Columns)
                        {
                            // Only columns with a flexi field of the same DatabaseName are kept.
                            // If two fields share that name, the first one wins. Fields are added
                            // in the table's column order, not the template's order.
                            var fieldTemplate = groupTemplate.FlexiFields.FirstOrDefault(f => f.DatabaseName == column.ColumnName);
                            if (fieldTemplate != null)
                            {
                                var field = (IFlexiField)fieldTemplate.ShallowClone();
                                field.OwnerFlexiGroup = group;
                                // A DBNull cell turns into an empty string through ToString, so
                                // null and empty values cannot be told apart afterwards.
                                field.Value = childRow[column].ToString();
                                group.FlexiFields.Add(field);
                            }
                        }

                        record.FlexiGroups.Add(group);
                    }
                }

                records.Add(record);
            }

            return records;
        }

        /// <summary>
        /// Serves both main and related records. The columns come from the source template's table,
        /// and each match is cloned into the target with its owner set to the target.
        /// </summary>
        private static void MapFields(DataSet data, IMasterFileBase source, DataRow row, IMasterFileBase target)
        {
            foreach (DataColumn column in data.Tables[source.DataSetTableName].Columns)
            {
                var fieldTemplate = source.Fields.FirstOrDefault(f => f.DatabaseName == column.ColumnName);
                if (fieldTemplate != null)
                {
                    var field = fieldTemplate.ShallowClone();
                    field.OwnerMasterFile = target;
                    // As with flexi fields, every value, whatever its column type, is stored as
                    // the string ToString gives.
                    field.Value = row[column].ToString();
                    target.Fields.Add(field);
                }
            }
        }
    }
}
