/*
 * Turns a UI master file definition plus a set of filters into an indented XML document returned
 * as UTF-8 bytes, and reads such bytes back into a TemplateStructure. GetTemplate first builds the
 * structure through CreateTemplateStructure and then serializes it, while LoadTemplate
 * deserializes with the same TemplateStructure type, so both directions depend on that one shape.
 * Any failure inside either try block becomes a PopupException with a fixed message, and the
 * original exception is not passed on.
 */
namespace CALVAREN.Definition.Implementation
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Xml;
    using System.Xml.Serialization;
    using CALVAREN.Common;
    using CALVAREN.Common.CommonStructures;
    using CALVAREN.Common.Context;
    using CALVAREN.Common.Exceptions.Types;
    using CALVAREN.Definition.Structures.UI;

    #endregion

    internal sealed class Template : ITemplate
    {
        #region Methods

        public byte[] GetTemplate(IUiMasterFile masterFile, IEnumerable<Filter> filters)
        {
            // The structure is built before the try, so exceptions thrown while reading the master
            // file reach the caller as they are rather than as a PopupException.
            TemplateStructure templateStructure = CreateTemplateStructure(masterFile, filters);
            try
            {
                var builder = new StringBuilder();
                // The XML text is collected in memory in the StringBuilder and is only turned into
                // bytes after serialization.
                using var stringWriter = new StringWriter(builder);
                using (var Writer = new XmlTextWriter(stringWriter))
                {
                    Writer.Formatting = Formatting.Indented;
                    var x = new XmlSerializer(typeof(TemplateStructure));
                    x.Serialize(Writer, templateStructure);

                    // The builder's text is encoded as UTF-8, which is the encoding LoadTemplate
                    // uses to decode it.
                    return Encoding.UTF8.GetBytes(builder.ToString());
                }
            }
            catch (Exception)
            {
                throw new PopupException("Could not save template file.", true);
            }
        }

        public TemplateStructure LoadTemplate(byte[] content)
        {
            try
            {
                // A null content array makes GetString throw inside the try, so it also surfaces
                // as the "Could not open" popup.
                using var reader = new StringReader(Encoding.UTF8.GetString(content));
                var serializer = new XmlSerializer(typeof(TemplateStructure));
                return (TemplateStructure)serializer.Deserialize(reader);
            }
            catch (Exception)
            {
                throw new PopupException("Could not open template file.", true);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Sheets are added in a fixed order: the main master file first, then one per related
        /// master file, then one per flexi group. A field is marked selected when the user picked
        /// it or its Mandatory value is anything but Never, so a field with IsSelected false and
        /// Mandatory Always still ends up selected, while IsSelected false and Mandatory Never
        /// stays unselected.
        /// </summary>
        private static TemplateStructure CreateTemplateStructure(
            IUiMasterFile masterFile,
            IEnumerable<Filter> filters)
        {
            var template = new TemplateStructure
            {
                Attribute = masterFile.Attribute,
                Version = CalvarenContext.CalvarenVersion.ToString(),
                MasterFile = masterFile.MasterFileName
            };

            // The filters are materialized here, so a lazy sequence is enumerated once.
            template.Filters = filters.ToList();
            // The main sheet is always marked selected, whatever the user chose.
            template.Sheets.Add(new Sheet
            {
                Name = masterFile.MasterFileName,
                Selected = true,
                Fields = masterFile.Fields.Select(f => new Field
                    {
                        FieldName = f.FieldName,
                        Selected = f.IsSelected || f.Mandatory != Mandatory.Never
                    })
                    .ToList()
            });

            // Related sheets keep the user's own selection state, unlike the main sheet.
            template.Sheets.AddRange(masterFile.RelatedMasterFiles.Select(
                rm => new Sheet
                {
                    Name = rm.MasterFileName,
                    Selected = rm.IsSelected,
                    Fields = rm.Fields.Select(f => new Field
                    {
                        FieldName = f.FieldName,
                        Selected = f.IsSelected || f.Mandatory != Mandatory.Never
                    }).ToList()
                }));
            // Flexi group sheets are named after each group's MasterFileName.
            template.Sheets.AddRange(masterFile.FlexiGroups.Select(
                fg => new Sheet
                {
                    Name = fg.MasterFileName,
                    Selected = fg.IsSelected,
                    Fields = fg.Fields.Select(f => new Field
                        {
                            FieldName = f.FieldName,
                            Selected = f.IsSelected || f.Mandatory != Mandatory.Never
                        })
                        .ToList()
                }));

            return template;
        }

        #endregion
    }
}
