/*
 * Rebuilds server master files from desktop records: one Crypter backs a text function that
 * decrypts or passes strings through, and every name, id and value is sent through it before use,
 * so lookups compare plain names. Each record is matched by name, and by attribute for dynamic
 * types, to a definition. A shallow clone of that definition receives the sent fields, and the
 * related master files, flexi groups and flexi fields that the definition knows. Unknown related
 * files, groups and flexi fields are skipped, while unknown top-level fields are rebuilt from the
 * metadata sent with them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CALVAREN.Common;
using CALVAREN.Common.Context;
using CALVAREN.Common.Helpers;
using CALVAREN.Common.License;
using CALVAREN.Definition;
using CALVAREN.Definition.Structures;
using CALVAREN.Desktop.CALVARENServiceProxy;
using CALVAREN.Internal.Implementation;

namespace CALVAREN.Service.Web
{
    /// <summary>
    /// Turns the records the desktop sends (WebServiceParser's output) back into the server's master
    /// files: each from its definition, its fields typed from the text the desktop wrote (invariant
    /// culture, dates as OLE automation numbers), decrypted first when the call says they are encrypted.
    /// The desktop has validated the records, so the values are set without the readers' checks.
    /// </summary>
    internal static class WebServiceMasterFileReader
    {
        public static List<IMasterFile> Read(IEnumerable<WebServiceMasterFile> records, bool encrypted)
        {
            using (var crypter = new Crypter())
            {
                // Built once per call and shared by every record, so one Crypter serves the whole
                // batch; when encrypted is false it returns each string unchanged.
                Func<string, string> text = value => encrypted ? crypter.Decrypt(value) : value;
                // ToList runs every decryption while the Crypter is still open; a deferred Select
                // would run after the using block had disposed it.
                return records.Select(r => Read(r, text)).ToList();
            }
        }

        private static IMasterFile Read(WebServiceMasterFile record, Func<string, string> text)
        {
            var name = text(record.Name);
            // Decrypted even for non-dynamic types, where it is not used.
            var attributeId = text(record.AttributeId);
            // Attribute and Asset take their attribute's definition, named by the attribute id sent.
            var attribute = CommonHelper.IsDynamicAttributeMasterFile(name)
                ? CalvarenContext.AttributeDefinitions.Values.FirstOrDefault(a => a.AttributeId == attributeId)?.Attribute
                : null;
            // The attribute is null unless the name is a dynamic attribute type, or when no
            // attribute definition has the sent id.
            var definition = Factory.CreateObject<IDefinition>().GetMasterFileDefinition(name, attribute);
            if (definition == null)
            {
                // An unknown name goes on by itself to the service's "Invalid MasterFile".
                var unknown = Factory.CreateObject<IMasterFile>();
                unknown.MasterFileName = name;
                return unknown;
            }

            var masterFile = (IMasterFile)definition.ShallowClone();
            // Any sent operation other than Update becomes Insert.
            masterFile.Operation = record.Operation == Desktop.CALVARENServiceProxy.Operation.Update ? Common.Operation.Update : Common.Operation.Insert;
            // Fields keep the order they were sent in, and each is owned by the new master file.
            masterFile.Fields.AddRange(record.Fields.Select(f => ReadField(f, definition.Fields, masterFile, text)));

            foreach (var related in record.RelatedMasterFile)
            {
                // The name is decrypted before mapping, so the "ADD"/"INS"/"REL" comparisons see
                // plain text.
                var relatedName = ServerRelatedName(text(related.Name), name);
                var relatedDefinition = definition.RelatedMasterFiles.FirstOrDefault(r => r.MasterFileName == relatedName);
                // A related file that the definition does not declare is dropped without error.
                if (relatedDefinition == null)
                {
                    continue;
                }

                var relatedMasterFile = (IRelatedMasterFile)relatedDefinition.ShallowClone();
                // The parent link is set before the fields are read, so each field's owner is
                // already attached to this master file.
                relatedMasterFile.ParentMasterFile = masterFile;
                relatedMasterFile.Fields.AddRange(related.Fields.Select(f => ReadField(f, relatedDefinition.Fields, relatedMasterFile, text)));
                masterFile.RelatedMasterFiles.Add(relatedMasterFile);
            }

            foreach (var group in record.FlexiGroups)
            {
                var groupName = text(group.GroupName);
                var groupDefinition = definition.FlexiGroups.FirstOrDefault(g => g.FlexiGroupName == groupName);
                // As with related files, groups and fields missing from the definition are
                // skipped.
                if (groupDefinition == null)
                {
                    continue;
                }

                var flexiGroup = groupDefinition.ShallowClone();
                flexiGroup.OwnerMasterFile = masterFile;
                foreach (var f in group.FlexiFields)
                {
                    var fieldName = text(f.FieldName);
                    var fieldDefinition = groupDefinition.FlexiFields.FirstOrDefault(x => x.FieldName == fieldName);
                    if (fieldDefinition == null)
                    {
                        continue;
                    }

                    var flexiField = (IFlexiField)fieldDefinition.ShallowClone();
                    flexiField.OwnerFlexiGroup = flexiGroup;
                    // Flexi fields skip ReadField, so ForceEmpty does not apply to them and an
                    // empty value becomes null.
                    flexiField.Value = ReadValue(text(f.ValueStr), flexiField.FieldType);
                    flexiGroup.FlexiFields.Add(flexiField);
                }

                masterFile.FlexiGroups.Add(flexiGroup);
            }

            return masterFile;
        }

        /// <summary>The desktop's names of the shared related files (ADD, NAMEREL, INS) as the server's definition names them (DefinitionRelation).</summary>
        private static string ServerRelatedName(string relatedName, string masterFileName)
        {
            // For example, with master file "Item", "ADD" gives "Address", "ItemREL" gives
            // "Item_Relation", and any other name passes through unchanged.
            return relatedName == "ADD" ? "Address"
                : relatedName == "INS" ? "DocumentArchive"
                : relatedName == masterFileName + "REL" ? masterFileName + "_Relation"
                : relatedName;
        }

        private static IField ReadField(WebServiceField sent, IEnumerable<IField> definitions, IMasterFileBase owner, Func<string, string> text)
        {
            var fieldName = text(sent.FieldName);
            // The first definition with a matching name wins, and the match is case-sensitive.
            var definition = definitions.FirstOrDefault(d => d.FieldName == fieldName);
            var field = definition != null
                ? definition.ShallowClone()
                : new Field
                {
                    FieldName = fieldName,
                    DatabaseName = text(sent.ColumnName),
                    DisplayName = text(sent.DisplayName),
                    KeyField = sent.KeyField,
                    AutoNumberingKeyField = sent.AutonumberingKeyField,
                    FieldType = Type.GetType(text(sent.TypeStr)) ?? typeof(string)
                };
            // Set for both cloned and newly built fields, so every returned field points at its
            // master file or related master file.
            field.OwnerMasterFile = owner;
            var value = text(sent.ValueStr);
            // ForceEmpty only takes effect on FieldBase instances; any other field type ignores it
            // and reads the sent value.
            if (sent.ForceEmpty && field is Internal.Implementation.Base.FieldBase fieldBase)
            {
                fieldBase.ForceEmpty = true;
                // An empty string rather than null, unlike ReadValue's result for empty text.
                field.Value = string.Empty;
            }
            else
            {
                field.Value = ReadValue(value, field.FieldType);
            }

            return field;
        }

        /// <summary>Empty text is no value; dates come as OLE automation numbers.</summary>
        private static object ReadValue(string value, Type type)
        {
            // Checked before any parsing, so an empty date or number gives null rather than an
            // exception.
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }

            if (type == typeof(DateTime))
            {
                // For example, "1.5" is 31 Dec 1899 12:00, because 0 is midnight on 30 Dec 1899.
                return DateTime.FromOADate(double.Parse(value, CultureInfo.InvariantCulture));
            }

            // Invariant culture reads "1.5" as one and a half whatever the server's culture is;
            // text that cannot be converted throws and ends the whole Read call.
            return type == null || type == typeof(string) ? value : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
