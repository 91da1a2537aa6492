/*
 * Writes and reads template files with XmlSerializer. SaveTemplate builds a TemplateStructure from
 * the UI master file and the filters. It adds one sheet for the master file, then one for each
 * related master file, then one for each flexi-group, in that order. LoadTemplate deserializes the
 * same type back. Failures while writing or reading are rethrown as an ExcelWriteException whose
 * message starts with a fixed sentence followed by the original message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using CALVAREN.Common.CommonStructures;
using CALVAREN.Common.Interface.Structures.UI;

namespace CALVAREN.Definition.Implementation
{
    using ITemplate = CALVAREN.Common.Interface.ITemplate;

    /// <summary>
    /// A filter-and-field template of the generate screen, kept as an XML file: the master file,
    /// attribute, client version, filters and the selected sheets and fields (the server's
    /// Template does the same on the bytes of a download).
    /// </summary>
    internal sealed class Template : ITemplate
    {
        public void SaveTemplate(IUiMasterFile masterFile, IEnumerable<Filter> filters, string path)
        {
            // Version stores AttributeRegistry's number at save time as text. Filters are copied
            // with ToList, so a null sequence throws ArgumentNullException here, outside the try,
            // and is not wrapped.
            var template = new TemplateStructure
            {
                Attribute = masterFile.Attribute,
                Version = AttributeRegistry.GetVersionNumber().ToString(),
                MasterFile = masterFile.MasterFileName,
                Filters = filters.ToList()
            };
            // The main sheet is always marked selected. Related master files and flexi-groups keep
            // the user's own choice.
            template.Sheets.Add(CreateSheet(masterFile.MasterFileName, true, masterFile.Fields));
            template.Sheets.AddRange(masterFile.RelatedMasterFiles.Select(rm => CreateSheet(rm.MasterFileName, rm.IsSelected, rm.Fields)));
            template.Sheets.AddRange(masterFile.FlexiGroups.Select(fg => CreateSheet(fg.MasterFileName, fg.IsSelected, fg.Fields)));
            try
            {
                // The writer is disposed even when serialization throws, so a failed save releases
                // the file before the exception is wrapped.
                using (var writer = new XmlTextWriter(path, System.Text.Encoding.UTF8) { Formatting = Formatting.Indented })
                {
                    new XmlSerializer(typeof(TemplateStructure)).Serialize(writer, template);
                }
            }
            catch (Exception exception)
            {
                throw new ExcelWriteException("Could not save template file. " + exception.Message, true);
            }
        }

        public TemplateStructure LoadTemplate(string path)
        {
            try
            {
                using (var reader = File.OpenText(path))
                {
                    return (TemplateStructure)new XmlSerializer(typeof(TemplateStructure)).Deserialize(reader);
                }
            }
            catch (Exception exception)
            {
                throw new ExcelWriteException("Could not open template file. " + exception.Message, true);
            }
        }

        private static Sheet CreateSheet(string name, bool selected, IEnumerable<IUiField> fields)
        {
            // A field counts as selected when the user ticked it or when its Mandatory mode is
            // anything other than Never. For example, an unticked field with any other mode is
            // still saved as selected.
            return new Sheet
            {
                Name = name,
                Selected = selected,
                Fields = fields.Select(f => new Field { FieldName = f.FieldName, Selected = f.IsSelected || f.Mandatory != MandatoryMode.Never }).ToList()
            };
        }
    }
}
