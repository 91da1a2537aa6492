/*
 * Builds UI flexi-group descriptions for a master file from the flexi groups in AttributeRegistry
 * whose connected attributes include the master file's Attribute. Each group gets a synthetic ID
 * field labelled after the master file's main id field. A table group also gets a Line field. The
 * group's registered fields are then converted and appended in Order. Groups are collected in a
 * static list that is cleared at the start of each load and then copied into the master file's
 * FlexiGroups.
 */
using CALVAREN.Common.Structures;
using System;
using System.Collections.Generic;
using System.Linq;
using CALVAREN.Common.Interface.Structures;
using CALVAREN.Common.Interface.Structures.UI;

namespace CALVAREN.Definition.Implementation
{
    sealed internal class UiDefinitionFlexiGroup
    {
        /// <summary>
        /// This static scratch list is shared by every call and only holds the groups from the most
        /// recent load that got past the ContainFlexiGroups check.
        /// </summary>
        private static readonly List<IUiFlexiGroup> FlexiGroups = new List<IUiFlexiGroup>();

        internal static void LoadFlexiGroups(IUiMasterFile uiMasterFile, IMasterFile masterFile)
        {
            // Clearing happens before the early return, so a master file without flexi groups ends
            // with none, and repeated loads do not duplicate groups.
            uiMasterFile.FlexiGroups.Clear();

            if (!masterFile.ContainFlexiGroups)
            {
                return;
            }

            FlexiGroups.Clear();

            // For example, a group whose ConnectedAttributes are {A, B} is added for master files
            // whose Attribute is A or B.
            foreach (var item in AttributeRegistry.GetFlexiGroups().Where(x => x.Value.ConnectedAttributes.Contains(uiMasterFile.Attribute)))
            {
                var ffgDefinition = ServiceLocator.Create<IUiFlexiGroup>();

                ffgDefinition.FlexiGroupName = item.Value.Name;
                ffgDefinition.DisplayName = item.Value.Description;
                ffgDefinition.AllowRetrieve = true;
                ffgDefinition.IsTable = item.Value.IsTable;
                ffgDefinition.OwnerMasterFile = uiMasterFile;

                //Default Field RecordID Or LineNumber
                var ffDefaultFieldDefinition = ServiceLocator.Create<IUiFlexiField>();
                // First throws InvalidOperationException if the master file has no field flagged
                // RelatedIdOrMainIdField. For example, an id field shown as "Account Number" gives
                // the description "Input the account number to drill down to the FFG record."
                ffDefaultFieldDefinition.DisplayName = uiMasterFile.Fields.First(x => x.RelatedIdOrMainIdField).DisplayName;
                ffDefaultFieldDefinition.FieldName = FlexiField.ID;
                ffDefaultFieldDefinition.Mandatory = MandatoryMode.Always;
                ffDefaultFieldDefinition.AcceptDefault = false;
                ffDefaultFieldDefinition.Description = "Input the " + uiMasterFile.Fields.First(x => x.RelatedIdOrMainIdField).DisplayName.ToLower() + " to drill down to the FFG record.";
                ffDefaultFieldDefinition.OwnerFlexiGroup = ffgDefinition;
                ffDefaultFieldDefinition.RelatedIdOrMainIdField = true;
                // The ID field takes Order 1 and the Line field takes Int32.MaxValue. Both are
                // added before the registered fields and are not sorted together with them.
                ffDefaultFieldDefinition.Order = 1;
                ffDefaultFieldDefinition.ShowInDataRetrieve = false;
                ffDefaultFieldDefinition.Type = "Numeric";
                ffgDefinition.FlexiFields.Add(ffDefaultFieldDefinition);

                //Default Table Line Number
                if (ffgDefinition.IsTable)
                {
                    var ffLineDefinition = ServiceLocator.Create<IUiFlexiField>();
                    ffLineDefinition.DisplayName = "Line Number";
                    ffLineDefinition.FieldName = FlexiField.Line;
                    ffLineDefinition.Mandatory = MandatoryMode.Always;
                    ffLineDefinition.AcceptDefault = false;
                    ffLineDefinition.Description = GetLineNumberDescriptionText();
                    ffLineDefinition.OwnerFlexiGroup = ffgDefinition;
                    ffLineDefinition.Length = 3;
                    ffLineDefinition.Order = Int32.MaxValue;
                    ffLineDefinition.ShowInDataRetrieve = false;
                    ffLineDefinition.Type = "Number";
                    ffgDefinition.FlexiFields.Add(ffLineDefinition);
                }

                // Only the registered fields are sorted by Order. They are appended after the
                // synthetic ID and Line fields, so the whole list is never re-sorted.
                ffgDefinition.FlexiFields.AddRange(item.Value.Fields.Select(ff => {
                    var ffDefinition = ServiceLocator.Create<IUiFlexiField>();

                    ffDefinition.DisplayName = ff.DisplayName;
                    ffDefinition.FieldName = ff.FieldName;
                    ffDefinition.OwnerFlexiGroup = ffgDefinition;
                    // The boolean Mandatory maps only to Always or Never.
                    ffDefinition.Mandatory = (ff.Mandatory ? MandatoryMode.Always : MandatoryMode.Never);
                    ffDefinition.Order = ff.Order;
                    ffDefinition.Length = ff.Length;
                    // The type label is the native type's name with "Native" removed, so a name
                    // like NativeDate becomes "Date".
                    ffDefinition.Type = ff.GetNativeType().ToString().Replace("Native", string.Empty);
                    // For example, Type "Date" with Length 8 gives "Only accepts 'Date' with a
                    // maximum Length of '8'."
                    ffDefinition.Description = string.Format("Only accepts '{0}' with a maximum Length of '{1}'.", ffDefinition.Type, ff.Length);
                    ffDefinition.ShowInDataRetrieve = true;

                    return ffDefinition;
                }).OrderBy(x => x.Order));

                FlexiGroups.Add(ffgDefinition);
            }

            // Copies references from the shared list, so the master file holds the same group
            // objects that the list held.
            uiMasterFile.FlexiGroups.AddRange(FlexiGroups);
        }

        /// <summary>
        /// Help text for the table Line field; its lines are joined with Environment.NewLine.
        /// </summary>
        private static string GetLineNumberDescriptionText()
        {
            return "A unique identifier that distinguishes multiple rows of data for the same FFG record / row." + Environment.NewLine
            + "Your start value can be any number you want but your FFG should contain unique sequential numbers going forwards - Starting at 1." + Environment.NewLine
            + "Consider a user maintenance grid as an example.Each line in the window represents a different unique user with information pertinent to that user, like the user name.If we replaced the user name with generic flexi columns in a FFG for USER then in the FFG we need" + Environment.NewLine 
            + "number lines to differentiate the data from one row to the next.Each new expansion in the grid will have a working line number." + Environment.NewLine
            + "While you might be tempted to use the row number it is prudent to use a unique number value so that deletion can be handled elegantly.If you established 20 lines for the purpose of data capture with a FFG without line numbers then you have no means to uniquely " + Environment.NewLine
            + "identify the data they enter without line numbers." + Environment.NewLine
            + "IMPORTANT NOTE: FFG lines assigned a line number must also be defined in T83 - Flexible File Table Definition.";
        }
    }
}
