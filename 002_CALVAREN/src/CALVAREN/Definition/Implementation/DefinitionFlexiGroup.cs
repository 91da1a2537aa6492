/*
 * For a master file flagged as containing flexi groups, finds every flexi group in the shared
 * CalvarenContext whose connected attributes include the master file's attribute, and builds one
 * group definition for each. Each group's field list is built in a fixed order: first a key field
 * for the related id, then a line number key field for table-style groups only, then one
 * definition per configured field. The related id field copies its display name from the master
 * file's first related or main id field, so the master file's own fields must already be loaded
 * when this runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALVAREN.Common;
using CALVAREN.Common.Context;
using CALVAREN.Common.Context.Structure;
using CALVAREN.Definition.Structures;

namespace CALVAREN.Definition.Implementation
{
    /// <summary>
    /// Builds the flexi field group definitions of a master file from the flexi groups in
    /// CalvarenContext that are connected to its attribute.
    /// </summary>
    internal sealed class DefinitionFlexiGroup
    {
        #region Entry point

        internal static void FillFlexiGroupDefinitions(IMasterFile masterFile)
        {
            // When the flag is off, the master file's FlexiGroups list is left untouched, even if
            // some context group names its attribute.
            if (!masterFile.ContainFlexiGroups) return;

            var flexiFields = CalvarenContext.FlexiFields;
            // A group connected to several attributes is matched by each master file that uses one
            // of them, and each such master file gets its own definition objects.
            var flexiFieldContexts = flexiFields.Where(x => x.Value.ConnectedAttributes.Contains(masterFile.Attribute));
            foreach (var flexiFieldContext in flexiFieldContexts)
            {
                var ffgDefinition = Factory.CreateObject<IFlexiGroup>();
                ffgDefinition.FlexiGroupName = flexiFieldContext.Value.Name;
                ffgDefinition.TableName = flexiFieldContext.Value.TableName;

                // Always add id field:
                ffgDefinition.FlexiFields.Add(CreateFlexiFieldRelatedIdField(masterFile, ffgDefinition));
                
                // If it's tabel, add line number as id
                if (flexiFieldContext.Value.IsTable)
                {
                    // Both this field and the related id field are marked as key fields, so in a
                    // table group each related id can hold several rows that differ by line
                    // number.
                    ffgDefinition.FlexiFields.Add(CreateLineNumberField(ffgDefinition));
                }
                
                // Add normal fields
                CreateFlexiFields(ffgDefinition, flexiFieldContext);

                // The owner is set before the group is added, so every definition in FlexiGroups
                // already points back to its master file.
                ffgDefinition.OwnerMasterFile = masterFile;
                masterFile.FlexiGroups.Add(ffgDefinition);
            }
        }

        #endregion

        #region Private

        /// <summary>
        /// Configured fields are added in their context order after the key fields, so the key
        /// fields always come first in FlexiFields.
        /// </summary>
        private static void CreateFlexiFields(IFlexiGroup ffgDefinition, KeyValuePair<string, FlexiGroupContextStructure> flexiFieldGrp)
        {
            ffgDefinition.FlexiFields.AddRange(
                flexiFieldGrp.Value.Fields.Select(ff =>
                {
                    var definitionFf = Factory.CreateObject<IFlexiField>();

                    definitionFf.FieldName = ff.FieldName;
                    definitionFf.OwnerFlexiGroup = ffgDefinition;
                    definitionFf.DisplayName = ff.DisplayName;
                    definitionFf.FieldType = ff.GetNativeType();
                    definitionFf.DisplayAllDecimals = true;
                    // The configured boolean maps only to Always or Never; no other Mandatory
                    // value comes from configuration.
                    definitionFf.Mandatory = ff.Mandatory ? Mandatory.Always : Mandatory.Never;
                    definitionFf.Restriction = FieldRestrictionLoader.CreateRestrictionByType(ff);

                    return definitionFf;
                }));
        }

        private static IFlexiField CreateLineNumberField(IFlexiGroup ffgDefinition)
        {
            var lineNoFf = Factory.CreateObject<IFlexiField>();
            lineNoFf.FieldName = "@$$##LineNumber##$$@";
            lineNoFf.DisplayName = "Line number";
            lineNoFf.AcceptDefault = false;
            lineNoFf.KeyField = true;
            lineNoFf.Mandatory = Mandatory.Always;
            lineNoFf.OwnerFlexiGroup = ffgDefinition;
            lineNoFf.DatabaseName = "line_no";
            lineNoFf.FieldType = typeof(int);
            
            return lineNoFf;
        }

        private static IFlexiField CreateFlexiFieldRelatedIdField(IMasterFile masterFile, IFlexiGroup ffgDefinition)
        {
            var idFf = Factory.CreateObject<IFlexiField>();
            
            idFf.FieldName = "@$$##RelatedId##$$@";
            // First throws InvalidOperationException if no master file field passes
            // IsRelatedIdOrMainIdField, which is why the master file's fields must be set before
            // this call.
            idFf.DisplayName = masterFile.Fields.First(x => x.IsRelatedIdOrMainIdField()).DisplayName;
            idFf.AcceptDefault = false;
            idFf.KeyField = true;
            idFf.Mandatory = Mandatory.Always;
            idFf.OwnerFlexiGroup = ffgDefinition;
            idFf.DatabaseName = "dim_value";
            idFf.FieldType = typeof(string);

            return idFf;
        }
        #endregion
    }
}
