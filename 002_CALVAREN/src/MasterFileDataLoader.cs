/*
 * Builds master-file objects from a DataSet by cloning a template master file once per row of its
 * table. Each clone's fields, related master files and flexi groups are filled from that row and
 * its child rows, which are reached through DataSet relations. Posting master files instead become
 * one parent holding a related master file for each row of the first related table.
 * LoadMasterFiles stores the template, data and result list in static fields that every helper
 * reads. The helpers therefore only work inside that call, and each call replaces the previous
 * state.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CALVAREN.Definition.Structures;
using CALVAREN.Common.Helpers;
internal static class MasterFileDataLoader
{
    /// <summary>
    /// Collects the result of the current LoadMasterFiles call; reset at its start.
    /// </summary>
    private static List<IMasterFile> masterFiles;
    private static IMasterFile template;
    private static DataSet dataSet = new DataSet();
    internal static IEnumerable<IMasterFile> LoadMasterFiles(IMasterFile masterFile,
        DataSet data)
    {
        masterFiles = new List<IMasterFile>();
        dataSet = data;
        template = masterFile;
        // Posting master files take a separate path that reads no rows from the template's own
        // table and maps no fields onto the parent.
        if (masterFile.MasterFileName.StartsWith("Posting"))
        {
            LoadPostingMasterFile();
        }
        else
        {
            foreach (DataRow row in dataSet.Tables[template.DataSetTableName].Rows)
            {
                var clone = (IMasterFile)template.ShallowClone();
                MapFields(template, row, clone);
                LoadRelatedMasterFiles(row, clone);
                LoadFlexiGroups(template, row, clone);
                masterFiles.Add(clone);
            }
        }
        return masterFiles;
    }
    private static void LoadPostingMasterFile()
    {
        // Only the first related template is used; First throws when the template has none.
        var relatedTemplate = template.RelatedMasterFiles.First();
        var parent = (IMasterFile)template.ShallowClone();
        foreach (DataRow row in dataSet.Tables[relatedTemplate.DataSetTableName].Rows)
        {
            IRelatedMasterFile related = (IRelatedMasterFile)relatedTemplate.ShallowClone();
            related.ParentMasterFile = parent;
            MapFields(relatedTemplate, row, related);
            parent.RelatedMasterFiles.Add(related);
        }
        masterFiles.Add(parent);
    }
    private static void LoadFlexiGroups(IMasterFile masterFile, DataRow row,
        IMasterFile clone)
    {
        foreach (var groupTemplate in masterFile.FlexiGroups)
        {
            // Child rows come through the DataSet relation named after the master table and the
            // group table, e.g. tables Project and Values give relation Project_Values.
            DataRow[] childRows =
                row.GetChildRows(masterFile.DataSetTableName + "_" + groupTemplate.TableName);

            for (var index = 0; index < childRows.Length; index++)
            {
                DataRow childRow = childRows[index];
                IFlexiGroup flexiGroup = groupTemplate.ShallowClone();
                flexiGroup.OwnerMasterFile = clone;
                MapFlexiFields(groupTemplate, childRow, flexiGroup);
                clone.FlexiGroups.Add(flexiGroup);
            }
        }
    }
    private static void LoadRelatedMasterFiles(DataRow row, IMasterFile clone)
    {
        foreach (var relatedTemplate in template.RelatedMasterFiles)
        {
            DataRow[] childRows = row.GetChildRows(template.DataSetTableName + "_" +
                    relatedTemplate.DataSetTableName);

                for (var index = 0; index < childRows.Length; index++)
                {
                    DataRow childRow = childRows[index];
                    var related = (IRelatedMasterFile)relatedTemplate.ShallowClone();
                    related.ParentMasterFile = clone;
                    MapFields(relatedTemplate, childRow, related);
                    // Relation rows also get a LineNo field taken from the child row's rel_index
                    // column, when the template defines LineNo.
                    if (related.MasterFileName.Contains("_Relation") &&
                        relatedTemplate.FieldExists("LineNo", false))
                        AddLineNoField(childRow, relatedTemplate,
                            related);
                    clone.RelatedMasterFiles.Add(related);
                }
        }
    }
    private static void AddLineNoField(DataRow childRow, IRelatedMasterFile relatedTemplate,
        IRelatedMasterFile related)
    {
        var lineNoField = relatedTemplate.Fields.First(field => field.FieldName == "LineNo")
            .ShallowClone();
        lineNoField.OwnerMasterFile = related;
        // int.Parse throws if rel_index is empty or is not a whole number.
        lineNoField.Value = int.Parse(childRow["rel_index"].ToString());
        related.Fields.Add(lineNoField);
    }
    private static void MapFlexiFields(IFlexiGroup groupTemplate, DataRow childRow, IFlexiGroup flexiGroup)
    {
        foreach (DataColumn column in
            dataSet.Tables[groupTemplate.TableName].Columns)
        {
            // Columns with no flexifield whose DatabaseName matches are skipped; if several match,
            // the first template wins.
            var fieldTemplate = groupTemplate.FlexiFields.FirstOrDefault(field => field.DatabaseName == column.ColumnName);
            if (fieldTemplate == null) continue;
            var flexiField = (IFlexiField)fieldTemplate.ShallowClone();
            flexiField.OwnerFlexiGroup = flexiGroup;
            flexiField.Value = childRow[column].ToString();
            flexiGroup.FlexiFields.Add(flexiField);
        }
    }
    private static void MapFields(IMasterFileBase source, DataRow row,
        IMasterFileBase target)
    {
        // Fields are added in the table's column order, one per column that has a template; a
        // DBNull cell becomes an empty string through ToString.
        foreach (DataColumn column in dataSet.Tables[source.DataSetTableName].Columns)
        {
            var fieldTemplate = source.Fields.FirstOrDefault(field => field.DatabaseName == column.ColumnName);
            if (fieldTemplate == null) continue;
            var field = (IField)fieldTemplate.ShallowClone();
            field.OwnerMasterFile = target;
            // RelAttr on a _Relation master file holds an attribute id in the data, so its value
            // is what AttributeHelper.GetAttributeById returns for that id.
            if (field.OwnerMasterFile.MasterFileName.Contains("_Relation") &&
                field.FieldName == "RelAttr")
                field.Value =
                    AttributeHelper.GetAttributeById(row[column].ToString());
            else
                field.Value = row[column].ToString();
            target.Fields.Add(field);
        }
    }
}
